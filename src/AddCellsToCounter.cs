/*
 * Flies a spawned cell label from its start point to the CellCounter over half a second of
 * unscaled time while shrinking it, then adds its value to the counter and destroys itself.
 */
using UnityEngine;

public class AddCellsToCounter : MonoBehaviour
{
    public int value = 1;

    private CellCounter counter;
    private float t;
    private Vector3 startPosition;

    // Start is called before the first frame update
    void Start()
    {
        counter = FindObjectOfType<CellCounter>();
        startPosition = transform.localPosition;
    }

    // Update is called once per frame
    void Update()
    {
        t += 2f * Time.unscaledDeltaTime;
        // Eased path: at t = 0.5 this gives 0.375, and the scale is 0.875.
        float interpol = (t + t*t) / 2f;
        transform.localPosition = startPosition * (1f - interpol) + counter.transform.localPosition * interpol;
        float scl = 1f - 0.5f*t*t;
        transform.localScale = Vector3.one * scl;
        if (t > 1f)
        {
            counter.AddCells(value);
            Destroy(gameObject);
        }
    }
}
