/*
 * Per-surface sounds and grapple and glue permissions, referenced by SonicSurface.
 */
using UnityEngine;

[CreateAssetMenu]
public class SonicMaterial : ScriptableObject
{
    public AudioClip rollingSound;
    public AudioClip bounceSound;
    public AudioClip jumpSound;
    public bool allowsGrapple;
    public bool allowsGlue;
}
