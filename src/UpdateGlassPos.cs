using UnityEngine;

//Tells the force-field glass where the marble is, and rings it with a click and a ripple where the marble hit it
public class UpdateGlassPos : MonoBehaviour
{
    private const int rippleCount = 4;

    public Material glassMaterial;
    public AudioSource clickSource;
    public AudioClip clickSound;

    private Vector4[] ripplePositions = new Vector4[rippleCount];
    private float[] rippleDistances = new float[rippleCount];
    private int nextRipple;

    public void AddRipple(float impulse)
    {
        clickSource.PlayOneShot(clickSound, Mathf.Clamp01(impulse / 10f));
        ripplePositions[nextRipple] = transform.position;
        rippleDistances[nextRipple] = 0f;
        nextRipple = (nextRipple + 1) % rippleCount;
    }

    private void Update()
    {
        for (int i = 0; i < rippleCount; i++)
        {
            rippleDistances[i] += 5f * Time.deltaTime;
        }
        glassMaterial.SetVector("_MarblePosition", transform.position);
        glassMaterial.SetVectorArray("_RipplePosition", ripplePositions);
        glassMaterial.SetFloatArray("_RippleDistance", rippleDistances);
    }
}
