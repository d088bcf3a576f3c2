using UnityEngine;

//A block Cybur puts in place of a cubie for its laser turn: it grows in, and once Cybur has turned its face to the
//player (the block's up along Cybur's forward) it fires a laser out of that face, exploding the marble it touches
public class CyburSpawnCube : MonoBehaviour
{
    public Cybur cybur;
    public Renderer laser;
    public float range = 40f;

    private float t;
    private Vector3 fullScale;

    private void Start()
    {
        fullScale = transform.localScale;
    }

    private void Update()
    {
        t += Time.deltaTime;
        transform.localScale = fullScale * Mathf.Clamp01(t * 2f);

        laser.enabled = Vector3.Dot(transform.up, cybur.transform.forward) > 0.9f;
        if (laser.enabled && Physics.Raycast(transform.position + transform.up * 2.5f, transform.up, out RaycastHit hit, range))
        {
            MarbleControl marble = hit.collider.GetComponent<MarbleControl>();
            if (marble != null)
            {
                marble.Explode(false);
            }
        }
    }
}
