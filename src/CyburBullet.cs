using UnityEngine;

//A boss's bullet: along its heading it speeds up (or slows) toward destSpeed by acceleration per second,
//pushes what it hits with its weight, and is gone at the first hit
public class CyburBullet : MonoBehaviour
{
    public float destSpeed;
    public float acceleration;

    private void FixedUpdate()
    {
        Rigidbody body = GetComponent<Rigidbody>();
        float speed = Vector3.Dot(body.velocity, transform.forward);
        float newSpeed = Mathf.MoveTowards(speed, destSpeed, acceleration * Time.deltaTime);
        body.AddForce(transform.forward * (newSpeed - speed), ForceMode.VelocityChange);
    }

    private void OnCollisionEnter(Collision collision)
    {
        Destroy(gameObject);
    }
}
