using UnityEngine;

public class LabRailPlatform : MonoBehaviour
{
    public float magnitude;
    public float period;
    public float phase01;

    private Vector3 basePosition;
    private float t;

    // Start is called before the first frame update
    void Start()
    {
        basePosition = transform.localPosition;
        t = 0;
    }

    // Update is called once per frame
    void FixedUpdate()
    {
        t += Time.deltaTime;

        Vector3 nextBasePosition = basePosition;
        nextBasePosition.x += Mathf.Sin((t / period - phase01) * 2 * Mathf.PI) * magnitude;

        GetComponent<Rigidbody>().MovePosition(transform.parent.TransformPoint(nextBasePosition));
    }
}
