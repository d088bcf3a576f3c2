/*
 * Debug control: the mouse wheel raises or lowers Time.timeScale in 0.1 steps and shows the value
 * in the TextMeshPro text. Quitting restores the defaults.
 */
using UnityEngine;
using TMPro;

public class AdjustTimeScale : MonoBehaviour
{
    private TextMeshProUGUI textMesh;
    // Start is called before the first frame update
    void Start()
    {
        textMesh = GetComponent<TextMeshProUGUI>();
    }

    // Update is called once per frame
    void Update()
    {
        if(Input.GetAxis("Mouse ScrollWheel") > 0)
        {
            if (Time.timeScale < 1)
            {
                Time.timeScale += 0.1f;
            }
            // Scales the physics step with time so physics still runs 50 steps per real second; at
            // a time scale of 0.5 the step becomes 0.01.
            Time.fixedDeltaTime = 0.02f * Time.timeScale;
            if (textMesh != null)
            {
                textMesh.text = "Time Scale : " + (System.Math.Round(Time.timeScale, 2));
            }
        }
        else if (Input.GetAxis("Mouse ScrollWheel") < 0) {
            // Lower limit: the scale never steps below about 0.1.
            if (Time.timeScale >= 0.2f)
            {
                Time.timeScale -= 0.1f;
            }
            Time.fixedDeltaTime = 0.02f * Time.timeScale;
            if (textMesh != null)
            {
                textMesh.text = "Time Scale : " + (System.Math.Round(Time.timeScale, 2));
            }
        }
    }

    private void OnApplicationQuit()
    {
        Time.timeScale = 1;
        Time.fixedDeltaTime = 0.02f;
    }
}
