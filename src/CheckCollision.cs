using UnityEngine;

//The marble's contact sensor: what it last touched, and whether it still counts as touching
//(a short coyote time after leaving a surface still lets it jump)
public class CheckCollision : MonoBehaviour
{
    private const float coyoteTime = 0.1f;

    [HideInInspector] public bool isColliding;
    [HideInInspector] public Vector3 normal = Vector3.up;
    [HideInInspector] public Vector3 point;
    [HideInInspector] public Collider other;
    [HideInInspector] public SonicMaterial otherMaterial;

    private float lastContactTime = -1000f;

    private void FixedUpdate()
    {
        if (Time.fixedTime - lastContactTime > coyoteTime)
        {
            isColliding = false;
        }
    }

    private void OnCollisionEnter(Collision collision)
    {
        OnCollisionStay(collision);
    }

    private void OnCollisionStay(Collision collision)
    {
        ContactPoint contact = collision.GetContact(0);
        point = contact.point;
        normal = contact.normal;
        other = collision.collider;
        SonicSurface surface = other.GetComponent<SonicSurface>();
        otherMaterial = surface != null ? surface.material : null;
        lastContactTime = Time.fixedTime;
        isColliding = true;
    }

    public void EndCoyoteTime()
    {
        lastContactTime = -1000f;
        isColliding = false;
    }

    public void ForceNormal(Vector3 forcedNormal)
    {
        normal = forcedNormal;
    }
}
