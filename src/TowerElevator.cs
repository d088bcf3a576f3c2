/*
 * Moves a platform between its start height and start plus height, rising to the top when the
 * marble is above it and otherwise following the marble's height. The top grows by 32 for every
 * four switches, and the switch count is saved.
 */
using UnityEngine;

public class TowerElevator : Saveable
{
    MarbleControl marble;

    public float height = 48;

    float destY = 0;
    float destYSpeed = 1;

    float top, bottom;

    int switches = 0;

    public AudioSource oneShotSource;

    public AudioClip b1, b4;
    
    // Start is called before the first frame update
    void Start()
    {
        marble = FindObjectOfType<MarbleControl>();
        bottom = transform.position.y;
        top = bottom + height;
        SwitchRecalc();
    }

    void FixedUpdate()
    {

        if(marble == null) {
            marble = FindObjectOfType<MarbleControl>();
        } else {
            // Halves per 64 units of local height, times 0.95, e.g. y = 64 gives 0.475.
            float scale = 0.95f * Mathf.Pow(.5f, transform.localPosition.y / 64);
            transform.localScale = new Vector3(scale, scale, 1);

            // Uses the larger of the x and z gaps; between 1.5 and 4 the previous target is kept,
            // so the platform does not flip between modes at one boundary.
            float xzDist = Mathf.Max(Mathf.Abs(marble.transform.position.x - transform.position.x), Mathf.Abs(marble.transform.position.z - transform.position.z));

            if(xzDist < 1.5f) {
                destY = top;
                destYSpeed = 12;
            } else if(xzDist > 4) {
                // Targets just below the marble so the platform meets it, kept within bottom and
                // top.
                destY = Mathf.Clamp(marble.transform.position.y - .2f, bottom, top);
                destYSpeed = 32;
            }
        }



        Vector3 destPos = transform.position;
        destPos.y = Mathf.MoveTowards(destPos.y, destY, destYSpeed * Time.deltaTime);

        // Speed from the actual step drives the hum pitch, at least 0.5, e.g. 12 units per second
        // gives 1.5.
        float speed = (destPos.y - transform.position.y) / Time.deltaTime;

        AudioSource src = GetComponent<AudioSource>();

        if(Mathf.Abs(speed) < 0.01f) {
            if(src.isPlaying) src.Stop();
        } else {
            if(!src.isPlaying) src.Play();
            src.pitch = Mathf.Max(.5f, Mathf.Abs(speed) / 8);
        }

        GetComponent<Rigidbody>().MovePosition(destPos);
    }


    
    public void SwitchOn() {
        switches++;
        // Every fourth switch plays b4 and the others play b1.
        if(switches % 4 == 0) {
            oneShotSource.PlayOneShot(b4);
        } else {
            oneShotSource.PlayOneShot(b1);
        }
        SwitchRecalc();
    }

    public void SwitchRecalc() {
        // Integer division adds 32 per full group of four: 0–3 switches give 32 and 4–7 give 64.
        height = 32 + (32 * (switches / 4));
        top = bottom + height;
    }

    public override string Save()
    {
        return switches.ToString();
    }
    public override void Load(string saveData)
    {
        // top is recomputed only by SwitchRecalc, which Start and SwitchOn call.
        switches = int.Parse(saveData);
    }
}
