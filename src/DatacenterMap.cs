/*
 * Each frame lights map panels by puzzle state: ramps and fans by their wire puzzles, each whirl
 * by one turn puzzle. The boss panel blinks one second on, one off while both turn puzzles are
 * solved.
 */
using UnityEngine;

public class DatacenterMap : MonoBehaviour
{
    public Material offMaterial;
    public Material onMaterial;

    public Renderer ramps, fans, whirl1, whirl2, boss;

    public WirePuzzlePieces rampPuzzle, fanPuzzle;
    public TurnThing southTT, northTT;

    void Update()
    {
        ramps.material = rampPuzzle.HasWon() ? onMaterial : offMaterial;
        fans.material = fanPuzzle.HasWon() ? onMaterial : offMaterial;
        whirl1.material = northTT.GetSolved() ? onMaterial : offMaterial;
        whirl2.material = southTT.GetSolved() ? onMaterial : offMaterial;
        boss.material = northTT.GetSolved() && southTT.GetSolved() && Time.time % 2f < 1f ? onMaterial : offMaterial;
    }
}
