/*
 * A nine-by-nine minesweeper board that is built on the first tile hit. Values 0-8 count
 * neighbouring mines and 9 marks a mine. Each value indexes textures, so textures needs ten
 * entries. The hit tile and its neighbours are cleared before counting, so the first reveal is
 * never a mine. Revealing a mine alerts ScoutNetwork at the hitting object's position.
 */
using UnityEngine;

public class Minesweeper : MonoBehaviour
{
    public Texture[] textures;

    int[,] tiles = new int[9, 9];

    bool puzzleMade;


    void MakePuzzle(int iEmpty, int jEmpty)
    {
        for (int i = 0; i < 9; i++)
            for (int j = 0; j < 9; j++)
                tiles[i, j] = 0;

        // Draws can land on the same tile, and the first hit's neighbourhood is cleared
        // afterwards, so the board holds at most fifteen mines.
        for (int i = 0; i < 15; i++)
        {
            int k = Random.Range(0, 9);
            int l = Random.Range(0, 9);
            tiles[k, l] = 9;
        }

        tiles[iEmpty, jEmpty] = 0;

        for (int o = -1; o <= 1; o++)
            if (iEmpty + o >= 0 && iEmpty + o < 9)
                for (int p = -1; p <= 1; p++)
                    if (jEmpty + p >= 0 && jEmpty + p < 9)
                        tiles[iEmpty + o, jEmpty + p] = 0;

        // The neighbour scan also covers the tile itself, which adds nothing because non-mine
        // tiles are the only ones counted.
        for (int i = 0; i < 9; i++)
            for (int j = 0; j < 9; j++)
                if (tiles[i, j] != 9)
                {
                    int count = 0;

                    for (int o = -1; o <= 1; o++)
                        if (i + o >= 0 && i + o < 9)
                            for (int p = -1; p <= 1; p++)
                                if (j + p >= 0 && j + p < 9 && tiles[i + o, j + p] == 9)
                                    count++;
                    tiles[i, j] = count;
                }

        puzzleMade = true;
    }

    public void HitTile(MinesweeperTile tile, Vector3 position)
    {
        // Tiles are two units apart and centred on the controller: an x offset of -8 gives 0 and
        // +8 gives 8.
        int i = Mathf.RoundToInt((tile.transform.position.x - transform.position.x + 8) / 2);
        int j = Mathf.RoundToInt((tile.transform.position.z - transform.position.z + 8) / 2);

        if (!puzzleMade) MakePuzzle(i, j);

        tile.GetComponent<Renderer>().material.mainTexture = textures[tiles[i, j]];

        if (tiles[i, j] == 9)
        {
            ScoutNetwork.NotifyAllScouts(position);
        }
    }
}
