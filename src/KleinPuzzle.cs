/*
 * Runs a two-wheel rotation puzzle in which each tile sits on wheel 0 or 1 at a slot position that
 * wraps at 20. Update reads one stick per wheel as an angle in slot units, five per full turn. It
 * turns the tiles of whichever wheel is being driven and snaps that wheel to a whole slot when the
 * stick is released. Before a wheel starts turning, ConvertSlot moves tiles on shared slots onto
 * that wheel. IsSolved compares tiles against frames; the first solved frame plays a sound and
 * fires callback, and Save/Load persist that activated flag.
 */
using UnityEngine;

public class KleinPuzzle : Saveable
{
    public UnityEngine.Events.UnityEvent callback;
    public UnityEngine.Events.UnityEvent enterCallback;
    public bool callCallbackWhenLoading;

    [System.Serializable]
    public struct WheelSlot {
        public int wheel;
        public float slot;

        public WheelSlot(int wheel, float slot) {
            this.wheel = wheel;
            this.slot = slot;
        }

    }

    [System.Serializable]
    public struct TileData {
        public WheelSlot ws;
        public int color;
        public bool oriented;
    }

    public AudioClip move, solve;

    private bool controllable = false;
    private bool activated = false;

    public TileData[] initialTiles, frames;
    private TileData[] tiles;

    /// <summary>
    /// Wraps a value in slot units into [-2.5, 2.5] by one turn of 5, e.g. 4 becomes -1 and -3
    /// becomes 2; only one wrap is applied, so inputs must lie within ±7.5.
    /// </summary>
    float RangeNormalize(float t) {
        if(t > 5.0f / 2) return t - 5;
        if(t < -5.0f / 2) return t + 5;
        return t;
    }

    void Start()
    {
        // Works on a copy so rotations never alter initialTiles; Load writes initialTiles, which
        // reaches tiles only if it runs before this clone.
        tiles = (TileData[]) initialTiles.Clone();
        controllable = false;

    }

    /// <summary>
    /// Rounds and wraps the slot into 0..19, then moves a tile on a shared slot to the other wheel
    /// using a fixed pairing (0↔9, 4↔15, 5↔14, 10↔19); e.g. wheel 0 slot -1.2 rounds to -1, wraps
    /// to 19, and becomes wheel 1 slot 10. A tile already on the target wheel, or on a slot with no
    /// pair, keeps its wheel.
    /// </summary>
    WheelSlot ConvertSlot(WheelSlot ws, int wheel) {
        ws.slot = Mathf.Round(ws.slot);
        while(ws.slot < 0) ws.slot += 20;
        while(ws.slot >= 20) ws.slot -= 20;
        if(ws.wheel == wheel) return ws;

        if(ws.slot == 0) {
            return new WheelSlot(1 - ws.wheel, 9);
        } else if(ws.slot == 4) {
            return new WheelSlot(1 - ws.wheel, 15);
        } else if(ws.slot == 5) {
            return new WheelSlot(1 - ws.wheel, 14);
        } else if(ws.slot == 9) {
            return new WheelSlot(1 - ws.wheel, 0);
        } else if(ws.slot == 10) {
            return new WheelSlot(1 - ws.wheel, 19);
        } else if(ws.slot == 14) {
            return new WheelSlot(1 - ws.wheel, 5);
        } else if(ws.slot == 15) {
            return new WheelSlot(1 - ws.wheel, 4);
        } else if(ws.slot == 19) {
            return new WheelSlot(1 - ws.wheel, 10);
        } else {
            return ws;
        }

    }

    /// <summary>
    /// Accumulated rotation of each wheel in slot units, where 5 is one full turn as
    /// GetAngleRotated shows; fractional while turning or snapping.
    /// </summary>
    float[] numSlotsRotated = new float[2];

    float[] radius = new float[2];
    /// <summary>
    /// Stick angle per wheel in slot units, kept between frames so Update can measure how far the
    /// stick moved.
    /// </summary>
    float[] slot = new float[2];

    /// <summary>
    /// -1 when both wheels rest on whole slots, otherwise the wheel being turned or snapped; it
    /// locks out the other wheel and makes IsSolved return false.
    /// </summary>
    int currentWheel = -1;

    // Update is called once per frame
    void Update()
    {
        // While the renderer is disabled nothing runs, so a wheel mid-snap stays where it is until
        // it is shown again.
        if(!GetComponent<Renderer>().enabled) return;
        // activated makes the solve sound and callback fire only once, also after Load has set it.
        if(IsSolved() && !activated) {
            GetComponent<AudioSource>().PlayOneShot(solve, 0.3f);
            activated = true;
            callback.Invoke();
        }

        float[] oldSlot = (float[]) slot.Clone();

        Vector2 stick = new Vector2(InputSystem.GetControl("Horizontal"), InputSystem.GetControl("Vertical"));
        radius[0] = Mathf.Min(1.0f, stick.magnitude);
        // Wheel 0 measures its angle from the negated stick, e.g. a stick pushed fully left gives
        // atan2(0, 1) = 0, which is slot 0.
        slot[0] = RangeNormalize(Mathf.Atan2(-stick.y, -stick.x) / Mathf.PI / 2 * 5);


        stick = new Vector2(InputSystem.GetControl("Yaw"), InputSystem.GetControl("Pitch"));
        radius[1] = Mathf.Min(1.0f, stick.magnitude);
        slot[1] = RangeNormalize(Mathf.Atan2(stick.y, stick.x) / Mathf.PI / 2 * 5);

        // Zeroing the radius below 0.6 sends both wheels down the snap branch, so input is ignored
        // and any partial turn settles.
        if(!controllable || IsSolved()) {
            radius[0] = 0;
            slot[0] = 0;
            radius[1] = 0;
            slot[1] = 0;
        }

        for(int i = 0; i < 2; i++) {
            if(currentWheel == 1 - i) continue;
            // Stick released: move toward the nearest whole slot at 3 slots per second and shift
            // this wheel's tiles by the same step, e.g. 2.4 with dt 0.1 goes to 2.1 and tiles move
            // by -0.3.
            if(radius[i] < 0.6f) {

                float t1 = Mathf.Round(numSlotsRotated[i]);
                float t2 = numSlotsRotated[i];
                numSlotsRotated[i] = Mathf.MoveTowards(numSlotsRotated[i], t1, Time.deltaTime * 3);

                for(int j = 0; j < tiles.Length; j++) {
                    if(tiles[j].ws.wheel == i) {
                        tiles[j].ws.slot += numSlotsRotated[i] - t2;
                    }
                }

                // The wheel stays claimed until the snap lands exactly on the rounded value, which
                // blocks the other wheel meanwhile.
                if(numSlotsRotated[i] == t1) {
                    currentWheel = -1;
                } else {
                    currentWheel = i;
                }


                continue;
            }

            // Only at the start of a turn, when all slots are whole, are shared-slot tiles
            // transferred onto wheel i so they turn with it.
            if(currentWheel == -1) {
                for(int j = 0; j < tiles.Length; j++) {
                    tiles[j].ws = ConvertSlot(tiles[j].ws, i);
                }
            }

            currentWheel = i;

            float tau = RangeNormalize(slot[i] - oldSlot[i]);

            // Offset of the stick from the wheel, reduced to its fractional part in [-0.5, 0.5],
            // plus this frame's stick movement tau.
            float effectiveA = (oldSlot[i] - numSlotsRotated[i]);
            effectiveA -= Mathf.Round(oldSlot[i] - numSlotsRotated[i]);
            effectiveA += tau;

            float diff = 0;
            // A dead zone of a quarter slot: the wheel only follows the part of the lead beyond
            // ±0.25, e.g. effectiveA 0.4 moves it by 0.15.
            if(effectiveA > 0.25f) {
                diff = effectiveA - 0.25f;
            } else if(effectiveA < -0.25f) {
                diff = effectiveA - -0.25f;
            }

            float oldNumSlots = numSlotsRotated[i];

            numSlotsRotated[i] += diff;

            // Clicks each time the wheel crosses into a new nearest whole slot.
            if(Mathf.Round(numSlotsRotated[i]) != Mathf.Round(oldNumSlots)) {
                GetComponent<AudioSource>().PlayOneShot(move, 0.3f);
            }

            for(int j = 0; j < tiles.Length; j++) {
                if(tiles[j].ws.wheel == i) {
                    tiles[j].ws.slot += diff;
                }
            }

        }
    }

    public float GetAngleRotated(int i) {
        // Converts slot units to radians at 5 slots per turn, e.g. 2.5 slots gives π.
        return numSlotsRotated[i] * 2 * Mathf.PI / 5;
    }
    public float GetSlotsRotated(int i) {
        return numSlotsRotated[i];
    }

    public TileData[] GetTiles() {
        // Returns the live array, so changes made by callers alter the puzzle state.
        return tiles;
    }

    public TileData[] GetFrames() {
        return frames;
    }

    /// <summary>
    /// Each frame needs a tile of the same color that, after ConvertSlot onto the frame's wheel,
    /// sits a multiple of 5 slots away; an oriented tile must match modulo 20. For example, frame
    /// slot 3 and tile slot 8 match, but an oriented tile there fails because 25 % 20 is 5. One
    /// tile may satisfy several frames, and an empty frames array counts as solved.
    /// </summary>
    public bool IsSolved() {
        if(currentWheel != -1) return false;
        foreach(TileData frame in frames) {
            TileData f = frame;

            bool solved = false;

            foreach(TileData t in tiles) {

                if(t.color != frame.color) continue;

                WheelSlot ws = ConvertSlot(t.ws, frame.ws.wheel);

                // A tile that is not on a shared slot keeps its own wheel and cannot fill a frame
                // on the other wheel.
                if(ws.wheel != frame.ws.wheel) continue;

                if((ws.slot - f.ws.slot + 20.0f) % 5 != 0) continue;

                if(t.oriented && ((ws.slot - f.ws.slot + 20.0f) % 20 != 0)) {
                    // Orientation is flipped, not solved here
                    continue;
                }
                solved = true;
                break;
            }

            if(!solved) return false;
        }
        return true;
    }
    
    public void SetControllable(bool controllable) {
        this.controllable = controllable;
        // enterCallback fires only when control is given to an unsolved puzzle.
        if(this.controllable && !IsSolved()) enterCallback.Invoke();
    }
    public bool GetControllable() {
        return controllable;
    }

    public override string Save()
    {
        // Stores only the activated flag as "True" or "False".
        return activated.ToString();
    }
    public override void Load(string saveData)
    {
        // bool.Parse throws on any other string.
        bool isActivated = bool.Parse(saveData);
        if(isActivated) {
            activated = true;
            // Needs initialTiles to hold at least frames.Length entries, or the index throws;
            // entries beyond that are left unchanged.
            for(int i = 0; i < frames.Length; i++) {
                initialTiles[i] = frames[i];
            }
            if(callCallbackWhenLoading) callback.Invoke();
        }                                                                    
    }
}
