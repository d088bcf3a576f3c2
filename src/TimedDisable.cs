using UnityEngine;

//Switches its object off a set time after SetTimer (the teleport's lightning flash)
public class TimedDisable : MonoBehaviour
{
    public float time = 0.3f;

    private float timeLeft;
    private bool counting;

    public void SetTimer()
    {
        timeLeft = time;
        counting = true;
    }

    private void Update()
    {
        if (!counting)
        {
            return;
        }
        timeLeft -= Time.deltaTime;
        if (timeLeft <= 0f)
        {
            counting = false;
            gameObject.SetActive(false);
        }
    }
}
