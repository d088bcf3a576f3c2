using UnityEngine;

//The sky of a subspace scene; the pause menu looks for it to know it is in subspace. It stays centred on
//the main camera so that it looks endlessly far away
public class SubspaceSky : MonoBehaviour
{
    private void LateUpdate()
    {
        if (Camera.main != null)
        {
            transform.position = Camera.main.transform.position;
        }
    }
}
