using UnityEngine;

//A room's volume (a collider on layer 10): what lies under it is shown only while the main camera is inside,
//and the camera then knows the room's name
public class RoomOptimization : MonoBehaviour
{
    private bool cameraInside;

    private void Start()
    {
        SetContentsActive(false);
    }

    private void Update()
    {
        Camera camera = Camera.main;
        bool inside = GetComponent<Collider>().bounds.Contains(camera.transform.position);
        if (inside == cameraInside)
        {
            return;
        }

        cameraInside = inside;
        SetContentsActive(inside);
        if (inside)
        {
            camera.GetComponent<MarbleCamera>().currentRoomName = name;
        }
    }

    private void SetContentsActive(bool active)
    {
        foreach (Transform child in transform)
        {
            child.gameObject.SetActive(active);
        }
    }
}
