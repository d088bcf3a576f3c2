/*
 * The first Activate switches the elevator on and shows the on material, and later calls do
 * nothing.
 */
using UnityEngine;

public class HoroTowerButton : Saveable
{
    public Material offMaterial, onMaterial;
    public Renderer renderer;

    public TowerElevator elevator;

    private bool activated;

    public void Activate()
    {
        if (activated) return;

        activated = true;

        elevator.SwitchOn();
        renderer.material = onMaterial;
    }

    /// <summary>
    /// Restoring sets only the flag and the material, without calling SwitchOn.
    /// </summary>
    public override void Load(string saveData)
    {
        if (bool.Parse(saveData))
        {
            activated = true;

            renderer.material = onMaterial;
        }
    }

    public override string Save()
    {
        return activated.ToString();
    }
}
