/*
 * A hit swaps in mat2, invokes the callback and plays the sound. One second later mat1 returns. A
 * litT of 10 marks idle; any value below 9 means it is counting toward 1.
 */
using UnityEngine;
using UnityEngine.Events;

public class MagnetControl : MonoBehaviour
{
    private float litT = 10.0f;

    public UnityEvent callback;
    public Material mat1;
    public Material mat2;

    void Update()
    {
        if (litT < 9.0f)
        {
            litT += Time.deltaTime;
            if (litT >= 1.0f)
            {
                litT = 10.0f;
                GetComponent<Renderer>().material = mat1;
            }
        }
    }

    void OnCollisionEnter(Collision collision)
    {
        GetComponent<Renderer>().material = mat2;
        litT = 0.0f;
        callback.Invoke();
        GetComponent<AudioSource>().Play();
    }
}
