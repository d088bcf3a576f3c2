/*
 * Animates a jointed boss figure. After Activate it rises and lifts its arms, then walks a
 * ten-unit step cycle, shaking the camera and playing a sound as each foot lands. Each frame the
 * joint angles are set from the pose fields. The waist is then moved so the planted foot (anchor)
 * keeps its world pose. groundAnimationT drives the phases: below 0 idle, 0 to 1 lean back, 1 to 2
 * raise arms, then a jump to 10 that enables full strides.
 */
using UnityEngine;

public class TheFactory : MonoBehaviour {

    public Transform torso;
    public Transform head;
    public Transform lUArm;
    public Transform lForearm;
    public Transform lHand;
    public Transform rUArm;
    public Transform rForearm;
    public Transform rHand;
    public Transform waist;
    public Transform lThigh;
    public Transform lCalf;
    public Transform lFoot;
    public Transform rThigh;
    public Transform rCalf;
    public Transform rFoot;

    public GameObject bulletPrefab;

    /// <summary>
    /// -1 means inactive. Activate moves it to 0 only from a negative value, so repeated calls do
    /// not restart the sequence.
    /// </summary>
    float groundAnimationT = -1;

    Transform anchor;
    float lFootUp;
    float rFootUp;
    float step;
    float swivel;
    float lArmUp;
    float rArmUp;
    float lFootSwivel;
    float rFootSwivel;
    float stepT;

    float stepLength;//length of each foot's step
    float stepTurn;//turn per step

    MarbleControl mc;

    float shootTimer;

    public void Activate()
    {
        if(groundAnimationT < 0)
        {
            groundAnimationT = 0;
        }
    }

    // Update is called once per frame
    void Update () {
        if(groundAnimationT < -0.5f)
        {
            return;
        }
        var doController = 0;
        Vector3 targetDir = Vector3.zero;
        if (groundAnimationT < 1)
        {
            groundAnimationT += Time.deltaTime * 0.2f;
            if(groundAnimationT > 1)
            {
                groundAnimationT = 1;
            }
            // (2-g)*g eases out. At g=0.5 it gives 0.75, so the waist moves back 1.5 units and
            // tilts to -90-0.5625*90 ≈ -140.6 degrees.
            float fakeT = (2 - groundAnimationT) * groundAnimationT;
            waist.localPosition = new Vector3(0, 1.8f, -fakeT * 2);
            waist.localEulerAngles = new Vector3(-90 - fakeT*fakeT*90, 0, 0);
        }
        else if(groundAnimationT < 2)
        {
            groundAnimationT += Time.deltaTime * 0.3f;
            if (groundAnimationT > 2)
            {
                groundAnimationT = 2;
            }
            // Arms rise from 0 to 90 degrees over about 3.3 seconds at 0.3 per second.
            lArmUp = Mathf.Lerp(0, 90, groundAnimationT - 1);
            rArmUp = Mathf.Lerp(0, 90, groundAnimationT - 1);
            // Squared so the waist starts slowly as it moves from -2 to -1.5.
            float fakeT = Mathf.Pow(groundAnimationT - 1, 2);
            waist.localPosition = new Vector3(0, 1.8f, -2 + 0.5f * fakeT);
        }
        else if(groundAnimationT < 3)
        {
            // The jump to 10 makes this branch run once: one heavy shake, one sound, and the step
            // cycle restarts at 0.
            groundAnimationT = 10;
            Camera.main.GetComponent<MarbleCamera>().ShakeUpDown(4);
            GetComponent<AudioSource>().Play();
            stepT = 0;
        }

        // The step timer already runs during the rise, but with zero stride and turn until this
        // flips.
        if(groundAnimationT >= 5)
        {
            stepTurn = 20;
            stepLength = 20;
        }
        else
        {
            stepTurn = 0;
            stepLength = 0;
        }

        float oldStepT = stepT;
        // One cycle is ten units at 0.125 per second, which is 80 seconds. The landing cues come
        // at 5 and when the timer wraps past 10.
        stepT += Time.deltaTime * 0.125f;
        if (stepT > 10)
        {
            Camera.main.GetComponent<MarbleCamera>().ShakeUpDown(1);
            stepT = 0;
            GetComponent<AudioSource>().Play();
        }
        // Compares with the previous frame's value so the cue fires once as stepT crosses 5.
        if(stepT > 5 && oldStepT <= 5)
        {
            Camera.main.GetComponent<MarbleCamera>().ShakeUpDown(1);
            GetComponent<AudioSource>().Play();
        }
        // Phases: 0–1 lift the left foot on the right anchor; 1–4 swing the stride and turn the
        // right foot; 4–5 lower the left foot; 5–6 switch the anchor to the left foot and lift the
        // right; 6–9 swing back and turn the left foot; 9–10 lower the right foot.
        if (stepT < 1)
        {
            float myT = (stepT - 0) / (1);
            anchor = rFoot;
            lFootUp = 15 * myT;
        }
        else if(stepT < 4)
        {
            float myT = (stepT - 1) / 3;
            // step moves toward ±stepLength at a tenth of stepLength per second, which is 2
            // degrees per second when the stride is 20.
            step = Mathf.MoveTowards(step, stepLength, Time.deltaTime * 0.1f * stepLength);
            rFootSwivel = stepTurn * myT;
            lFootSwivel = Mathf.MoveTowards(lFootSwivel, 0, Time.deltaTime * 1.5f);
        }
        else if(stepT < 5)
        {
            float myT = (stepT - 4) / (1);
            lFootUp = 15 - 15 * myT;
        }
        else if(stepT < 6)
        {
            float myT = (stepT - 5) / (1);
            anchor = lFoot;
            rFootUp = 15 * myT;
        }
        else if(stepT < 9)
        {
            float myT = (stepT - 6) / 3;
            step = Mathf.MoveTowards(step, -stepLength, Time.deltaTime * 0.1f * stepLength);
            lFootSwivel = stepTurn * myT;
            rFootSwivel = Mathf.MoveTowards(rFootSwivel, 0, Time.deltaTime * 1.5f);
        }
        else
        {
            float myT = (stepT - 9) / 1;
            rFootUp = 15 - 15 * myT;
        }

        if(anchor == null)
        {
            anchor = waist;
        }
        // The planted foot's world pose is captured before the joints change, because the new
        // joint angles carry the foot along.
        var anchorPos = anchor.position;
        var anchorRot = anchor.rotation;

        lUArm.localEulerAngles = new Vector3(-0.5f * lArmUp, 0, 0);
        lForearm.localEulerAngles = new Vector3(-0.5f * lArmUp, 0, 0);
        rUArm.localEulerAngles = new Vector3(-0.5f * rArmUp, 0, 0);
        rForearm.localEulerAngles = new Vector3(-0.5f * rArmUp, 0, 0);

        torso.localEulerAngles = new Vector3(0, 0, -swivel);
        // (step+50)/100 blends foot lift with stride. step 0 gives 0.5, so lf=0. step 20 gives
        // 0.7, so lf = 0.4*lFootUp.
        float lf = Mathf.Lerp(-lFootUp, lFootUp, (step + 50) / 100);
        float rf = Mathf.Lerp(-rFootUp, rFootUp, (-step + 50) / 100);
        // Thigh and calf get opposite angles, so the calf undoes the thigh's tilt.
        lThigh.localEulerAngles = new Vector3(-lf - step, 0, 0);
        lCalf.localEulerAngles = new Vector3(lf + step, 0, 0);
        lFoot.localEulerAngles = new Vector3(0, 0, -lFootSwivel);
        rThigh.localEulerAngles = new Vector3(-rf + step, 0, 0);
        rCalf.localEulerAngles = new Vector3(rf - step, 0, 0);
        rFoot.localEulerAngles = new Vector3(0, 0, -rFootSwivel);

        // Records the waist relative to the anchor after posing, then restores the anchor's saved
        // pose and rebuilds the waist from it. The planted foot stays fixed and the body moves
        // around it.
        Vector3 waistPosInAnchor = anchor.InverseTransformPoint(waist.position);
        Quaternion waistRotInAnchor = Quaternion.Inverse(anchor.rotation) * waist.rotation;

        anchor.position = anchorPos;
        anchor.rotation = anchorRot;

        waist.position = anchor.TransformPoint(waistPosInAnchor);
        waist.rotation = anchor.rotation * waistRotInAnchor;

        anchor.position = anchorPos;
        anchor.rotation = anchorRot;

        if (doController != 0)
        {
            head.eulerAngles = new Vector3(-90, 0, Vector3.SignedAngle(Vector3.forward, targetDir, Vector3.up));

            if (rArmUp >= 85 && targetDir.magnitude < 35 && shootTimer < 0)
            {
                shootTimer = 0.2f;
                var bullet = Instantiate(bulletPrefab);
                bullet.transform.position = rHand.position - rHand.forward * 0.5f;
                bullet.transform.rotation = Quaternion.LookRotation(-rHand.forward);
                bullet.GetComponent<Rigidbody>().velocity = -rHand.forward * 30;
            }
        }
        shootTimer -= Time.deltaTime;
    }
}
