/*
 * Drives a glue effect by keeping a fixed pool of spheres whose positions and radii are uploaded
 * to the glue material every frame as the _GlueBall vector array. The first numBalls slots are
 * splats left on surfaces the marble touches while gluey. The remaining slots are drips that slide
 * around the marble. Update ages and places every sphere, then spawns new splats and drips on
 * fixed time steps into two ring buffers, and finally pushes the array. It also starts and stops
 * the drip particles to match the marble's glue state and shows the effect plane for 5 seconds
 * after the last spawn.
 */
using UnityEngine;

public class GlueDribble : MonoBehaviour
{
    public MarbleControl marble;
    public CheckCollision marbleCC;
    public Material glueMaterial;

    int numBalls = 500;
    float dribbleInterval = 0.01f;
    float splatterRadius = 0.15f;
    float dribbleRadius = 0.05f;
    float dribbleRadiusRandom = 0.025f;
    Vector4[] balls;
    Vector3[] ballRP;
    Transform[] ballP;
    /// <summary>
    /// ballMR is each sphere's full radius and ballT its age in seconds; unused slots keep radius
    /// 0, so their w stays 0.
    /// </summary>
    float[] ballMR, ballT;
    int nextBallI;

    int totalDroplets = 600;
    float dripInterval = 0.05f;
    float dripRadius = 0.05f;
    float dripRadiusRandom = 0.025f;

    float t, dripT;
    int nextDripI;

    /// <summary>
    /// Starts above the 5-second limit so the effect plane stays hidden until the first spawn.
    /// </summary>
    float lastSlimedT = 6f;

    public Renderer effectPlane;
    public ParticleSystem dripParticles;
    // Start is called before the first frame update
    void Start()
    {
        t = 0f;
        dripT = 0f;
        balls = new Vector4[totalDroplets];
        ballMR = new float[totalDroplets];
        ballT = new float[totalDroplets];
        ballRP = new Vector3[totalDroplets];
        ballP = new Transform[totalDroplets];
        nextBallI = 0;
    }

    // Update is called once per frame
    void Update()
    {
        lastSlimedT += Time.deltaTime;

        effectPlane.enabled = lastSlimedT < 5f;

        if (marble.IsGluey() && !dripParticles.isPlaying)
        {
            dripParticles.Play();
        }
        if (!marble.IsGluey() && dripParticles.isPlaying)
        {
            dripParticles.Stop();
        }

        // A splat's lifetime is numBalls*dribbleInterval = 5 s: it grows over 0.01 s, holds full
        // radius until 4 s, then fades linearly; at age 4.5 s w = 0.5*ballMR. That is also the
        // time to refill the 500-slot ring at one splat per step, so under steady spawning a slot
        // reaches zero just as it is reused.
        for (int i = 0; i < totalDroplets; i++)
        {
            ballT[i] += Time.deltaTime;

            // Drips age ten times faster while the marble is not gluey, so their 5-second life
            // shrinks to about 0.5 s.
            if (i >= numBalls && !marble.IsGluey())
            {
                ballT[i] += Time.deltaTime * 9f;
            }
            
            //drip particle
            if (i >= numBalls && ballT[i] < dripInterval)
            {
                balls[i].w = ballT[i] / dripInterval * ballMR[i];
            }
            else
            //dribble particle
            if (ballT[i] < dribbleInterval)
            {
                balls[i].w = ballT[i] / dribbleInterval * ballMR[i];
            }
            else if (ballT[i] < numBalls * dribbleInterval - 1f)
            {
                balls[i].w = ballMR[i];
            }
            else if (ballT[i] < numBalls * dribbleInterval)
            {
                balls[i].w = ballMR[i] * (numBalls * dribbleInterval - ballT[i]);
            }
            else
            {
                balls[i].w = 0f;
            }

            if (ballP[i] != null)
            {
                Vector3 p = ballP[i].TransformPoint(ballRP[i]);
                balls[i].x = p.x;
                balls[i].y = p.y;
                balls[i].z = p.z;
            }
            else if (i >= numBalls)
            {
                // Unparented drips slide toward gravity: the offset is nudged along
                // gravityDirection, then rescaled to length 0.2, keeping them on a 0.2-radius
                // sphere around the marble.
                ballRP[i] = (ballRP[i] + marble.gravityDirection * 0.5f * Time.deltaTime).normalized * 0.2f;
                Vector3 p = marble.transform.position + ballRP[i];
                balls[i].x = p.x;
                balls[i].y = p.y;
                balls[i].z = p.z;
            }
        }

        t += Time.deltaTime;
        // One splat per elapsed 0.01 s step, so a long frame catches up by spawning several.
        while (t > dribbleInterval)
        {
            t -= dribbleInterval;

            if (marbleCC.isColliding && marble.IsGluey() && marbleCC.otherMaterial != null && marbleCC.otherMaterial.allowsGlue)
            {
                lastSlimedT = 0f;

                // The offset is jittered within splatterRadius but flattened onto the contact
                // plane, then stored relative to the hit object's transform so the splat moves
                // with it.
                Vector3 p = marbleCC.point + Vector3.ProjectOnPlane(Random.insideUnitSphere * splatterRadius, marbleCC.normal);

                balls[nextBallI] = new Vector4(p.x, p.y, p.z, 0f);
                ballMR[nextBallI] = dribbleRadius + Random.Range(-dribbleRadiusRandom, dribbleRadiusRandom);
                ballT[nextBallI] = 0f;
                ballP[nextBallI] = marbleCC.other.transform;
                ballRP[nextBallI] = ballP[nextBallI].InverseTransformPoint(new Vector3(p.x, p.y, p.z));
                nextBallI++;

                if (nextBallI >= numBalls)
                {
                    nextBallI = 0;
                }
            }
        }

        dripT += Time.deltaTime;
        while (dripT > dripInterval)
        {
            dripT -= dripInterval;
            if (marble.IsGluey())
            {
                lastSlimedT = 0f;
                Vector3 v = Random.onUnitSphere * 0.2f;

                balls[numBalls + nextDripI] = new Vector4(v.x + marble.transform.position.x, v.y + marble.transform.position.y, v.z + marble.transform.position.z, 0f);
                ballT[numBalls + nextDripI] = 0f;
                ballRP[numBalls + nextDripI] = v;
                // Drip radius is 0.05 ± 0.025; drips use the slots from numBalls onward, in their
                // own ring of totalDroplets - numBalls = 100.
                ballMR[numBalls + nextDripI] = dripRadius + Random.Range(-dripRadiusRandom, dripRadiusRandom);
                nextDripI++;

                if (nextDripI >= totalDroplets - numBalls)
                {
                    nextDripI = 0;
                }
            }
        }

        glueMaterial.SetVectorArray("_GlueBall", balls);
    }
}
