/*
 * Fills a level's progress board with its ion cell count, module, core and subspace status, plus a
 * completion percentage, all tinted with the level color. Locked levels get a dark background and
 * no UI. Boards with a negative levelNumber show only the running ion total and refresh every
 * frame, while others are filled once in Start. Update also turns the UI to face the main camera.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ProgressDisplay : MonoBehaviour
{
    public string sceneName;
    public string moduleName;
    public string subspaceName;
    public int levelNumber;
    public Color levelColor;
    public string levelName;
    public Sprite levelSprite;
    public int totalIonCells;
    public Sprite moduleSprite;

    public Renderer bgRenderer;
    public Transform UIRotator;
    public SpriteRenderer levelSpriteRenderer;
    public SpriteRenderer moduleSpriteRenderer;

    public TextMeshPro levelNameText;
    public TextMeshPro ionCellsText;
    public TextMeshPro moduleText;
    public TextMeshPro planckCoreText;
    public TextMeshPro subspaceText;
    public TextMeshPro percentageText;

    public SpriteRenderer checkmarkI;
    public SpriteRenderer checkmarkM;
    public SpriteRenderer checkmarkP;
    public SpriteRenderer checkmarkS;
    
    private void UpdateDisplay()
    {
        // A level that can't be visited yet only darkens the emission and hides the UI; nothing
        // else is filled.
        if (!NewLevelMenu.CanVisit(sceneName, 0))
        {
            bgRenderer.material.SetColor("_EmissionColor", Color.black);
            UIRotator.gameObject.SetActive(false);
            return;
        }

        bgRenderer.material.SetColor("_EmissionColor", levelColor);
        levelSpriteRenderer.sprite = levelSprite;
        levelSpriteRenderer.color = levelColor;
        moduleSpriteRenderer.sprite = moduleSprite;

        levelNameText.color = levelColor;
        ionCellsText.color = levelColor;
        moduleText.color = levelColor;
        planckCoreText.color = levelColor;
        subspaceText.color = levelColor;
        percentageText.color = levelColor;
        
        checkmarkI.color = levelColor;
        checkmarkM.color = levelColor;
        checkmarkP.color = levelColor;
        checkmarkS.color = levelColor;
        
        levelNameText.text = levelName;
        int ionCells;
        if (levelNumber < 0)
        {
            // A negative levelNumber uses the overall score from the scene's IonInventory instead
            // of a per-level score.
            ionCells = FindObjectOfType<IonInventory>().GetScore();
        }
        else
        {
            ionCells = IonInventory.GetLevelScore(sceneName);
        }
        bool hasModule = ModuleLists.HasModule(moduleName);
        // The "forest" scene's core is looked up under "garden".
        bool planck = CoreInventory.GetLevelCore(sceneName == "forest" ? "garden" : sceneName);
        // Subspace status is 0 for not found, 1 when the subspace for this levelNumber can be
        // visited, and 2 once the boss for subspaceName has given any ions.
        int subspaceCompletion = 0;
        if (NewLevelMenu.CanVisit("subspace", levelNumber))
            subspaceCompletion = 1;
        int bossIons = BossFlagSaving.GetBossIons(subspaceName);
        if (bossIons > 0) subspaceCompletion = 2;
        ionCellsText.text = "ion cells: " + ionCells + "/" + totalIonCells;
        checkmarkI.enabled = ionCells == totalIonCells;

        if (levelNumber < 0)
        {
            moduleText.text = "module: [none]";
            checkmarkM.enabled = false;
            planckCoreText.text = "planck core: [none]";
            checkmarkP.enabled = false;
            subspaceText.text = "subspace: [none]";
            checkmarkS.enabled = false;
        }
        else
        {
            moduleText.text = "module: " + (hasModule ? "found" : "not found");
            checkmarkM.enabled = hasModule;
            planckCoreText.text = "planck core: " + (planck ? "found" : "not found");
            checkmarkP.enabled = planck;
            subspaceText.text = "subspace: " + (
                subspaceCompletion == 2 ? "completed" : 
                    subspaceCompletion == 1 ? "found" : "not found");
            checkmarkS.enabled = subspaceCompletion == 2;
        }


        // A completed subspace adds 400 points to the ion share.
        int totalScore = totalIonCells + 400;
        int currentScore = ionCells + (subspaceCompletion == 2 ? 400 : 0);
        float percentage;
        if (levelNumber < 0)
        {
            percentage = ((float)ionCells / totalIonCells);
        }
        else
        {
            // The percentage is three equal thirds: ion share, module and core. With 100 cells, 50
            // collected, subspace completed, module found and no core, that is (450/500)/3 + 1/3 =
            // 0.633, shown as 63%.
            percentage = (
                ((float)currentScore / totalScore) / 3
                + (hasModule ? 1 : 0) / 3f
                + (planck ? 1 : 0) / 3f
            );
        }
        int percentageInt;
        // Values near 1 snap to 100 so float error in the thirds can't floor to 99.
        if (percentage > 0.9999f)
            percentageInt = 100;
        else
            percentageInt = Mathf.FloorToInt(percentage * 100);
        percentageText.text = percentageInt + "%";
    }

    // Start is called before the first frame update
    void Start()
    {
        UpdateDisplay();
    }

    // Update is called once per frame
    void Update()
    {

        // When the camera is on the local +z side, the UI turns 180° so its text faces the viewer.
        if (transform.InverseTransformVector(
            Camera.main.transform.position - transform.position
        ).z >= 0)
        {
            UIRotator.localEulerAngles = Vector3.up * 180;
        }
        else
        {
            UIRotator.localEulerAngles = Vector3.zero;
        }

        if (levelNumber < 0)
        {
            UpdateDisplay();
        }
    }
}
