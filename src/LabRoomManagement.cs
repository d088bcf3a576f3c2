/*
 * Keeps nine numbered rooms on a 3 × 3 grid whose edges wrap, and shows only the player's room and
 * the neighbours reached through its exits. Update switches the current room in two cases: the
 * marble passes 20 units from the room's origin through an exit, or the portal network carries it
 * through a portal parented to another room. Each switch calls UpdateRoomPresence, which places
 * the neighbours beside the new room. The layout and the per-room solved flags are saved, but the
 * current room is not.
 */
using UnityEngine;

public class LabRoomManagement : Saveable
{
    /// <summary>
    /// Room n is labRooms[n - 1]; the code reads the first nine entries as rooms 1–9.
    /// </summary>
    public LabRoom[] labRooms;
    /// <summary>
    /// Nine slots in reading order (index = row × 3 + column, row 0 to the north along +z, column 0
    /// to the west); each entry is a 1-based room number.
    /// </summary>
    public int[] roomsByPosition;
    /// <summary>
    /// Placeholders shown where an exit faces a room with no matching exit: index 0 north, 1 east,
    /// 2 south, 3 west.
    /// </summary>
    public GameObject[] emptyRooms;
    public PortalNetwork portalNetwork;

    private int playerRoom;

    private float ambientT;
    public AudioSource ambientSource;

    /// <summary>
    /// Per-room data: its scene object, which sides have exits, and whether its puzzle is solved.
    /// </summary>
    [System.Serializable]
    public class LabRoom
    {
        public GameObject room;
        public bool hasNorthExit;
        public bool hasEastExit;
        public bool hasSouthExit;
        public bool hasWestExit;
        public bool puzzleSolved;
    }

    /// <summary>
    /// Returns the slot holding playerRoom, or slot 0 if no slot holds it.
    /// </summary>
    private int GetCurrentRoomPos()
    {
        int result = 0;
        for (int i = 0; i < 9; i++)
        {
            if (roomsByPosition[i] == playerRoom)
            {
                result = i;
                break;
            }
        }

        return result;
    }

    /// <summary>
    /// Deactivates every room but the player's. Then, for each exit, it finds the neighbouring slot
    /// with wrap-around and moves that room 40 units away on that side if it has the facing exit;
    /// otherwise it moves that side's placeholder there instead. The player's room itself is never
    /// moved here, and a side with no exit hides its placeholder.
    /// </summary>
    private void UpdateRoomPresence()
    {
        foreach (LabRoom labRoom in labRooms)
        {
            if (labRoom != labRooms[playerRoom - 1])
            {
                labRoom.room.SetActive(false);
            }
        }
        labRooms[playerRoom - 1].room.SetActive(true);

        int currentRoomIndex = GetCurrentRoomPos();

        if (labRooms[playerRoom - 1].hasNorthExit)
        {
            // North is one row up; adding 9 wraps the top row to the bottom, e.g. slot 1 → -2 → 7.
            int possibleNeighbor = currentRoomIndex - 3;
            while (possibleNeighbor < 0)
            {
                possibleNeighbor += 9;
            }

            if (labRooms[roomsByPosition[possibleNeighbor] - 1].hasSouthExit)
            {
                emptyRooms[0].SetActive(false);

                labRooms[roomsByPosition[possibleNeighbor] - 1].room.transform.position = labRooms[playerRoom - 1].room.transform.position + new Vector3(0, 0, 40);
                labRooms[roomsByPosition[possibleNeighbor] - 1].room.SetActive(true);
            }
            else
            {
                emptyRooms[0].transform.position = labRooms[playerRoom - 1].room.transform.position + new Vector3(0, 0, 40);
                emptyRooms[0].SetActive(true);
            }
        }
        else
        {
            emptyRooms[0].SetActive(false);
        }

        if (labRooms[playerRoom - 1].hasEastExit)
        {
            int possibleNeighbor = currentRoomIndex + 1;
            // East is one column right; if that leaves the row, it steps back 3 to the row's first
            // column, e.g. slot 5 → 6 → 3.
            if (possibleNeighbor / 3 > currentRoomIndex / 3)
            {
                possibleNeighbor -= 3;
            }

            if (labRooms[roomsByPosition[possibleNeighbor] - 1].hasWestExit)
            {
                emptyRooms[1].SetActive(false);

                labRooms[roomsByPosition[possibleNeighbor] - 1].room.transform.position = labRooms[playerRoom - 1].room.transform.position + new Vector3(40, 0, 0);
                labRooms[roomsByPosition[possibleNeighbor] - 1].room.SetActive(true);
            }
            else
            {
                emptyRooms[1].transform.position = labRooms[playerRoom - 1].room.transform.position + new Vector3(40, 0, 0);
                emptyRooms[1].SetActive(true);
            }
        }
        else
        {
            emptyRooms[1].SetActive(false);
        }

        if (labRooms[playerRoom - 1].hasSouthExit)
        {
            int possibleNeighbor = currentRoomIndex + 3;
            // South is one row down, wrapping past the bottom, e.g. slot 7 → 10 → 1.
            if (possibleNeighbor >= 9)
            {
                possibleNeighbor -= 9;
            }

            int otherRoom = roomsByPosition[possibleNeighbor];
            if (labRooms[otherRoom - 1].hasNorthExit)
            {
                emptyRooms[2].SetActive(false);

                labRooms[otherRoom - 1].room.transform.position = labRooms[playerRoom - 1].room.transform.position + new Vector3(0, 0, -40);
                labRooms[otherRoom - 1].room.SetActive(true);
            }
            else
            {
                emptyRooms[2].transform.position = labRooms[playerRoom - 1].room.transform.position + new Vector3(0, 0, -40);
                emptyRooms[2].SetActive(true);
            }

            // When room 9's south neighbour is room 3, the slot one row further south is also
            // checked. If that slot holds room 7, the room is placed 80 units south and activated
            // as well.
            if (playerRoom == 9 && otherRoom == 3)
            {
                int extraRoom = possibleNeighbor + 3;
                if (extraRoom >= 9)
                {
                    extraRoom -= 9;
                }

                int theExtraRoom = roomsByPosition[extraRoom];

                if (theExtraRoom == 7)
                {
                    labRooms[theExtraRoom - 1].room.transform.position = labRooms[playerRoom - 1].room.transform.position + new Vector3(0, 0, -80);
                    labRooms[theExtraRoom - 1].room.SetActive(true);
                }
            }
        }
        else
        {
            emptyRooms[2].SetActive(false);
        }

        if (labRooms[playerRoom - 1].hasWestExit)
        {
            int possibleNeighbor = currentRoomIndex - 1;
            // The < 0 test is needed because C# integer division truncates toward zero, so -1 / 3
            // is 0 and the row test alone would miss slot 0; slot 0 → -1 → 2, and slot 3 → 2 → 5.
            if (possibleNeighbor < 0 || possibleNeighbor / 3 < currentRoomIndex / 3)
            {
                possibleNeighbor += 3;
            }

            if (labRooms[roomsByPosition[possibleNeighbor] - 1].hasEastExit)
            {
                emptyRooms[3].SetActive(false);

                labRooms[roomsByPosition[possibleNeighbor] - 1].room.transform.position = labRooms[playerRoom - 1].room.transform.position + new Vector3(-40, 0, 0);
                labRooms[roomsByPosition[possibleNeighbor] - 1].room.SetActive(true);
            }
            else
            {
                emptyRooms[3].transform.position = labRooms[playerRoom - 1].room.transform.position + new Vector3(-40, 0, 0);
                emptyRooms[3].SetActive(true);
            }
        }
        else
        {
            emptyRooms[3].SetActive(false);
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        ambientT = 0;
        // The current room is not saved, so Start always begins in room 1 and lays out its
        // neighbours.
        playerRoom = 1;
        UpdateRoomPresence();
    }

    // Update is called once per frame
    void Update()
    {
        float ambientTarget = 0;
        if (playerRoom == 2 || playerRoom == 6 || playerRoom == 8)
        {
            ambientTarget = 1;
        }
        // At a rate of 1 per second, a full fade in or out takes one second.
        ambientT = Mathf.MoveTowards(ambientT, ambientTarget, Time.deltaTime);
        ambientSource.volume = ambientT;

        // Check if we are currently portaling
        if (portalNetwork.IsPortaling())
        {
            // During a portal transit, the portal's LabPortalParenting names the room it belongs
            // to. If that room differs from the current one, labRooms is searched for the matching
            // transform and the player is moved to it.
            PortalTrigger currentPortal = portalNetwork.GetCurrentPortal();

            if (currentPortal != null)
            {
                LabPortalParenting portalParenting = currentPortal.GetComponentInParent<LabPortalParenting>();

                if (portalParenting != null)
                {
                    Transform parentRoom = portalParenting.parentRoom;

                    if (parentRoom != labRooms[playerRoom - 1].room.transform)
                    {
                        for (int i = 0; i < labRooms.Length; i++)
                        {
                            if (labRooms[i].room.transform == parentRoom)
                            {
                                playerRoom = i + 1;
                                UpdateRoomPresence();
                            }
                        }
                    }
                }
            }
        }

        // Check to see if we have walked too far from our origin (portaling edition!)
        Vector3 marblePos = Vector3.zero;
        MarbleCamera mc = Camera.main.GetComponent<MarbleCamera>();
        if (mc != null && mc.marble != null)
        {
            marblePos = mc.marble.transform.position;
        }

        // Crossing ±20 on x or z through an exit moves the player to the neighbouring slot by the
        // same wrap rules as UpdateRoomPresence. Only one direction is acted on per frame, tested
        // east, west, north, then south.
        Vector3 playerPosition = marblePos - labRooms[playerRoom - 1].room.transform.position;

        if (playerPosition.x > 20 && labRooms[playerRoom - 1].hasEastExit)
        {
            int currentRoomIndex = GetCurrentRoomPos();

            int possibleNeighbor = currentRoomIndex + 1;
            if (possibleNeighbor / 3 > currentRoomIndex / 3)
            {
                possibleNeighbor -= 3;
            }

            playerRoom = roomsByPosition[possibleNeighbor];
            UpdateRoomPresence();
        }
        else if (playerPosition.x < -20 && labRooms[playerRoom - 1].hasWestExit)
        {
            int currentRoomIndex = GetCurrentRoomPos();

            int possibleNeighbor = currentRoomIndex - 1;
            if (possibleNeighbor < 0 || possibleNeighbor / 3 < currentRoomIndex / 3)
            {
                possibleNeighbor += 3;
            }

            playerRoom = roomsByPosition[possibleNeighbor];
            UpdateRoomPresence();
        }
        else if (playerPosition.z > 20 && labRooms[playerRoom - 1].hasNorthExit)
        {
            int currentRoomIndex = GetCurrentRoomPos();

            int possibleNeighbor = currentRoomIndex - 3;
            while (possibleNeighbor < 0)
            {
                possibleNeighbor += 9;
            }

            playerRoom = roomsByPosition[possibleNeighbor];
            UpdateRoomPresence();
        }
        else if (playerPosition.z < -20 && labRooms[playerRoom - 1].hasSouthExit)
        {
            int currentRoomIndex = GetCurrentRoomPos();

            int possibleNeighbor = currentRoomIndex + 3;
            if (possibleNeighbor >= 9)
            {
                possibleNeighbor -= 9;
            }

            playerRoom = roomsByPosition[possibleNeighbor];
            UpdateRoomPresence();
        }
    }

    public void SetSolved(int roomNumber)
    {
        labRooms[roomNumber - 1].puzzleSolved = true;
    }

    public void ClearSolved(int roomNumber)
    {
        labRooms[roomNumber - 1].puzzleSolved = false;
    }
    
    public bool GetSolved(int roomNumber)
    {
        return labRooms[roomNumber - 1].puzzleSolved;
    }

    /// <summary>
    /// Arrays are reference types, so roomsByPosition becomes the caller's own array, and later
    /// changes the caller makes to it show up here.
    /// </summary>
    public void ChangeLayout(int[] newLayout)
    {
        roomsByPosition = newLayout;        

        UpdateRoomPresence();
    }

    public int GetRoomNumber()
    {
        return playerRoom;
    }

    /// <summary>
    /// Writes 18 space-terminated tokens: the nine slot room numbers, then the solved flags of
    /// rooms 1–9 as True or False.
    /// </summary>
    public override string Save()
    {
        string result = "";

        for (int i = 0; i < 9; i++)
        {
            result += roomsByPosition[i].ToString();
            result += " ";
        }

        for (int i = 0; i < 9; i++)
        {
            result += labRooms[i].puzzleSolved.ToString();
            result += " ";
        }

        return result;
    }

    /// <summary>
    /// Reads the first 18 tokens; the trailing space adds an empty 19th token that is never read.
    /// UpdateRoomPresence is not called here, so the visible rooms are not rearranged.
    /// </summary>
    public override void Load(string saveData)
    {
        string[] positionsAndSolves = saveData.Split(' ');

        for (int i = 0; i < 9; i++)
        {
            roomsByPosition[i] = int.Parse(positionsAndSolves[i]);
        }

        for (int i = 0; i < 9; i++)
        {
            labRooms[i].puzzleSolved = bool.Parse(positionsAndSolves[9 + i]);
        }
    }
}
