using System.Collections.Generic;
using UnityEngine;

//Sits on Cybur and keeps the tiles of its lights-out puzzle: when every tile is off the puzzle is solved
public class FPTManager : MonoBehaviour
{
    private List<ForestPuzzleTile> tiles = new List<ForestPuzzleTile>();

    public void AddFPT(ForestPuzzleTile tile)
    {
        tiles.Add(tile);
    }

    public void CheckFPTs()
    {
        foreach (ForestPuzzleTile tile in tiles)
        {
            if (tile.switched)
            {
                return;
            }
        }
        GetComponent<Cybur>().SolvedTurnPuzzle();
    }

    public void ClearFPTs()
    {
        tiles.Clear();
    }
}
