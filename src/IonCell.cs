/*
 * Collectible ion cell that spins and may drift toward the marble. On trigger contact with an
 * IonInventory outside place mode, it adds its value, plays a two-voice pitched chime and hides.
 * Save stores pickedUp, and Load silently re-credits cells that were already collected.
 */
using UnityEngine;

public class IonCell : Saveable
{
    //Will fly towards the marble if the upgrade is unlocked and not already picked up
    private MarbleControl mc = null;
    /// <summary>
    /// Countdown to the next MarbleControl search; it starts at 0, so the first eligible frame
    /// searches.
    /// </summary>
    private float mcFindT = 0;
    /// <summary>
    /// When true, a pickup still shows the counter effect, but AddScore skips adding to and saving
    /// the level score.
    /// </summary>
    public bool notInSaveFile = false;

    public int value = 1;
    Color textColor;
    public GameObject particlePrefab;
    private bool pickedUp = false;

    AudioSource secondSource = null;
    public int miniLevel = 0; //A number of 0-3 indicating the "scale" of the ion, 0=normal, 3=smallest.


    Renderer renderer;


	// Use this for initialization
	void Start ()
    {
        renderer = GetComponentInChildren<Renderer>();

        transform.Rotate(0, Random.value * 360, 0);
        // Text colour is set only for values 1, 2, 5, 10 and 25; any other value keeps the default
        // Color.
        if (value == 1)
            textColor = new Color(0.5f, 0.5f, 1);
        else if (value == 2)
            textColor = new Color(0.5f, 1, 0.5f);
        else if (value == 5)
            textColor = new Color(1, 1, 0.5f);
        else if (value == 10)
            textColor = new Color(1, 0.5f, 0.5f);
        else if (value == 25)
            textColor = new Color(1, 0.5f, 1);

        // A child object carries a second AudioSource sharing the clip and mixer group, used for
        // the chime's lower voice.
        GameObject go = new GameObject();
        go.transform.position = transform.position;
        go.transform.parent = transform;

        secondSource = go.AddComponent<AudioSource>();
        secondSource.outputAudioMixerGroup = GetComponent<AudioSource>().outputAudioMixerGroup;
        secondSource.playOnAwake = false;
        secondSource.clip = GetComponent<AudioSource>().clip;

        GetComponent<SphereCollider>().radius += 0.2f;
    }
	
	// Update is called once per frame
	void Update ()
    {
        transform.Rotate(0, Time.deltaTime * 270, 0);
        if( !IonInventory.instance.placeMode && MarbleUpgrades.instance != null && MarbleUpgrades.instance.selfUpgrades[2])
        {
            mcFindT -= Time.deltaTime;
            if( mcFindT <= 0 )
            {
                if( mc == null )
                {
                    mc = FindObjectOfType<MarbleControl>();
                }
                // The next search comes in 1 to 2 seconds, and the search itself only runs while
                // mc is still null.
                mcFindT = 1 + Random.value * 1;                
            }
            if( mc != null )
            {
                float dist = Vector3.Distance(mc.transform.position, transform.position);
                if( dist < 3 )
                {
                    // Pulls only when the line is clear; the ray stops 0.3 short of the marble's
                    // centre.
                    if( Physics.Raycast(transform.position, mc.transform.position-transform.position, dist-0.3f) == false )
                    {
                        // Inverse-square pull of 10 / dist², giving 2.5 units per second at
                        // distance 2 and 10 at distance 1.
                        float speed = 5.0f / dist / dist * 2;
                        transform.position = Vector3.MoveTowards(transform.position, mc.transform.position, speed * Time.deltaTime);
                    }
                }
            }
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if(pickedUp ) { return; }
        IonInventory ii = other.GetComponent<IonInventory>();
        if (ii != null && !ii.placeMode)
        {
            pickedUp = true;
            ii.AddScore(value, textColor, transform.position, notInSaveFile);
            // Hiding is delayed 0.1 s to match the audio scheduled 0.10 s ahead.
            Invoke("PickUp", 0.1f);

            int cellPitch = ii.GetCellPitch();

            {
                AudioSource s = GetComponent<AudioSource>();
                // cellPitch runs from 0 to 11. The main voice rises a semitone per pickup while
                // fading out, and the octave-lower second voice fades in. At 6, both play at
                // volume 0.15 with pitches of about 1.41 and 0.71.
                float v = cellPitch / 12.0f;
                s.volume = 0.3f * Mathf.Pow(1 - v, 1);
                s.pitch = Mathf.Pow(2, v);
                s.PlayScheduled(AudioSettings.dspTime + 0.10);
            }

            {
                float v = cellPitch / 12.0f;
                secondSource.volume = 0.3f * Mathf.Pow(v, 1);
                secondSource.pitch = Mathf.Pow(2, (cellPitch - 12) / 12.0f);
                secondSource.PlayScheduled(AudioSettings.dspTime + 0.10);
            }
        }
    }

    void PickUp()
    {
        GameObject go = Instantiate(particlePrefab);
        go.transform.position = transform.GetChild(0).position;
        this.enabled = false;
        foreach( var rend in GetComponentsInChildren<Renderer>() )
        {
            rend.enabled = false;
        }
        var c = GetComponent<FlyToMarble>();
        if( c != null )
        {
            c.enabled = false;
        }
    }

    public override string Save()
    {
        return pickedUp.ToString();
    }

    public override void Load(string saveData)
    {
        // Restores a collected cell by crediting its value to this level's score and counter, then
        // hides it like PickUp but without particles.
        if (bool.Parse(saveData) == true)
        {
            pickedUp = true;
            IonInventory.instance.AddScoreSilent(value);
            this.enabled = false;
            foreach (var rend in GetComponentsInChildren<Renderer>())
            {
                rend.enabled = false;
            }
            var c = GetComponent<FlyToMarble>();
            if (c != null)
            {
                c.enabled = false;
            }
        }
    }
}
