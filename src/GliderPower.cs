using UnityEngine;

//The marble's wings: they fold in (-1) or spread out (+1) as MarbleControl says, and beat once on a flap;
//the gliding forces themselves stay in MarbleControl
public class GliderPower : MonoBehaviour
{
    public Transform leftWing;
    public Transform rightWing;

    private float wingDir = -1f;
    private float spread;
    private float flapT = 1f;

    public void SetWingDir(int dir)
    {
        wingDir = dir;
    }

    public void Flap()
    {
        flapT = 0f;
    }

    private void Update()
    {
        spread = Mathf.MoveTowards(spread, wingDir > 0 ? 1f : 0f, 4f * Time.deltaTime);
        flapT = Mathf.Min(1f, flapT + 2f * Time.deltaTime);
        float beat = 40f * Mathf.Sin(Mathf.PI * flapT);

        leftWing.localScale = Vector3.one * spread;
        rightWing.localScale = Vector3.one * spread;
        leftWing.localRotation = Quaternion.Euler(0f, 0f, 90f * (1f - spread) - beat);
        rightWing.localRotation = Quaternion.Euler(0f, 0f, -90f * (1f - spread) + beat);
    }
}
