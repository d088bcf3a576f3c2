/*
 * Persists whether a force field was switched off, and on load hides the field and shows the off
 * indicator.
 */
using UnityEngine;

public class LabForceFieldSaver : Saveable {
    public GameObject field;
    public Renderer indicator;
    public Material indicatorOffMaterial;
    private bool isDeactivated;

    /// <summary>
    /// Only records the flag; the field and indicator are not changed here.
    /// </summary>
    public void Deactivate() {
        isDeactivated = true;
    }

    public override void Load(string saveData) {
        if (bool.Parse(saveData)) {
            isDeactivated = true;
            if (field != null) {
                field.SetActive(false);
            }
            if (indicator != null) {
                indicator.material = indicatorOffMaterial;
            }
        }
    }

    public override string Save() {
        return isDeactivated.ToString();
    }
}
