using UnityEngine;

public class PylonClip : MonoBehaviour
{
    private Renderer renderer;

    // Start is called before the first frame update
    void Start()
    {
        renderer = GetComponent<Renderer>();
    }

    // Update is called once per frame
    void Update()
    {
        renderer.enabled = Vector3.Distance(transform.position, Camera.main.transform.position) < 100.0f;
    }
}
