/*
 * Pins the world point one forward unit from this object, taken at Start, by re-aiming the object
 * and stretching its z scale to the distance each frame as it moves.
 */
using UnityEngine;

public class PreserveEndpoint : MonoBehaviour
{
    private Vector3 endpoint;

    private Quaternion originalRotation;

    void Start()
    {
        endpoint = transform.TransformPoint(Vector3.forward);
        originalRotation = transform.rotation;
    }

    void Update()
    {
        Vector3 target = endpoint - transform.position;

        transform.rotation = Quaternion.FromToRotation(originalRotation * Vector3.forward, target) * originalRotation;
        transform.localScale = new Vector3(1f, 1f, target.magnitude);
    }
}
