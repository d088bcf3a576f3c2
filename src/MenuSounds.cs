/*
 * Exposes the most recently started instance statically; Menu plays its clips through this
 * object's AudioSource.
 */
using UnityEngine;

public class MenuSounds : MonoBehaviour
{
    public static MenuSounds instance;

    public void Start()
    {
        instance = this;
    }
}
