/*
 * Each frame casts along the marble's gravity and places this marker on the surface hit, tinted
 * with the marble's colour.
 */
using UnityEngine;

public class LandingIndicator : MonoBehaviour
{
    public Transform marble;

    void Update()
    {
        MarbleControl marbleCon = marble.GetComponent<MarbleControl>();
        Vector3 grav = marbleCon.gravityDirection;
        RaycastHit hit;

        if( marbleCon.gravityStrength < 0.001f || !Physics.Raycast(marble.position + grav * 0.2f, grav, out hit, 500) )
        {
            GetComponentInChildren<Renderer>().material.color = new Color(0, 0, 0, 0);
            return;
        }

        transform.position = hit.point + hit.normal * 0.01f;
        transform.rotation = Quaternion.FromToRotation(Vector3.up, hit.normal);


        Color color = marble.GetComponent<MarbleColor>().currentColor;
        // Fades in with fall distance: 1 unit or less is invisible, 3.5 gives half, and 6 or more
        // is opaque.
        color.a = Mathf.Clamp01((hit.distance - 1) / 5f);
        GetComponentInChildren<Renderer>().material.color = color;
    }
}
