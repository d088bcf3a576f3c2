using UnityEngine;
using UnityEngine.Events;

// A wire puzzle: each piece is a child collider of this body, and a hit turns the piece it lands on a quarter
// about its up axis. Once every piece shows its solved turn the puzzle is won and the pieces stay put
public class WirePuzzlePieces : Saveable
{
    public Transform[] pieces;
    public int[] solvedTurns;
    public UnityEvent winCallback;

    private int[] turns;
    private bool won;

    void Awake()
    {
        turns = new int[pieces.Length];
    }

    void OnCollisionEnter(Collision collision)
    {
        if (won)
        {
            return;
        }

        int i = System.Array.IndexOf(pieces, collision.GetContact(0).thisCollider.transform);
        if (i < 0)
        {
            return;
        }

        Turn(i, 1);
        GetComponent<AudioSource>().Play();
        if (CheckWon())
        {
            winCallback.Invoke();
        }
    }

    private void Turn(int piece, int quarters)
    {
        turns[piece] = (turns[piece] + quarters) % 4;
        pieces[piece].Rotate(0, 90 * quarters, 0);
    }

    private bool CheckWon()
    {
        won = true;
        for (int i = 0; i < pieces.Length; i++)
        {
            if (turns[i] != solvedTurns[i] % 4)
            {
                won = false;
            }
        }
        return won;
    }

    public bool HasWon()
    {
        return won;
    }

    public override string Save()
    {
        return string.Join(" ", turns);
    }

    public override void Load(string saveData)
    {
        string[] saved = saveData.Split(' ');
        for (int i = 0; i < pieces.Length; i++)
        {
            Turn(i, int.Parse(saved[i]));
        }
        CheckWon();
    }
}
