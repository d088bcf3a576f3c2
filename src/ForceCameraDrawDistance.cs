/*
 * Each frame, forces the main camera's far clip plane to drawDistance.
 */
using UnityEngine;

public class ForceCameraDrawDistance : MonoBehaviour
{
    public float drawDistance = 5000f;

    void Update()
    {
        Camera.main.farClipPlane = drawDistance;
    }
}
