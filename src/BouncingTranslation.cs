using UnityEngine;

// Once activated, moves the object by offset (in its parent's space) over duration, bouncing at the end
public class BouncingTranslation : MonoBehaviour
{
    public Vector3 offset;
    public float duration = 1f;

    Vector3 startPosition;
    float t = -1f;

    public void Activate()
    {
        if (t >= 0f)
        {
            return;
        }
        startPosition = transform.localPosition;
        t = 0f;
    }

    void Update()
    {
        if (t < 0f || t >= 1f)
        {
            return;
        }
        t = Mathf.Min(t + Time.deltaTime / duration, 1f);
        transform.localPosition = startPosition + offset * Bounce(t);
    }

    static float Bounce(float x)
    {
        // Falls in with gravity, then three shrinking bounces
        if (x < 1f / 2.75f)
        {
            return 7.5625f * x * x;
        }
        if (x < 2f / 2.75f)
        {
            x -= 1.5f / 2.75f;
            return 7.5625f * x * x + 0.75f;
        }
        if (x < 2.5f / 2.75f)
        {
            x -= 2.25f / 2.75f;
            return 7.5625f * x * x + 0.9375f;
        }
        x -= 2.625f / 2.75f;
        return 7.5625f * x * x + 0.984375f;
    }
}
