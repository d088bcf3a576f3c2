/*
 * Draws a temperature gauge through a static instance set in Awake. SetTemperature hides the gauge
 * below 0.001 and fades its colors in up to 0.1. It also scales rect and moves semi in step with
 * the value.
 */
using UnityEngine;
using UnityEngine.UI;

public class TemperatureGauge : MonoBehaviour
{
    static TemperatureGauge instance;

    public GameObject gauge;
    public Transform rect;
    public Transform semi;
    public Material mat1;
    public Material mat2;

    public Text text;
    private void Awake()
    {
        instance = this;
    }

    public static void SetTemperature(float temperature)
    {
        if (temperature < 0.001f)
        {
            instance.gauge.SetActive(false);
        }
        else
        {
            instance.gauge.SetActive(true);
        }
        if (temperature < 0.1f)
        {
            // Below 0.1, alpha is the temperature times ten, so 0.05 shows at half opacity.
            instance.mat1.SetColor("_Color", new Color(0f, 0.6f, 1f, temperature * 10f));
            instance.mat2.SetColor("_Color", new Color(1f, 0f, 0f, temperature * 10f));
            instance.text.color = new Color(0f, 0.6f, 1f, temperature * 10f);
        }
        else
        {
            instance.mat1.SetColor("_Color", new Color(0f, 0.6f, 1f, 1f));
            instance.mat2.SetColor("_Color", new Color(1f, 0f, 0f, 1f));
            instance.text.color = new Color(0f, 0.6f, 1f, 1f);
        }
        // Both change by 5.5 per unit of temperature, starting from 0.5: at 1, rect is 6 tall and
        // semi sits at z -6.
        instance.semi.localPosition = new Vector3(0f, 0f, -5.5f * temperature - 0.5f);
        instance.rect.localScale = new Vector3(1, 5.5f * temperature + 0.5f, 1);
    }
}
