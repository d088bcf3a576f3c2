/*
 * Runs grid pushing for a set of blocks on 2-unit tiles, with the walkable path given as
 * axis-aligned tile segments. A hit starts a chain: NotifyHit walks forward tile by tile,
 * collecting adjacent blocks until it reaches an empty valid tile, and only then moves the whole
 * chain one step. A paired system (nsSystem) placed exactly 40 units ahead or behind on z lets
 * chains cross at column 0. It recursively asks that system to push its own blocks and hands
 * crossing blocks over. realPushBlocks is the live membership list that both systems edit during
 * hand-overs.
 */
using UnityEngine;
using System.Collections.Generic;

public class PushBlockSystem : MonoBehaviour
{
    public PushBlockSystem nsSystem;

    public PushBlock[] pushBlocks;

    public Vector4[] tileLines;

    private List<PushBlock> realPushBlocks;

    private void Awake() 
    {
        // Copies the inspector array into a list so blocks can be added and removed as they change
        // systems; this must happen before any BlockAtTile or NotifyHit call.
        realPushBlocks = new List<PushBlock>(pushBlocks);
    }

    /// <summary>
    /// Returns 1 when nsSystem has the same x and sits 40 units further along z, -1 when it sits 40
    /// units behind, and 0 when there is no nsSystem or any other layout; 0.1 is the position
    /// tolerance.
    /// </summary>
    private int NSOffset()
    {
        if(nsSystem == null)
        {
            return 0;
        }
        if(Mathf.Abs(nsSystem.transform.position.x - this.transform.position.x) > 0.1f)
        {
            return 0;
        }
        if(Mathf.Abs(nsSystem.transform.position.z - this.transform.position.z - 40) < 0.1f)
        {
            return 1;
        }
        if(Mathf.Abs(this.transform.position.z - nsSystem.transform.position.z - 40) < 0.1f)
        {
            return -1;
        }
        return 0;
    }

    /// <summary>
    /// Tiles are 2 units wide, so x and z are halved and rounded; for example (4.2, y, -6) maps to
    /// tile (2, -3).
    /// </summary>
    private Vector2 PosToTile(Vector3 pos)
    {
        return new Vector2(Mathf.Round(pos.x / 2), Mathf.Round(pos.z / 2));
    }

    /// <summary>
    /// Inverse of PosToTile, with y fixed at 0.
    /// </summary>
    private Vector3 TileToPos(Vector2 tile)
    {
        return new Vector3(tile.x * 2, 0, tile.y * 2);
    }

    /// <summary>
    /// Each Vector4 is a segment from tile (x, y) to tile (z, w) and must be vertical or
    /// horizontal. A tile is valid if it lies on any segment, ends included; for example (3, 0, 3,
    /// 5) accepts tiles (3,0) through (3,5). A segment whose two ends are equal, or a diagonal one,
    /// matches no branch and accepts no tile.
    /// </summary>
    private bool IsValidTile(Vector2 tile)
    {
        foreach(Vector4 v in tileLines)
        {
            if(v.x == v.z && v.y < v.w)
            {
                if(tile.x == v.x && tile.y >= v.y && tile.y <= v.w)
                return true;
            }
            else if(v.x == v.z && v.y > v.w)
            {
                if(tile.x == v.x && tile.y >= v.w && tile.y <= v.y)
                return true;
            }
            else if(v.y == v.w && v.x < v.z)
            {
                if(tile.y == v.y && tile.x >= v.x && tile.x <= v.z)
                return true;
            }
            else if(v.y == v.w && v.x > v.z)
            {
                if(tile.y == v.y && tile.x >= v.z && tile.x <= v.x)
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Adds the direction's x and z directly, so a unit axis direction moves exactly one tile.
    /// </summary>
    private Vector2 GetNewTile(Vector2 oldTile, Vector3 hitDir)
    {
        return new Vector2(oldTile.x + hitDir.x, oldTile.y + hitDir.z);
    }

    /// <summary>
    /// A block matches on either its start or its end tile, so a block in motion occupies both;
    /// returns the first match, or null.
    /// </summary>
    public PushBlock BlockAtTile(Vector2 tile)
    {
        PushBlock ret = null;
        foreach(PushBlock block in realPushBlocks)
        {
            if(PosToTile(block.GetStartPos()) == tile || PosToTile(block.GetEndPos()) == tile)
            {
                ret = block;
                break;
            }
        }
        return ret;
    }

    public bool NotifyHit(PushBlock hitBlock, Vector3 hitDir)
    {
        //make sure is not moving. if so no 
        if(hitBlock.IsMoving())
        {
            return false;
        }

        // The chain starts from the hit block's end tile; the returned bool tells the caller
        // whether the push happened.
        Vector2 tile = PosToTile(hitBlock.GetEndPos());

        Vector2 newTile = GetNewTile(tile, hitDir);

        List<PushBlock> toMoveList = new List<PushBlock>();

        toMoveList.Add(hitBlock);

        bool canMove;

        bool checking = true;
        // Each pass checks newTile. An off-path tile fails the push unless it is the crossing into
        // the paired system. An empty tile succeeds. A moving block fails. Any other block joins
        // the chain, and the next tile along is checked.
        while(checking)
        {
            if(!IsValidTile(newTile))
            {
                //other system
                if(newTile == new Vector2(0,10) && NSOffset() == 1)
                {
                    PushBlock attemptBlock = nsSystem.BlockAtTile(new Vector2(0,-9));
                    if(attemptBlock == null)
                    {
                        canMove = true;
                    }
                    else
                    {
                        canMove = nsSystem.NotifyHit(attemptBlock, hitDir);
                    }

                    if(!canMove)
                    {
                        checking = false;
                        break;
                    }

                }
                else if(newTile == new Vector2(0,-10) && NSOffset() == -1)
                {
                    PushBlock attemptBlock = nsSystem.BlockAtTile(new Vector2(0,9));
                    if(attemptBlock == null)
                    {
                        canMove = true;
                    }
                    else
                    {
                        canMove = nsSystem.NotifyHit(attemptBlock, hitDir);
                    }

                    if(!canMove)
                    {
                        checking = false;
                        break;
                    }
                }
                else
                {
                    checking = false;
                    break;
                }
            }

            PushBlock block = null;
            foreach(PushBlock b in realPushBlocks)
            {
                if(PosToTile(b.GetStartPos()) == newTile || PosToTile(b.GetEndPos()) == newTile)
                {
                    block = b;
                    break;
                }
            }

            //air
            if(block == null)
            {
                checking = true;
                break;
            }

            //transitioning
            if(block.IsMoving())
            {
                checking = false;
                break;
            }

            //more blocks
            toMoveList.Add(block);

            // get new pos & check

            newTile = GetNewTile(newTile, hitDir);
        }

        //couldn't move
        if(!checking)
        {
            return false;
        }

        // Each chain block moves one step. A block on edge tile (0,9) pushed along +z, or on
        // (0,-9) pushed along -z toward a paired system, is handed to that system and moved by
        // twice hitDir, across the gap. Transition is called before the ownership and parent
        // change.
        foreach(PushBlock block in toMoveList)
        {
            if(PosToTile(block.GetStartPos()) == new Vector2(0,9) && 
            Vector3.Dot(hitDir, Vector3.forward) > 0.9f &&
            NSOffset() == 1)
            {
                block.Transition();
                block.system = nsSystem;
                block.transform.parent = nsSystem.transform;
                realPushBlocks.Remove(block);
                nsSystem.realPushBlocks.Add(block);
                block.MoveInDirection(2  * hitDir);
            }
            else if(PosToTile(block.GetStartPos()) == new Vector2(0,-9) && 
            Vector3.Dot(hitDir, Vector3.forward) < -0.9f &&
            NSOffset() == -1)
            {
                block.Transition();
                block.system = nsSystem;
                block.transform.parent = nsSystem.transform;
                realPushBlocks.Remove(block);
                nsSystem.realPushBlocks.Add(block);
                block.MoveInDirection(2 * hitDir);
            }
            else
            {
                block.MoveInDirection(hitDir);
            }
        }


        return true;
    }

    /// <summary>
    /// Same hand-over as in NotifyHit, but without moving the block: it marks the block as
    /// transitioning, points it at nsSystem, reparents it and moves it between the two membership
    /// lists; nsSystem must be set.
    /// </summary>
    public void TransitionBlock(PushBlock block)
    {
        block.Transition();
        block.system = nsSystem;
        block.transform.parent = nsSystem.transform;
        realPushBlocks.Remove(block);
        nsSystem.realPushBlocks.Add(block);
    }
}
