/*
 * Shows the room layout as nine tiles on a 3 × 3 grid, with tileReadingOrder giving the 1-based
 * tile number at each slot. RotateTiles cycles the tiles at the listed slots and hands the new
 * order to LabRoomManagement. It then starts a half-second animation from the old slots to the new
 * ones, during which the buttons are set activated. Each tile uses onMaterial when its room is
 * marked solved.
 */
using UnityEngine;

public class LabTileController : Saveable
{
    public Transform[] tilesByIndex;
    public int[] tileReadingOrder;
    public LaboratoryButton[] buttons;

    private Vector3[] previousPositionsByIndex;
    private float animationT;

    public LabRoomManagement management;
    public Material offMaterial;
    public Material onMaterial;
    public PortalButton safetyButton;

    void Start()
    {
        previousPositionsByIndex = new Vector3[9];

        for (int i = 0; i < 9; i++)
        {
            // previousPositionsByIndex is keyed by tile number minus one, not by slot.
            previousPositionsByIndex[tileReadingOrder[i] - 1] = GetLocalPosition(i);
        }

        animationT = 1;
    }


    /// <summary>
    /// Column 0–2 gives x = -4, 0, 4 and row 0–2 gives z = 4, 0, -4, e.g. slot 5 → (4, -0.5, 0).
    /// </summary>
    private Vector3 GetLocalPosition(int tilePos)
    {
        int xDiff = tilePos % 3;
        int zDiff = tilePos / 3;

        return new Vector3(xDiff * 4 - 4, -0.5f, 4 - 4 * zDiff);
    }

    /// <summary>
    /// An easing curve with Snap(0) = 0 and Snap(1) = 1 that overshoots: it peaks at 1.25 at t =
    /// 0.5 and settles back with zero slope at t = 1.
    /// </summary>
    private float Snap(float t)
    {
        return 4 * t * t * t - 9 * t * t + 6 * t;
    }

    /// <summary>
    /// A move from one edge to the opposite edge aims 12 units the other way and is folded back
    /// into [-6, 6), so the tile slides off one side and reappears on the other. For example, x
    /// from -4 to 4 aims at -8, and at t = 1 the fold gives 4.
    /// </summary>
    private Vector3 LerpWrapping(Vector3 a, Vector3 b, float t)
    {
        float y = Mathf.LerpUnclamped(a.y, b.y, t);

        float x;
        if (a.x < -2 && b.x > 2)
        {
            x = Mathf.LerpUnclamped(a.x, b.x - 12, t);
        }
        else if (a.x > 2 && b.x < -2)
        {
            x = Mathf.LerpUnclamped(a.x, b.x + 12, t);
        }
        else
        {
            x = Mathf.LerpUnclamped(a.x, b.x, t);
        }

        float z;
        if (a.z < -2 && b.z > 2)
        {
            z = Mathf.LerpUnclamped(a.z, b.z - 12, t);
        }
        else if (a.z > 2 && b.z < -2)
        {
            z = Mathf.LerpUnclamped(a.z, b.z + 12, t);
        }
        else
        {
            z = Mathf.LerpUnclamped(a.z, b.z, t);
        }

        return new Vector3(Mathf.Repeat(x + 6, 12) - 6, y, Mathf.Repeat(z + 6, 12) - 6);
    }

    void Update()
    {
        // At twice real time, the animation lasts 0.5 s.
        animationT += Time.deltaTime * 2;
        if (animationT > 1)
        {
            animationT = 1;
        }

        for (int i = 0; i < 9; i++)
        {
            int index = tileReadingOrder[i] - 1;

            tilesByIndex[index].localPosition = LerpWrapping(previousPositionsByIndex[index], GetLocalPosition(i), Snap(animationT));

            if (management.GetSolved(index + 1))
            {
                tilesByIndex[index].GetComponent<Renderer>().material = onMaterial;
            }
            else
            {
                tilesByIndex[index].GetComponent<Renderer>().material = offMaterial;
            }
        }

        foreach (LaboratoryButton b in buttons)
        {
            if (animationT < 1)
            {
                b.SetActivated(true);
            }
            else
            {
                b.SetActivated(false);
            }
        }
    }

    /// <summary>
    /// posStr holds space-separated slot indices. The tile at each listed slot moves to the next
    /// listed slot and the last wraps to the first, so "0 1 2" shifts the top row one slot east.
    /// Old positions are recorded before the reorder so the animation starts from them.
    /// </summary>
    public void RotateTiles(string posStr)
    {
        safetyButton.ActivateRemotely();
        GetComponent<AudioSource>().Play();

        string[] posStrs = posStr.Split(' ');

        int[] positions = new int[posStrs.Length];
        for (int i = 0; i < posStrs.Length; i++)
        {
            positions[i] = int.Parse(posStrs[i]);
        }

        animationT = 0;

        for (int i = 0; i < 9; i++)
        {
            previousPositionsByIndex[tileReadingOrder[i] - 1] = GetLocalPosition(i);
        }

        int lastTile = tileReadingOrder[positions[positions.Length - 1]];
        for (int i = positions.Length - 1; i > 0; i--)
        {
            tileReadingOrder[positions[i]] = tileReadingOrder[positions[i - 1]];
        }
        tileReadingOrder[positions[0]] = lastTile;

        SendUpdatesToManagement();
    }

    /// <summary>
    /// Passes the same array, so the two components share one layout array after this call.
    /// </summary>
    private void SendUpdatesToManagement()
    {
        management.ChangeLayout(tileReadingOrder);
    }

    public override string Save()
    {
        string result = "";

        for (int i = 0; i < 9; i++)
        {
            result += tileReadingOrder[i].ToString();
            result += " ";
        }

        return result;
    }

    /// <summary>
    /// Overwrites tileReadingOrder in place without animating or notifying management.
    /// </summary>
    public override void Load(string saveData)
    {
        string[] numbers = saveData.Split(' ');

        for (int i = 0; i < 9; i++)
        {
            tileReadingOrder[i] = int.Parse(numbers[i]);
        }
    }
}
