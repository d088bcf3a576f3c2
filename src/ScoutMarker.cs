/*
 * One node of a linked path: successor is the next marker, and secondsToNext is the travel time to
 * it, as read by Scout and Me.
 */
using UnityEngine;

public class ScoutMarker : MonoBehaviour
{
    public ScoutMarker successor;
    public float secondsToNext;
}
