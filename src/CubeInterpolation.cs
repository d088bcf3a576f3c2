using UnityEngine;

//A smooth curve through keys (x = time, ascending; y = value; z = slope there): cubic Hermite between the two keys
//around t, and the end values outside the keys
public static class CubeInterpolation
{
    public static float Curve(Vector3[] keys, float t)
    {
        if (t <= keys[0].x)
        {
            return keys[0].y;
        }
        for (int i = 1; i < keys.Length; i++)
        {
            if (t <= keys[i].x)
            {
                Vector3 a = keys[i - 1];
                Vector3 b = keys[i];
                float h = b.x - a.x;
                float s = (t - a.x) / h;
                float s2 = s * s;
                float s3 = s2 * s;
                return (2f * s3 - 3f * s2 + 1f) * a.y + (s3 - 2f * s2 + s) * h * a.z
                    + (3f * s2 - 2f * s3) * b.y + (s3 - s2) * h * b.z;
            }
        }
        return keys[keys.Length - 1].y;
    }
}
