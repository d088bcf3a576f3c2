using UnityEngine;

//Where the marble respawns when no portal is active: its position, facing its forward
public class DefaultSpawnPoint : MonoBehaviour
{
}
