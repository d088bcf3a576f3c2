using UnityEngine;

public class LabPortalParenting : MonoBehaviour
{
    public Transform parentRoom;
    private Vector3 offset;

    // Start is called before the first frame update
    void Start()
    {
        offset = transform.position - parentRoom.position;
    }

    // Update is called once per frame
    void Update()
    {
        if (parentRoom.gameObject.activeInHierarchy)
        {
            transform.position = parentRoom.position + offset;
        }
        else
        {
            transform.position = new Vector3(0, 10000, 0);
        }
    }
}
