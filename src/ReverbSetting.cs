/*
 * Holds the values that triggers write to the mixer's ReverbLevel and ReverbDecay.
 */
using UnityEngine;

[CreateAssetMenu]
public class ReverbSetting : ScriptableObject
{
    public float reverbDecay;
    public float reverbLevel;
}
