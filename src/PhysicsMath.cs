using UnityEngine;

public static class PhysicsMath
{
    //The twist of q about the axis in degrees, in (-180, 180]; callers count windings at the wrap
    public static float GetRotationAround(Quaternion q, Vector3 axis)
    {
        Vector3 a = axis.normalized;
        float angle = 2f * Mathf.Atan2(q.x * a.x + q.y * a.y + q.z * a.z, q.w) * Mathf.Rad2Deg;
        if (angle > 180f)
        {
            angle -= 360f;
        }
        else if (angle <= -180f)
        {
            angle += 360f;
        }
        return angle;
    }
}
