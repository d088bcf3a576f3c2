using UnityEngine;

//Removes its object a set time after SetScaleTimer: it shrinks away over the last half second, then is destroyed
public class ShrinkDestroy : MonoBehaviour
{
    private const float shrinkTime = 0.5f;

    private bool counting;
    private float timeLeft;
    private Vector3 startScale;

    public void SetScaleTimer(float seconds)
    {
        counting = true;
        timeLeft = seconds;
        startScale = transform.localScale;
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
            Destroy(gameObject);
        }
        else if (timeLeft < shrinkTime)
        {
            transform.localScale = startScale * (timeLeft / shrinkTime);
        }
    }
}
