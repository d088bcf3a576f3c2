/*
 * Shows the Outline only while the main camera's MarbleCamera reports IsBack, checked every frame.
 */
using UnityEngine;

public class OutlineWhenBack : MonoBehaviour
{
    private Outline outline;

    // Start is called before the first frame update
    void Start()
    {
        outline = GetComponent<Outline>();
    }

    // Update is called once per frame
    void Update()
    {
        outline.enabled = Camera.main.GetComponent<MarbleCamera>().IsBack();
    }
}
