/*
 * Edit-time tool that rescales every IonCell returned by FindAll.GetAllInScene from its world
 * height, mini level and the GeometryBase scale, with x and z divided by the parent's world scale.
 */
using UnityEngine;

[ExecuteInEditMode]

/**
 * Small script to quickly rescale all the ion cells in the scene based on
 * their height and the scale of the ion giant.
 */

public class FixIonScale : MonoBehaviour
{
    private bool IsPerp(Vector3 a, Vector3 b) {
        return Mathf.Abs(Vector3.Dot(a, b)) < 0.001f;
    }

    public void FixScale()
    {
        Transform geobase = GameObject.Find("GeometryBase").transform;

        IonCell[] ions = FindAll.GetAllInScene<IonCell>();

        foreach (IonCell ic in ions)
        {
            Vector3 parentScale = ic.transform.parent.lossyScale;
            // A height of y = 0 gives 1, and y = 92.3325 gives about 0.368.
            float scale = Mathf.Exp(-ic.transform.position.y / 92.3325f);
            // Level 1 gives 0.2, and level 2 gives 0.04.
            float miniScale = Mathf.Pow(0.2f, ic.miniLevel);
            Vector3 targetScale = new Vector3(scale / parentScale.x * miniScale * geobase.localScale.x, miniScale, scale / parentScale.z * miniScale * geobase.localScale.z );

            Vector3 localUp = ic.transform.up;
            // A cell lying on its side, with its up axis horizontal, has its local X rotation
            // cleared and its scale reordered to (y, z, x).
            if (!IsPerp(localUp, Vector3.up))
            {
                ic.transform.localScale = targetScale;
            }
            else
            {
                ic.transform.localEulerAngles = new Vector3(0, ic.transform.localEulerAngles.y, ic.transform.localEulerAngles.z);
                ic.transform.localScale = new Vector3( targetScale.y, targetScale.z, targetScale.x );

            }


        }
    }

}
