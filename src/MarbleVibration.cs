/*
 * Turns changes in the rigidbody's velocity into a decaying rumble vector, then splits it into
 * left and right strengths relative to the camera. Each physics step adds scaled acceleration,
 * lets the vector fade and stores the velocity for the next step. VibrationTest adds a pulse along
 * the camera's up axis.
 */
using UnityEngine;

public class MarbleVibration : MonoBehaviour
{
    public Transform camera;

    private Rigidbody rigidbody;
    private Vector3 previousVelocity;

    private Vector3 vibration3D;

    // Start is called before the first frame update
    void Start()
    {
        rigidbody = GetComponent<Rigidbody>();
    }

    private void FixedUpdate()
    {
        //acceleration
        Vector3 acceleration = (rigidbody.velocity - previousVelocity) / Time.deltaTime / 10000f;
        if (acceleration.magnitude < 0.01f)
            acceleration = Vector3.zero;
        vibration3D += acceleration;

        //regress towards 0
        vibration3D = Vector3.Lerp(vibration3D, Vector3.zero, 5f * Time.deltaTime);

        //convert to camera space
        Vector3 localVibration = camera.InverseTransformDirection(vibration3D);
        float leftVibrationTotal = Mathf.Clamp01(localVibration.x);
        float rightVibrationTotal = Mathf.Clamp01(-localVibration.x);
        // Everything off the camera's x axis counts as back vibration and feeds both sides; the
        // right side is tripled before clamping.
        float backVibrationTotal = Vector3.ProjectOnPlane(localVibration, Vector3.right).magnitude;

        float leftVibration = Mathf.Clamp01(leftVibrationTotal + backVibrationTotal);
        float rightVibration = Mathf.Clamp01((rightVibrationTotal + backVibrationTotal) * 3f);
        ControllerFXSystem.SetControllerVibration(leftVibration, rightVibration);

        previousVelocity = rigidbody.velocity;
    }

    public void VibrationTest()
    {
        vibration3D += camera.up * 0.2f;
    }
}
