using UnityEngine;

//A pool of oil: the marble inside floats and drifts with the oil's flow, and the game sounds muffled
public class OilTrigger : MonoBehaviour
{
    public static Vector3 baseOilVelocity;

    public Vector3 flowVelocity;

    private void OnTriggerStay(Collider other)
    {
        MarbleControl marble = other.GetComponent<MarbleControl>();
        if (marble != null)
        {
            marble.isInOil = true;
            OverlayCamera.gameIsOily = true;
            baseOilVelocity = transform.TransformDirection(flowVelocity);
        }
    }

    private void OnTriggerExit(Collider other)
    {
        MarbleControl marble = other.GetComponent<MarbleControl>();
        if (marble != null)
        {
            marble.isInOil = false;
            OverlayCamera.gameIsOily = false;
        }
    }
}
