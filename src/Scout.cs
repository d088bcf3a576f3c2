/*
 * A hovering drone that patrols, turns toward alerts and can be destroyed. Each frame its lamp is
 * on within 50 units of the main camera. If notified, it turns to face the alert position;
 * otherwise it follows its marker path, or without a path it returns to its initial rotation. It
 * always bobs around its starting height. When it sees the player, it alerts every scout through
 * ScoutNetwork. A hit explodes it and awards an ion after half a second. A saved exploded state
 * removes it on load.
 */
using UnityEngine;

public class Scout : Saveable
{
    public Transform body;
    public Transform blades;
    public Light lamp;
    private float baseY;
    private float yT;
    private float yFreq = 1;
    private float yAmp = 1;

    public ScoutMarker path;

    private float pathT;

    private ScoutMarker marker0;
    private ScoutMarker marker1;

    private bool isNotified;
    private Vector3 notifyPosition;


    private Quaternion initialRotation;

    void Start()
    {
        baseY = transform.position.y;

        initialRotation = transform.rotation;

        if (path != null)
        {
            marker0 = path;
            marker1 = path.successor;
            pathT = 0;
        }
    }

    // Update is called once per frame
    void Update()
    {
        lamp.enabled = (Camera.main.transform.position - body.position).magnitude < 50;

        // positioning starts at the current position, so notified or idle scouts hold their
        // horizontal place.
        Vector3 positioning = transform.position;

        if (isNotified)
        {

            // The whole scout turns only in yaw, while the body pitches by -90 plus the target
            // pitch; each turns at most 360 degrees per second.
            Quaternion towardTarget = Quaternion.LookRotation(notifyPosition - transform.position, Vector3.up);

            transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.Euler(0, towardTarget.eulerAngles.y, 0), Time.deltaTime * 360);
            body.localRotation = Quaternion.RotateTowards(body.localRotation, Quaternion.Euler(-90 + towardTarget.eulerAngles.x, 0, 0), Time.deltaTime * 360);
        }
        else if(path != null)
        {
            pathT += Time.deltaTime;
            // The path advances exactly as in Me, needing positive secondsToNext and non-null
            // successors.
            while(pathT > marker0.secondsToNext)
            {
                pathT -= marker0.secondsToNext;
                marker0 = marker1;
                marker1 = marker0.successor;
            }
            positioning = Vector3.Lerp(marker0.transform.position, marker1.transform.position, pathT / marker0.secondsToNext);

            transform.rotation = Quaternion.RotateTowards(
                transform.rotation,
                Quaternion.Slerp(marker0.transform.rotation, marker1.transform.rotation, pathT / marker0.secondsToNext),
                Time.deltaTime * 360
                );
            body.localRotation = Quaternion.RotateTowards(body.localRotation, Quaternion.Euler(-50, 0, 0), Time.deltaTime * 360);
        }
        else
        {
            transform.rotation = Quaternion.RotateTowards(transform.rotation, initialRotation, Time.deltaTime * 360);
            body.localRotation = Quaternion.RotateTowards(body.localRotation, Quaternion.Euler(-50, 0, 0), Time.deltaTime * 360);
        }


        yT += Time.deltaTime;
        // The sine height replaces any y from the path: with yAmp 1 and yFreq 1 it swings ±1
        // around baseY every 6.28 seconds.
        positioning.y = baseY + yAmp * Mathf.Sin(yFreq * yT);

        transform.position = positioning;


        // The blades turn at 2000 degrees per second regardless of frame rate.
        blades.localRotation = Quaternion.Euler(0, Time.deltaTime * 2000f, 0) * blades.localRotation;

        GameObject[] pgo = GameObject.FindGameObjectsWithTag("Player");
        if(pgo.Length != 0)
        {
            Vector3 objAPos = body.position;
            Vector3 objBPos = pgo[0].transform.position;
            RaycastHit check;

            // This mask excludes only layer 16 from the sight ray.
            LayerMask layerMask = ~(1 << 16);

            if (Vector3.Angle(objBPos - objAPos, -body.up) < 20 && Physics.Raycast(objAPos, objBPos - objAPos, out check, 20f, layerMask))
            {
                if (check.rigidbody == pgo[0].GetComponent<Rigidbody>())
                {
                    // This repeats every frame while the player stays in view, so ScoutNetwork's
                    // five-second calm-down keeps restarting.
                    ScoutNetwork.NotifyAllScouts(objBPos);
                }
            }
        }




        
    }

    public void Notify(Vector3 position)
    {
        // An exploded scout ignores alerts.
        if (exploded) return;

        isNotified = true;
        notifyPosition = position;
    }

    public void Unnotify()
    {
        isNotified = false;
    }

    bool exploded = false;

    public AudioSource exploder;

    public GameObject explosionPrefab;

    public void GetHit()
    {
        if (exploded) return;
        exploded = true;

        Explode();

    }

    private void Explode()
    {
        exploder.Play();
        GetComponent<AudioSource>().Stop();

        GameObject go = GameObject.Instantiate(explosionPrefab);
        go.transform.position = transform.position + transform.up * 1f;

        // Invoke calls by method name after half a second, giving the explosion time before the
        // ion is given and the object is destroyed.
        Invoke("GiveIonAndDestroy", 0.5f);
    }

    private void GiveIonAndDestroy()
    {
        GetComponent<GivesIon>().GiveIon(transform.position);
        DummyEnemySaver.Create(identifier);
        Destroy(gameObject);
    }

    public override string Save()
    {
        return exploded.ToString();
    }

    /// <summary>
    /// A scout saved as exploded gives its ion silently and is removed at once, with no sound or
    /// explosion.
    /// </summary>
    public override void Load(string saveData)
    {
        if (bool.Parse(saveData))
        {
            // explodio
            GetComponent<GivesIon>().GiveIonSilent();
            DummyEnemySaver.Create(identifier);
            Destroy(gameObject);
        }
    }
}
