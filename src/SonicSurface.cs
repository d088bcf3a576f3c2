/*
 * Marks an object with a SonicMaterial and a force-field flag.
 */
using UnityEngine;

public class SonicSurface : MonoBehaviour
{
    public SonicMaterial material;
    public bool isForceField;
}
