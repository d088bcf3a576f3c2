/*
 * Per-scene singleton that tracks ion cells. score is the current level's count and is written to
 * the save under ":CellCount_" plus the scene name on every change. Totals across levels sum those
 * saved counts plus boss ions, then subtract ":TotalCellsSpent". In place mode, number keys or
 * joystick buttons spawn cell prefabs at a probe point and credit them silently. Each change also
 * updates the CellCounter display.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class IonInventory : MonoBehaviour
{
    public static IonInventory instance;
    private int score = 0;
    /// <summary>
    /// Parallel to levelIonCellTotals; both hold 25 entries matched by index.
    /// </summary>
    private string[] levelsWithIonCells = new string[] { "splitcomplex", "dynamo", "forest", "belfry", "mountain", "datacenter", "cavern", "square", "orrery", "laboratory", "horosphere", "clocktower", "factory", "kiris_castle", "shooting_gallery", "temple_annex", "lap_record", "sraev_mini_golf", "twenty_four", "3d_maze", "high_dive", "cannonball", "tower_of_babel", "the_floor_is_lava", "blink" };
    private int[] levelIonCellTotals = new int[]    {  3600, 600, 1200, 1200, 1200, 1800, 1800, 1800, 1800, 2400, 2400, 2400, 3000, 400, 400, 400, 400, 400, 400, 400, 400, 400, 400, 400, 400 };
    /// <summary>
    /// Last value handed out by GetCellPitch.
    /// </summary>
    private int pitch = 0;

    public bool placeMode = false;
    public Transform placeModeParent = null;
    private GameObject placeGroup;
    public GameObject ion1Prefab, ion2Prefab, ion5Prefab, ion10Prefab, ion25Prefab;

    /** Static wrapper for determining if "amount" is less than or equal to the total collected cells
     when you account for spent cells. */
    public static bool CanSpend( int amount )
    {
        // Uses the balance after spending, since includeSpent defaults to true.
        int total = instance.GetTotalSavedScore();
        return total >= amount;
    }

    /** Static wrapper for updating the saved notion of how many total cells have been spent. */
    public static void Spend( int amount )
    {
        // A missing key counts as zero spent; the running total grows by amount and is written
        // back.
        string saved = SaveSystem.GetString(":TotalCellsSpent");
        int savedInt = 0;

        if (saved != null)
        {
            savedInt = int.Parse(saved);
        }

        savedInt += amount;

        SaveSystem.SetString(":TotalCellsSpent", savedInt.ToString());

        // Also deducts the amount from the on-screen counter.
        FindObjectOfType<CellCounter>().AddCells(-amount);
    }

    /**
     * Wrapper for making this available to the completion spreadsheet.
     */
    public static int GetLevelScore( string level )
    {
        string saved = SaveSystem.GetString(":CellCount_" + level);
        if( saved != null )
        {
            // Boss ions are added whether or not a saved count exists.
            return int.Parse(saved) + BossFlagSaving.GetBossIons( level );
        }
        return BossFlagSaving.GetBossIons( level );
    }

    private int GetTotalSavedScore(bool includeSpent = true)
    {
        int score = 0;
        foreach( string level in levelsWithIonCells )
        {
            score += GetLevelScore(level);
        }
        string saved = SaveSystem.GetString(":TotalCellsSpent");
        // For example, levels summing to 1000 with 300 spent return 700, while includeSpent false
        // returns 1000.
        if (saved != null && includeSpent)
        {
            score -= int.Parse(saved);
        }

        return score;
    }

    public static int GetTotalScore(bool includeSpent=true)
    {
        return instance.GetTotalSavedScore(includeSpent);
    }

    public static int[] GetLevelScores()
    {
        List<int> scores = new List<int>();
        foreach( string level in instance.levelsWithIonCells )
        {
            scores.Add(GetLevelScore(level));
        }
        return scores.ToArray();
    }

    public static int[] GetLevelTotals()
    {
        // Returns the array itself, so callers share it.
        return instance.levelIonCellTotals;
    }

    private void SetSavedScore()
    {
        string name = SceneManager.GetActiveScene().name;
        // Overwrites this scene's saved count with score, which starts at 0 on each load and is
        // rebuilt as IonCell.Load credits collected cells.
        SaveSystem.SetString(":CellCount_" + name, score.ToString());
    }

    /**
     * Add "value" to the current score and display the text above the marble.
     */
    public void AddScore(int value, Color textColor, Vector3 position, bool notInSaveFile)
    {
        // Cells flagged notInSaveFile still show the counter effect but leave score and the save
        // untouched.
        if (!notInSaveFile)
        {
            score += value;
            SetSavedScore();
        }
        FindObjectOfType<CellCounter>().SpawnCells(value, textColor, position);
    }

    /**
     * Adds the ion to the counter for free.
     */
    public void AddScoreSilent( int value)
    {
        score += value;
        SetSavedScore();
        FindObjectOfType<CellCounter>().AddCells(value);
    }


    /**
     * For getting the total score from this level.
     */
    public int GetScore()
    {
        return score;
    }

	// Use this for initialization
	void Awake ()
    {
        // Static access point; the latest IonInventory to wake replaces any earlier one.
        instance = this;
	}

    void Start()
    {
        // Parent for cells spawned in place mode, optionally placed under placeModeParent.
        placeGroup = new GameObject("Ions Placed");
        if( placeModeParent != null )
        {
            placeGroup.transform.parent = placeModeParent;
        }
    }

    // Update is called once per frame
    void Update()
    {
        if( placeMode == false ) { return; }

        // Keys 6, 7, 8, 9 and 0, or joystick buttons 0, 2, 1, 3 and 6, place cells worth 1, 2, 5,
        // 10 and 25.
        if (Input.GetKeyDown("6") || Input.GetKeyDown("joystick 1 button 0"))
        {
            GameObject go0 = Instantiate(ion1Prefab);
            PositionObject(go0);
            AddScoreSilent(1);
        }

        if (Input.GetKeyDown("7") || Input.GetKeyDown("joystick 1 button 2"))
        {
            GameObject go0 = Instantiate(ion2Prefab);
            PositionObject(go0);
            AddScoreSilent(2);
        }

        if (Input.GetKeyDown("8") || Input.GetKeyDown("joystick 1 button 1"))
        {
            GameObject go0 = Instantiate(ion5Prefab);
            PositionObject(go0);
            AddScoreSilent(5);
        }

        if (Input.GetKeyDown("9") || Input.GetKeyDown("joystick 1 button 3"))
        {
            GameObject go0 = Instantiate(ion10Prefab);
            PositionObject(go0);
            AddScoreSilent(10);
        }

        if (Input.GetKeyDown("0") || Input.GetKeyDown("joystick 1 button 6"))
        {
            GameObject go0 = Instantiate(ion25Prefab);
            PositionObject(go0);
            AddScoreSilent(25);
        }
    }

    private void PositionObject(GameObject obj)
    {
        CheckCollision cc = GetComponent<CheckCollision>();
        // With a contact from CheckCollision, the cell sits on the hit point with its up axis
        // along the surface normal; otherwise its collider centre is placed at this object's
        // position.
        if (cc.isColliding )
        {
            obj.transform.position = cc.point;
            obj.transform.rotation = Quaternion.FromToRotation(Vector3.up, cc.normal);
            obj.transform.SetParent(placeGroup.transform);
        }
        else
        {
            obj.transform.position = transform.position - obj.GetComponent<SphereCollider>().center;
            obj.transform.SetParent(placeGroup.transform);
        }
    }

    public int GetCellPitch()
    {
        // Cycles 1, 2, and so on up to 11, then 0, 1 and onward; the first call returns 1.
        pitch++;
        if (pitch >= 12) pitch -= 12;
        return pitch;
    }
}
