/*
 * Colors six light bars and projections from two-digit codes in indices, and shows them only while
 * something is inside the trigger.
 */
using UnityEngine;

public class Signpost : MonoBehaviour
{
    public int[] indices;

    Color[] colors = new Color[]
    {
        new Color(0.0f, 0.6f, 1.0f),
        new Color(0.4f, 1.0f, 0.0f),
        new Color(1.0f, 0.8f, 0.0f),
        new Color(1.0f, 0.0f, 0.0f),
        new Color(0.0f, 0.6f, 1.0f),
        new Color(0.2f, 0.0f, 1.0f),
        new Color(0.0f, 1.0f, 0.8f),
        new Color(1.0f, 0.6f, 0.0f),
        new Color(0.0f, 0.0f, 1.0f),
        
        new Color(0.0f, 0.6f, 1.0f),
        new Color(1.0f, 0.0f, 1.0f),
        new Color(0.6f, 1.0f, 0.0f),
        new Color(1.0f, 0.2f, 0.0f),
        new Color(1.0f, 1.0f, 1.0f),
        new Color(0.0f, 0.6f, 1.0f),
        new Color(0.0f, 0.6f, 1.0f),
        new Color(0.0f, 0.6f, 1.0f),
        new Color(0.0f, 0.6f, 1.0f),
        new Color(0.0f, 0.6f, 1.0f),
        
        new Color(0.0f, 0.6f, 1.0f),
        new Color(0.0f, 0.6f, 1.0f),
        new Color(0.0f, 0.6f, 1.0f),
        new Color(0.0f, 0.6f, 1.0f),
        new Color(0.0f, 0.6f, 1.0f),
        new Color(0.0f, 0.6f, 1.0f),
    };

    public GameObject hints;
    public Renderer[] projections;
    public Renderer[] lightBars;
    
    void Start()
    {
        for (int i = 0; i < 6; i++)
        {
            // The ones digit picks the column and the tens digit the row of a five-wide grid, both
            // counted from 1. For 23, column 2 and row 1 (zero-based) give colors[7].
            int indexPartOne = indices[i] % 10 - 1;
            int indexPartMore = indices[i] / 10 - 1;
            // A zero in either digit, including a code of 0, makes that slot black.
            if (indexPartOne < 0 || indexPartMore < 0)
            {
                lightBars[i].material.SetColor("_Color", Color.black);
                projections[i].material.SetColor("_Color", Color.black);
                continue;
            }
            
            Color c = colors[indexPartMore * 5 + indexPartOne];
            // The color is blended 30% toward white, and the bar gets twice the projection's
            // color.
            c = Color.Lerp(c, Color.white, 0.3f);
            lightBars[i].material.SetColor("_Color", c * 2);
            projections[i].material.SetColor("_Color", c);
            // These offsets select the grid cell in the projection texture: u steps 0.2 per
            // column, and v falls 0.2 per row from 0.8. For 23 that is (0.4, 0.6).
            projections[i].material.SetFloat("_BaseU", 0.2f * indexPartOne);
            projections[i].material.SetFloat("_BaseV", 0.8f - 0.2f * indexPartMore);
        }

        hints.SetActive(false);
        SetProjections(false);
    }

    private void SetProjections(bool on)
    {
        for (int i = 0; i < 6; i++)
        {
            projections[i].enabled = on;
            lightBars[i].enabled = on;
        }
    }

    /// <summary>
    /// Any collider entering turns the projections on, and any collider leaving turns them off.
    /// </summary>
    private void OnTriggerEnter(Collider other)
    {
        SetProjections(true);
    }

    private void OnTriggerExit(Collider other)
    {
        SetProjections(false);
    }
}
