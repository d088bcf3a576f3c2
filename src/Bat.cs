/*
 * An enemy that circles a fixed point and dives toward the first "Player"-tagged object when that
 * object lines up ahead of it. Start puts origin one radius along transform.right. Each frame the
 * bat yaws itself and sits one radius along its own -right from origin, which traces the circle.
 * chaseT is the dive clock: it is 1 while circling, is set to -1 to start a dive, and climbs back
 * to 1 with elapsed time, driving the wing, hover, bank and offset curves. A registered blast
 * within 5 units makes it explode. Save and Load persist only whether it has exploded.
 */
using UnityEngine;

public class Bat : Saveable, HasOnBlast
{
  public float radius;
  public Transform model;
  public Transform wingL;
  public Transform wingR;

  public GameObject explosionPrefab;
  public AudioClip flap;
  public AudioClip dive;

  private Vector3 origin;

  private float flapT;
  private float chaseT;
  private float targetYDiff;
  private float targetRDiff;
  private float targetThetaDiff;

  private bool registered = false;
  private bool exploded = false;
  private MarbleControl mControl;

  private void Start()
  {
    origin = transform.position + transform.right * radius;
    // The flap gets a random starting phase of up to 10 radians.
    flapT = Random.value * 10;
    chaseT = 1;
  }
  private void Update()
  {
    if (exploded)
    { return; }

    // Registration is retried every frame until a MarbleControl exists. The reference is kept so
    // GiveIonAndDestroy can unregister.
    if (!registered)
    {
      MarbleControl mc = FindObjectOfType<MarbleControl>();
      if (mc != null)
      {
        mControl = mc;
        mc.RegisterBlast(this);
        registered = true;
      }
    }

    GameObject[] marbles = GameObject.FindGameObjectsWithTag("Player");
    if (marbles.Length != 0 && chaseT >= 1)
    {
      // targetTheta is the lead angle in degrees at which to dive; a radius of 20 gives 50. A dive
      // starts when the lead is within 2 degrees of it, the target is 5 to 15 units below origin,
      // and the target is inside the circle by less than 15 units.
      float targetTheta = 1000 / Mathf.Abs(radius);
      float targetYDiffEquilibrium = -10;

      Vector3 marblePos = marbles[0].transform.position;
      targetYDiff = marblePos.y - origin.y;
      Vector3 targetHDiff = Vector3.ProjectOnPlane(marblePos - origin,
          Vector3.up);
      targetRDiff = targetHDiff.magnitude - Mathf.Abs(radius);

      Vector3 thisHDiff = Vector3.ProjectOnPlane(
        transform.position - origin, Vector3.up);
      // Vector3.Angle is unsigned, so the sign comes from the cross product's y. It is also
      // multiplied by the sign of radius, so a negative radius measures the lead the other way
      // round.
      targetThetaDiff =
        Vector3.Angle(thisHDiff, targetHDiff) * Mathf.Sign(radius);
      if (Vector3.Cross(thisHDiff, targetHDiff).y < 0)
      { targetThetaDiff = -targetThetaDiff; }

      if (Mathf.Abs(targetThetaDiff - targetTheta) < 2 &&
        Mathf.Abs(targetYDiff - targetYDiffEquilibrium) < 5 &&
        Mathf.Abs(targetRDiff) < 15 && targetRDiff < 0)
      {
        chaseT = -1;
        GetComponent<AudioSource>().PlayOneShot(dive);
      }
    }
    else if (marbles.Length != 0 && chaseT < -2)
    {
      Vector3 marblePos = marbles[0].transform.position;
      targetYDiff = marblePos.y - origin.y;

      Vector3 targetHDiff = Vector3.ProjectOnPlane(marblePos - origin,
          Vector3.up);
      targetRDiff = targetHDiff.magnitude - Mathf.Abs(radius);
    }

    flapT += Time.deltaTime * 15;

    if (chaseT < 1)
    { chaseT += Time.deltaTime; }
    else
    { chaseT = 1; }
    // 1.12^60 is about 900, so pt is near 0 until chaseT nears 0.89, where spt is 0.5, and spt is
    // about 0.999 at chaseT = 1.
    float pt = Mathf.Pow(1.12f * chaseT, 60);
    float spt = pt / (1 + pt);
    // sizet is 1 at chaseT = 0 and 0 at ±1, so the dive offsets peak halfway through the
    // two-second dive.
    float sizet = Mathf.Pow(Mathf.Cos(Mathf.PI * 0.5f * chaseT), 2);
    float bt = -Mathf.Sin(Mathf.PI * chaseT);

    if (chaseT >= 1)
    {
      // Circling yaws at 500/radius degrees per second, for example 25 per second for a radius of
      // 20.
      transform.rotation *= Quaternion.Euler(0, 500 / radius * Time.deltaTime,
          0);
      // The flap sound plays once per cycle, when sin(flapT) goes from non-positive to positive
      // this frame.
      if (Mathf.Sin(flapT) > 0 &&
          Mathf.Sin(flapT - Time.deltaTime * 15) <= 0)
      { GetComponent<AudioSource>().PlayOneShot(flap, 0.2f); }
    }
    else
    {
      transform.rotation *= Quaternion.Euler(0, 2 * sizet *
      Mathf.Sign(radius) * targetThetaDiff * Time.deltaTime, 0);
    }

    // While circling (spt ≈ 1) the wings flap ±20 degrees. While diving (spt ≈ 0) they hold at
    // -10.
    float flapval = 20 * Mathf.Sin(flapT);
    flapval *= spt;
    flapval -= 10 * (1 - spt);
    wingL.localRotation = Quaternion.Euler(-90 - flapval, -90, 90);
    wingR.localRotation = Quaternion.Euler(-90 - flapval, 90, -90);

    float bank = -30 * bt;
    model.localRotation = Quaternion.Euler(bank, 180, 0);
    float hover = -0.2f * Mathf.Cos(flapT);
    hover *= spt;
    hover += targetYDiff * sizet;
    // At sizet = 1 the bat reaches the height and horizontal distance from origin that the target
    // had when the dive started.
    Vector3 hDiff = -(radius * 1 +
        targetRDiff * sizet * Mathf.Sign(radius)) * transform.right;
    transform.position = origin + hover * Vector3.up + hDiff;
  }
  private void Explode()
  {
    // Colliders go off at once, and the reward and removal wait 0.5 s through Invoke by name.
    exploded = true;
    GameObject effect = Instantiate(explosionPrefab);
    effect.transform.position = transform.position;
    foreach (Collider c in GetComponentsInChildren<Collider>())
    { c.enabled = false; }
    Invoke("GiveIonAndDestroy", 0.5f);
  }
  private void GiveIonAndDestroy()
  {
    mControl.UnregisterBlast(this);
    GetComponent<GivesIon>().GiveIon(transform.position);
    DummyEnemySaver.Create(identifier);
    Destroy(gameObject);
  }
  public void OnBlast(Vector3 position)
  {
    if (!exploded && (position - transform.position).magnitude < 5)
    { Explode(); }
  }
  public override string Save()
  {
    return exploded.ToString();
  }
  public override void Load(string saveData)
  {
    bool loadExploded = bool.Parse(saveData);
    // A saved explosion removes the bat without effects, giving the ion silently and recording a
    // DummyEnemySaver.
    if (loadExploded)
    {
      GetComponent<GivesIon>().GiveIonSilent();
      DummyEnemySaver.Create(identifier);
      Destroy(gameObject);
    }
  }
}
