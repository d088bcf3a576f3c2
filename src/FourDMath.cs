using UnityEngine;

// Rotations of 4-D space
public static class FourDMath
{
    // The rotation in the plane of from and to by t times the angle between them; at t = 1 it turns from onto to
    public static Matrix4x4 FromToMatrix(Vector4 from, Vector4 to, float t)
    {
        Vector4 a = from.normalized;
        Vector4 b = (to - Vector4.Dot(to, a) * a).normalized;
        float angle = t * Mathf.Acos(Mathf.Clamp(Vector4.Dot(a, to.normalized), -1f, 1f));
        float cos = Mathf.Cos(angle) - 1;
        float sin = Mathf.Sin(angle);

        Matrix4x4 m = Matrix4x4.identity;
        for (int i = 0; i < 4; i++)
        {
            for (int j = 0; j < 4; j++)
            {
                m[i, j] += cos * (a[i] * a[j] + b[i] * b[j]) + sin * (b[i] * a[j] - a[i] * b[j]);
            }
        }
        return m;
    }
}
