/*
 * Runs a grid puzzle in which a lit marker walks the edges of a set of unit squares. Start builds
 * vertex and edge objects for every square, StartPuzzle lights the start vertex, and DoUL, DoUR,
 * DoDL or DoDR picks one of the four squares around the current vertex. Update then marches around
 * that square, lighting one unlit edge every 0.2 seconds, and recomputes the allowed moves when it
 * stops. Once every edge is lit the puzzle is solved and sinks to local Y -11.9; only the solved
 * flag is saved.
 */
using System.Collections.Generic;
using UnityEngine;

public class MountainDoorPuzzle : Saveable
{
    public Material unlitMaterial;
    public Material litMaterial;
    public GameObject edgePrefab;
    public GameObject vertexPrefab;

    /// <summary>
    /// Lower-left grid corners of the board's unit squares; each square contributes four corners
    /// and four edges.
    /// </summary>
    public Vector2Int[] squares;

    /// <summary>
    /// Must be a corner of some square, or StartPuzzle indexes with -1.
    /// </summary>
    public Vector2Int startPosition;

    private List<MDPElement> vertices;
    private List<MDPElement> horizEdges;
    private List<MDPElement> vertEdges;

    /// <summary>
    /// Set by UpdateCan to mark which of the four squares around the current vertex may be chosen;
    /// all false while a march runs.
    /// </summary>
    [HideInInspector]
    public bool canUL;
    [HideInInspector]
    public bool canUR;
    [HideInInspector]
    public bool canDL;
    [HideInInspector]
    public bool canDR;

    private Vector2Int currentPosition;
    /// <summary>
    /// The square being walked around; Update compares it with currentPosition to choose left or
    /// right and down or up.
    /// </summary>
    private Vector2Int currentSquare;

    /// <summary>
    /// A struct, so list entries are copies: changing activated means writing a whole new element
    /// back, as ResetPuzzle and Update do.
    /// </summary>
    private struct MDPElement
    {
        public Vector2Int position;
        public GameObject obj;
        public bool activated;
    }

    private bool solved;

    public AudioSource click;
    public AudioSource ding;
    public AudioSource slide;

    // Start is called before the first frame update
    void Start()
    {
        vertices = new List<MDPElement>();
        horizEdges = new List<MDPElement>();
        vertEdges = new List<MDPElement>();

        // A set, so corners shared by neighbouring squares yield one vertex.
        HashSet<Vector2Int> all = new HashSet<Vector2Int>();

        foreach (Vector2Int s in squares)
        {
            all.Add(s);
            all.Add(s + new Vector2Int(1, 0));
            all.Add(s + new Vector2Int(0, 1));
            all.Add(s + new Vector2Int(1, 1));
        }

        int minX = 9999;
        int maxX = -9999;
        int minY = 9999;
        int maxY = -9999;
        foreach (Vector2Int v in all)
        {
            if (v.x < minX)
            {
                minX = v.x;
            }
            if (v.y < minY)
            {
                minY = v.y;
            }
            if (v.x > maxX)
            {
                maxX = v.x;
            }
            if (v.y > maxY)
            {
                maxY = v.y;
            }
        }

        // Centres the layout: squares (0,0) and (1,0) give corners x 0 to 2 and y 0 to 1, so mid
        // is (1, 0.5) and vertex (0,0) sits at local (1, -0.735, 5.5); grid X is mirrored.
        float midX = (minX + maxX) / 2.0f;
        float midY = (minY + maxY) / 2.0f;

        foreach (Vector2Int v in all)
        {
            Vector3 objPosition = new Vector3(-v.x + midX, -0.735f, v.y - midY + 6.0f);
            GameObject vertex = Instantiate(vertexPrefab, transform.TransformPoint(objPosition), transform.rotation * Quaternion.Euler(90, 0, 0), transform);
            vertices.Add(new MDPElement { position = v, obj = vertex, activated = false });
        }
        foreach (Vector2Int pos in all)
        {
            // A horizontal edge at pos joins vertices pos and pos+(1,0); it exists as the bottom
            // of square pos or the top of the square below.
            if (System.Array.Exists(squares, x => x == pos) || System.Array.Exists(squares, x => x == pos + new Vector2Int(0, -1)))
            {
                Vector3 objPosition = new Vector3(-pos.x + midX - 0.5f, -0.735f, pos.y - midY + 6.0f);
                GameObject edge = Instantiate(edgePrefab, transform.TransformPoint(objPosition), transform.rotation * Quaternion.Euler(90, 0, 0), transform);
                horizEdges.Add(new MDPElement { position = pos, obj = edge, activated = false });
            }
        }
        foreach (Vector2Int pos in all)
        {
            // A vertical edge at pos joins pos and pos+(0,1); it exists as the left side of square
            // pos or the right side of the square to its left.
            if (System.Array.Exists(squares, x => x == pos) || System.Array.Exists(squares, x => x == pos + new Vector2Int(-1, 0)))
            {
                Vector3 objPosition = new Vector3(-pos.x + midX, -0.735f, pos.y - midY + 6.0f + 0.5f);
                GameObject edge = Instantiate(edgePrefab, transform.TransformPoint(objPosition), transform.rotation * Quaternion.Euler(90, 90, 0), transform);
                vertEdges.Add(new MDPElement { position = pos, obj = edge, activated = false });
            }
        }
    }

    /// <summary>
    /// Unlights everything and stops any march but keeps currentPosition, so StartPuzzle is needed
    /// to relight the start and enable moves; ignored once solved.
    /// </summary>
    public void ResetPuzzle()
    {
        if (solved)
        {
            return;
        }
        canUL = false;
        canUR = false;
        canDL = false;
        canDR = false;
        for (int i = 0; i < vertices.Count; i++)
        {
            vertices[i].obj.GetComponent<Renderer>().material = unlitMaterial;
        }
        for (int i = 0; i < horizEdges.Count; i++)
        {
            horizEdges[i] = new MDPElement { position = horizEdges[i].position, obj = horizEdges[i].obj, activated = false };
            horizEdges[i].obj.GetComponent<Renderer>().material = unlitMaterial;
        }
        for (int i = 0; i < vertEdges.Count; i++)
        {
            vertEdges[i] = new MDPElement { position = vertEdges[i].position, obj = vertEdges[i].obj, activated = false };
            vertEdges[i].obj.GetComponent<Renderer>().material = unlitMaterial;
        }
        marchingTimer = -10.0f;
    }

    /// <summary>
    /// Linear search returning -1 when nothing matches, as GetHEI and GetVEI do for edges.
    /// </summary>
    private int GetVI(Vector2Int pos)
    {
        for (int i = 0; i < vertices.Count; i++)
        {
            if (vertices[i].position == pos)
            {
                return i;
            }
        }
        return -1;
    }

    private int GetHEI(Vector2Int pos)
    {
        for (int i = 0; i < horizEdges.Count; i++)
        {
            if (horizEdges[i].position == pos)
            {
                return i;
            }
        }
        return -1;
    }

    private int GetVEI(Vector2Int pos)
    {
        for (int i = 0; i < vertEdges.Count; i++)
        {
            if (vertEdges[i].position == pos)
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// A square may be chosen when it exists and at least one of its two edges meeting at the
    /// current vertex is unlit; indexes skip the -1 check because each square creates all four of
    /// its edges.
    /// </summary>
    private void UpdateCan()
    {
        NoCan();

        if (System.Array.Exists(squares, x => x == currentPosition + new Vector2Int(-1, 0)))
        {
            int i = GetHEI(currentPosition + new Vector2Int(-1, 0));
            int j = GetVEI(currentPosition);
            if (!horizEdges[i].activated || !vertEdges[j].activated)
            {
                canUL = true;
            }
        }
        if (System.Array.Exists(squares, x => x == currentPosition + new Vector2Int(0, 0)))
        {
            int i = GetHEI(currentPosition);
            int j = GetVEI(currentPosition);
            if (!horizEdges[i].activated || !vertEdges[j].activated)
            {
                canUR = true;
            }
        }
        if (System.Array.Exists(squares, x => x == currentPosition + new Vector2Int(-1, -1)))
        {
            int i = GetHEI(currentPosition + new Vector2Int(-1, 0));
            int j = GetVEI(currentPosition + new Vector2Int(0, -1));
            if (!horizEdges[i].activated || !vertEdges[j].activated)
            {
                canDL = true;
            }
        }
        if (System.Array.Exists(squares, x => x == currentPosition + new Vector2Int(0, -1)))
        {
            int i = GetHEI(currentPosition);
            int j = GetVEI(currentPosition + new Vector2Int(0, -1));
            if (!horizEdges[i].activated || !vertEdges[j].activated)
            {
                canDR = true;
            }
        }

        // Runs at StartPuzzle and after every finished march, so a win is seen as soon as the last
        // edge lights.
        CheckWin();
    }

    private void NoCan()
    {
        canUL = false;
        canUR = false;
        canDL = false;
        canDR = false;
    }

    public void StartPuzzle()
    {
        int s = GetVI(startPosition);
        vertices[s].obj.GetComponent<Renderer>().material = litMaterial;
        currentPosition = startPosition;
        marchingTimer = -10.0f;
        UpdateCan();
    }

    /// <summary>
    /// Each Do method picks the square at that offset from the current vertex and sets the timer
    /// just above 0, so the next Update starts marching; the flags stay false until the march ends.
    /// </summary>
    public void DoUL()
    {
        currentSquare = currentPosition + new Vector2Int(-1, 0);
        marchingTimer = 0.01f;
        NoCan();
    }
    public void DoUR()
    {
        currentSquare = currentPosition + new Vector2Int(0, 0);
        marchingTimer = 0.01f;
        NoCan();
    }
    public void DoDL()
    {
        currentSquare = currentPosition + new Vector2Int(-1, -1);
        marchingTimer = 0.01f;
        NoCan();
    }
    public void DoDR()
    {
        currentSquare = currentPosition + new Vector2Int(0, -1);
        marchingTimer = 0.01f;
        NoCan();
    }

    /// <summary>
    /// March clock: values between -5 and 0 trigger a step, each step sets it to 0.2 for the next,
    /// and -10 means idle since it only keeps falling from there.
    /// </summary>
    private float marchingTimer = -10.0f;

    private void Update()
    {
        if (solved)
        {
            // Lowers the solved puzzle at 3 units per second, clamping at local Y -11.9 and
            // setting X and Z to zero.
            if (transform.localPosition.y - 3.0f * Time.deltaTime > -11.9f)
            {
                transform.localPosition = new Vector3(0.0f, transform.localPosition.y - 3.0f * Time.deltaTime, 0.0f);
            }
            else
            {
                transform.localPosition = new Vector3(0.0f, -11.9f, 0.0f);
            }
        }

        marchingTimer -= Time.deltaTime;
        if (marchingTimer < 0.0f && marchingTimer > -5.0f)
        {
            int hei;
            int vei;
            int nvi;
            // Picks the horizontal and vertical edge at this corner that belong to currentSquare,
            // plus the vertex at each one's far end.
            if (currentSquare.x < currentPosition.x)
            {
                hei = GetHEI(currentPosition + new Vector2Int(-1, 0));
                nvi = GetVI(currentPosition + new Vector2Int(-1, 0));
            }
            else
            {
                hei = GetHEI(currentPosition);
                nvi = GetVI(currentPosition + new Vector2Int(1, 0));
            }
            int nvi2;
            if (currentSquare.y < currentPosition.y)
            {
                vei = GetVEI(currentPosition + new Vector2Int(0, -1));
                nvi2 = GetVI(currentPosition + new Vector2Int(0, -1));
            }
            else
            {
                vei = GetVEI(currentPosition);
                nvi2 = GetVI(currentPosition + new Vector2Int(0, 1));
            }


            // Prefers the horizontal edge: walking square (0,0) from (0,0) lights (0,0)-(1,0),
            // (1,0)-(1,1), (1,1)-(0,1), (0,1)-(0,0), then stops because both edges at (0,0) are
            // lit.
            if (hei != -1 && !horizEdges[hei].activated)
            {
                horizEdges[hei] = new MDPElement { position = horizEdges[hei].position, obj = horizEdges[hei].obj, activated = true };
                horizEdges[hei].obj.GetComponent<Renderer>().material = litMaterial;
                click.Play();
                vertices[nvi].obj.GetComponent<Renderer>().material = litMaterial;
                // The marker moves: the new vertex lights and the one left behind goes dark.
                vertices[GetVI(currentPosition)].obj.GetComponent<Renderer>().material = unlitMaterial;
                currentPosition = vertices[nvi].position;
                marchingTimer = 0.2f;
            }
            else if (vei != -1 && !vertEdges[vei].activated)
            {
                vertEdges[vei] = new MDPElement { position = vertEdges[vei].position, obj = vertEdges[vei].obj, activated = true };
                vertEdges[vei].obj.GetComponent<Renderer>().material = litMaterial;
                click.Play();
                vertices[nvi2].obj.GetComponent<Renderer>().material = litMaterial;
                vertices[GetVI(currentPosition)].obj.GetComponent<Renderer>().material = unlitMaterial;
                currentPosition = vertices[nvi2].position;
                marchingTimer = 0.2f;
            }
            else
            {
                // No unlit edge of this square remains at this corner, so the march ends and the
                // next moves are computed.
                marchingTimer = -10.0f;
                UpdateCan();
            }
        }
    }

    /// <summary>
    /// Solved only when every horizontal and vertical edge is lit; with no squares there are no
    /// edges, so the first check solves it.
    /// </summary>
    private void CheckWin()
    {
        foreach (MDPElement mdpe in horizEdges)
        {
            if (!mdpe.activated)
            {
                return;
            }
        }
        foreach (MDPElement mdpe in vertEdges)
        {
            if (!mdpe.activated)
            {
                return;
            }
        }
        for (int i = 0; i < vertices.Count; i++)
        {
            vertices[i].obj.GetComponent<Renderer>().material = litMaterial;
        }
        solved = true;
        ding.Play();
        slide.Play();
    }

    public override string Save()
    {
        return solved.ToString();
    }

    /// <summary>
    /// Only a true flag changes state, snapping the object to its lowered position.
    /// </summary>
    public override void Load(string saveData)
    {
        if (bool.Parse(saveData))
        {
            solved = true;
            transform.localPosition = new Vector3(0.0f, -11.9f, 0.0f);
        }
    }
}
