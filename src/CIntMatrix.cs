/*
 * Column vectors of amplitudes come in through the public constructor, while products, the
 * conjugate transpose and the one-qubit partial trace each build a new matrix and leave their
 * operands unchanged. New entries start as default CInt, which is zero, so the += accumulation in
 * the product and the trace needs no setup. The product expects x.columns to equal y.rows.
 */
using System.Text;

// A matrix of exact complex numbers; a state of n qubits is a column of 2^n amplitudes, wire w being bit w of the row
public class CIntMatrix
{
    readonly CInt[,] values;

    public CIntMatrix(CInt[] column)
    {
        values = new CInt[column.Length, 1];
        for (int r = 0; r < column.Length; r++)
        {
            values[r, 0] = column[r];
        }
    }

    internal CIntMatrix(int rows, int columns)
    {
        values = new CInt[rows, columns];
    }

    internal int rows
    {
        get { return values.GetLength(0); }
    }

    internal int columns
    {
        get { return values.GetLength(1); }
    }

    internal CInt this[int row, int column]
    {
        get { return values[row, column]; }
        set { values[row, column] = value; }
    }

    public static CIntMatrix operator *(CIntMatrix x, CIntMatrix y)
    {
        CIntMatrix result = new CIntMatrix(x.rows, y.columns);
        for (int r = 0; r < x.rows; r++)
        {
            for (int c = 0; c < y.columns; c++)
            {
                for (int j = 0; j < x.columns; j++)
                {
                    result[r, c] += x[r, j] * y[j, c];
                }
            }
        }
        return result;
    }

    internal CIntMatrix Adjoint()
    {
        CIntMatrix result = new CIntMatrix(columns, rows);
        for (int r = 0; r < rows; r++)
        {
            for (int c = 0; c < columns; c++)
            {
                result[c, r] = this[r, c].Conjugate();
            }
        }
        return result;
    }

    // The 2x2 density matrix of one qubit, every other qubit traced out
    public CIntMatrix TraceLeaveOne(int qubit)
    {
        int bit = 1 << qubit;
        CIntMatrix result = new CIntMatrix(2, 2);
        for (int r = 0; r < rows; r++)
        {
            for (int c = 0; c < columns; c++)
            {
                // Only entries whose row and column agree on every bit but the kept one add in.
                // For example, with qubit 1 (bit = 2), this[3, 1] goes into result[1, 0], since 3
                // and 1 both have bit 0 set.
                if ((r & ~bit) == (c & ~bit))
                {
                    result[(r & bit) >> qubit, (c & bit) >> qubit] += this[r, c];
                }
            }
        }
        return result;
    }

    public override string ToString()
    {
        StringBuilder text = new StringBuilder();
        for (int r = 0; r < rows; r++)
        {
            for (int c = 0; c < columns; c++)
            {
                // Columns are separated by spaces and rows by newlines, with nothing before the
                // first entry.
                text.Append(c > 0 ? " " : r > 0 ? "\n" : "").Append(this[r, c]);
            }
        }
        return text.ToString();
    }
}
