using UnityEngine;
using UnityEngine.UI;

//The "module acquired" overlay: the new module turns in its panel slot for a few seconds of unscaled time
//while the game stays paused, then it is bound to a free control and the game goes on
public class GetModuleAnimation : MonoBehaviour
{
    private const float duration = 3f;

    public Transform[] panels;
    public Text moduleText;

    private GameObject shownModule;
    private string moduleName;
    private float t;

    public void DoMyThing(GameObject modulePrefab, int panelIndex, string moduleName)
    {
        this.moduleName = moduleName;
        t = 0f;
        shownModule = Instantiate(modulePrefab, panels[panelIndex], false);
        moduleText.text = moduleName;
    }

    private void Update()
    {
        t += Time.unscaledDeltaTime;
        if (shownModule != null)
        {
            shownModule.transform.localScale = Vector3.one * Mathf.Clamp01(2f * t);
            shownModule.transform.localRotation = Quaternion.Euler(0f, 120f * t, 0f);
        }

        if (t >= duration)
        {
            Destroy(shownModule);
            ModuleLists.AutoBindModule(moduleName);
            OverlayCamera.gameIsPaused = false;
            OverlayCamera.gamePauseEnabled = true;
            gameObject.SetActive(false);
        }
    }
}
