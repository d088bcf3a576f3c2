/*
 * Marks a fraction range of a spline where a tilted jump moves the cart onto nextTrack's matching
 * range.
 */
using UnityEngine;
using Dreamteck.Splines;

public class MinecartTrackJumpability : MonoBehaviour
{
    public SplineComputer nextTrack;
    public double startFraction;
    public double endFraction;
    public bool isLeft;
    public double nextStartFraction;
    public double nextEndFraction;
}
