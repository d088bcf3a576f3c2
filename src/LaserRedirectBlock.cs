/*
 * Marker that makes LaboratoryLaser bend its beam; isCCW picks the sign of the turn.
 */
using UnityEngine;

public class LaserRedirectBlock : MonoBehaviour
{
    public bool isCCW;
}
