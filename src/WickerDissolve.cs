/*
 * Dissolve starts a five-second burn: it offsets the _Mask texture to where the burn started, then
 * _FireOffset climbs toward 1, and the collider turns off at 0.6, three seconds in. Later calls
 * are ignored.
 */
using UnityEngine;

public class WickerDissolve : MonoBehaviour
{
    private bool dissolving;
    private float progress;

    private void Update()
    {
        if (dissolving)
        {
            progress += Time.deltaTime / 5;

            if (progress >= 1)
            {
                progress = 1;
            }

            GetComponent<Renderer>().material.SetFloat("_FireOffset", progress);

            if (progress >= 0.6f)
            {
                GetComponent<Collider>().enabled = false;
            }
        }
    }

    public void Dissolve(Vector3 startPosition)
    {
        if (dissolving) return;

        dissolving = true;

        // The start point maps into mask space at 12 units per texture repeat; a start 3 units
        // past the object in Z and 4 below it gives (0.5, 0.667).
        float xOffset = (startPosition.z - transform.position.z) / 12 + 0.25f;
        float yOffset = (transform.position.y - startPosition.y + 4) / 12;

        GetComponent<Renderer>().material.SetTextureOffset("_Mask", new Vector2(xOffset, yOffset));
        GetComponent<Renderer>().material.SetFloat("_FireOffset", 0.2f);
    }
}
