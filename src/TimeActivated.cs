using UnityEngine;

//A switch the marble hits; it stays active for activeTime seconds, so doors waiting on several need them hit in time
public class TimeActivated : MonoBehaviour
{
    public float activeTime = 10f;

    private float timeLeft;

    private void Update()
    {
        timeLeft -= Time.deltaTime;
    }

    private void OnCollisionEnter(Collision collision)
    {
        if (collision.collider.GetComponent<MarbleControl>() != null)
        {
            timeLeft = activeTime;
            AudioSource source = GetComponent<AudioSource>();
            if (source != null)
            {
                source.Play();
            }
        }
    }

    public bool IsActive()
    {
        return timeLeft > 0;
    }
}
