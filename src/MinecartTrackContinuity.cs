/*
 * Per-spline settings Minecart reads at track ends: branches chosen by tilt, plus flags for speed
 * reset, muted rolling, cutscene and reverse launch.
 */
using UnityEngine;
using Dreamteck.Splines;

public class MinecartTrackContinuity : MonoBehaviour
{
    public SplineComputer[] nextSplines;
    public SplineComputer[] previousSplines;
    public bool resetSpeedNext;
    public bool isInvisible;
    public Cutscene nextCutsceneStart;
    public bool flyAwayOnReverse;
}
