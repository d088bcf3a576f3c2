using UnityEngine;

public class ConstantZRotation : MonoBehaviour
{
    public float speed;
    // Update is called once per frame
    void Update()
    {
        transform.localEulerAngles += Vector3.forward * speed * Time.deltaTime;
    }
}
