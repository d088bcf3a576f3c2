/*
 * Treats each GetLasered call as a keep-alive, staying lit while the last call was at most 0.1 s
 * ago. Lighting up plays a sound and fires onCallback. The first lighting ever instead fires
 * firstCallback, then onCallback 1 s later only if still lit. Losing the beam fires offCallback
 * and a sound once.
 */
using UnityEngine;
using UnityEngine.Events;

public class LaserReceptacle : Saveable
{
    public UnityEvent onCallback;
    public UnityEvent offCallback;
    public UnityEvent firstCallback;

    private bool hitOnce;
    /// <summary>
    /// Starts at 1 so the receptacle begins unlit and the edge test in Update does not fire at
    /// startup.
    /// </summary>
    private float laserlessTime = 1;

    private void Update()
    {
        laserlessTime += Time.deltaTime;

        // True only on the frame laserlessTime crosses 0.1.
        if (laserlessTime > 0.1f && laserlessTime - Time.deltaTime <= 0.1f)
        {
            offCallback.Invoke();
            GetComponent<AudioSource>().Play();
        }
    }

    public void GetLasered()
    {
        if (laserlessTime > 0.1f)
        {
            if (!hitOnce)
            {
                firstCallback.Invoke();
                Invoke("DelayedOn", 1);
            }
            else
            {
                onCallback.Invoke();
            }
            hitOnce = true;

            GetComponent<AudioSource>().Play();
        }
        
        laserlessTime = 0;
    }

    public void DelayedOn()
    {
        if (laserlessTime <= 0.1f)
        {
            onCallback.Invoke();
        }
    }

    public override string Save()
    {
        return hitOnce.ToString();
    }
    public override void Load(string saveData)
    {
        if (bool.Parse(saveData))
        {
            hitOnce = true;
        }
    }
}
