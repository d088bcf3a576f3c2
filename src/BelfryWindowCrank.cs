/*
 * Turns the spin of a physics wheel into a progress value t that raises a shutter, brightens a
 * light, the ambient colour and several materials, and once opens a big portal. FixedUpdate adds
 * to t from spin in one direction only and pins the wheel so it can only turn about its forward
 * axis. UpdateT pushes t to every target, and Save and Load keep t as text.
 */
using UnityEngine;

public class BelfryWindowCrank : Saveable
{

    public Rigidbody wheel;
    /// <summary>
    /// Progress grows without limit, but every target except the shutter clamps it to 1.
    /// </summary>
    float t;
    public BelfryShutter shutter;

    public Light light;
    public Color color;

    public Renderer[] lightRenderers;

    public BigPortalManager bigPortal;
    bool bigPortalDone;

    void Start () {
        UpdateT();

        startPos = wheel.transform.position;
        startUp = wheel.transform.forward;
	}

    Vector3 startPos;
    Vector3 startUp;
	void FixedUpdate () {
        // Only negative spin about world y advances t. For example, an angular velocity y of -3
        // with a 0.02 fixed step adds 3 × 0.02 / 15 = 0.004.
        float a = -wheel.angularVelocity.y * Time.deltaTime / 15f;

        if (a > 0f)
        {
            t += a;
            UpdateT();
        }

        float posD = Vector3.Distance(wheel.transform.position, startPos);
        float angD = Vector3.Distance(wheel.transform.forward, startUp);
        if (posD > 0.01f)
        {
            wheel.transform.position = startPos;
        }
        if (angD > 0.001f)
        {
            // Realigns only the forward axis, so spin about that axis is kept.
            wheel.transform.rotation = Quaternion.FromToRotation(wheel.transform.forward, startUp) * wheel.transform.rotation;
        }
    }

    void UpdateT()
    {
        if(bigPortal != null && t > 0.1f && !bigPortalDone)
        {
            bigPortalDone = true;
            bigPortal.AddCircles(2, true);
        }

        if (shutter != null)
        {
            shutter.SetHeight(t);
        }
        if (light != null)
        {
            light.intensity = 3 * Mathf.Min(t, 1f);
        }
        BelfryAmbientLight.ChangeT(this, Mathf.Min(t, 1f) * color);
        foreach(Renderer r in lightRenderers)
        {
            r.material.SetFloat("_PortionY", Mathf.Min(t, 1f));
        }
    }

    public override string Save()
    {
        return t.ToString();
    }

    public override void Load(string saveData)
    {
        t = float.Parse(saveData);
    }
}
