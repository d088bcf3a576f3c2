using UnityEngine;

//A body that hangs still (kinematic) until the grapple catches it, then falls and swings for real
public class BecomesRealWhenGrabbed : MonoBehaviour
{
    public void BecomeReal()
    {
        Rigidbody body = GetComponent<Rigidbody>();
        body.isKinematic = false;
        body.useGravity = true;
    }
}
