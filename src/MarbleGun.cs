/*
 * Each frame, sets this object's local Z scale to the panel's gun fraction.
 */
using UnityEngine;

public class MarbleGun : MonoBehaviour
{
    public MarblePanel gunPanel;

    private void Update()
    {
        transform.localScale = new Vector3(1f, 1f, gunPanel.GetGunPercentage());
    }
}
