/*
 * A three-slot code-guessing game with four symbols and four rows of guesses. GiveSymbol writes
 * each symbol into guessVal at cursor, and every third symbol triggers CheckGuess, which scores
 * that row against combo and colours its response pegs. A full match fires callback; once all
 * twelve slots are filled, the next valid symbol resets the board and draws a new combo. Start
 * must allocate the arrays before any GiveSymbol call. guess and response need twelve renderers,
 * and mat needs five materials: index 0 is blank and 1-4 are symbols, with 1 and 2 also used as
 * peg colours.
 */
using UnityEngine.Events;
using UnityEngine;

public class Mastermind : MonoBehaviour
{
    public UnityEvent callback;
    public Renderer[] guess;
    public Renderer[] response;
    public Material[] mat;
    private int[] guessVal;

    private int[] combo;

    private int cursor;

    private bool done;

    // Start is called before the first frame update
    void Start()
    {
        guessVal = new int[12];
        combo = new int[3];
        ResetGame();
    }

    void GenerateCombo()
    {
        // Random.Range with int bounds excludes the upper bound, so values are 1-4. The rerolls
        // below make all three symbols distinct, matching GiveSymbol's refusal of repeats within a
        // row.
        combo[0] = Random.Range(1, 5);
        combo[1] = combo[0];
        combo[2] = combo[0];

        while (combo[1] == combo[0]) combo[1] = Random.Range(1, 5);
        while (combo[2] == combo[0] || combo[2] == combo[1]) combo[2] = Random.Range(1, 5);
    }

    void CheckGuess()
    {
        // cursor has already moved past the row's third slot, so start is the row's first slot:
        // cursor 6 gives slots 3 to 5.
        int start = cursor - 3;

        int perfect = 0;
        int spare = 0;

        for (int i = 0; i < 3; i++)
        {
            // Because combo values are distinct, a slot counts as a perfect or a spare match,
            // never both.
            if (guessVal[start + i] == combo[i]) perfect += 1;
            else if (guessVal[start + i] == combo[0] || guessVal[start + i] == combo[1] || guessVal[start + i] == combo[2]) spare += 1;
        }

        // ResetGame never clears done, so callback fires at most once for this component.
        if (perfect == 3 && !done)
        {
            done = true;
            callback.Invoke();
        }

        int match = 0;

        // Pegs fill from the row's first response slot: perfect matches get mat[2], then spare
        // matches get mat[1], and the rest keep mat[0]. With one perfect and one spare match, slot
        // start gets mat[2] and start+1 gets mat[1].
        for (int i = 0; i < perfect; i++)
        {
            response[start + match].material = mat[2];
            match += 1;
        }

        for (int i = 0; i < spare; i++)
        {
            response[start + match].material = mat[1];
            match += 1;
        }
    }

    void ResetGame()
    {
        for (int i = 0; i < 12; i++) guessVal[i] = 0;
        for (int i = 0; i < 12; i++) response[i].material = mat[0];
        UpdateDisplay();
        cursor = 0;
        GenerateCombo();
    }

    void UpdateDisplay()
    {
        for (int i = 0; i < 12; i++) guess[i].material = mat[guessVal[i]];
    }

    public void GiveSymbol(int symbol)
    {
        // Only symbols 1-4 are accepted, since each one indexes mat.
        if (symbol < 1 || symbol > 4) return;
        // cursor % 3 != 0 means the previous slot is in the same row, so a symbol equal to it is
        // ignored.
        if (cursor % 3 != 0 && symbol == guessVal[cursor-1]) return;
        // On a row's third slot this also rejects a repeat of the first slot, so every row holds
        // three distinct symbols.
        if (cursor % 3 == 2 && symbol == guessVal[cursor - 2]) return;
        // At cursor 12 the repeat checks above are skipped because 12 % 3 is 0. The symbol is not
        // placed; it only restarts the game.
        if (cursor == 12)
        {
            ResetGame();
            return;
        }
        guessVal[cursor] = symbol;
        UpdateDisplay();
        cursor++;

        if (cursor % 3 == 0) CheckGuess();
    }
}
