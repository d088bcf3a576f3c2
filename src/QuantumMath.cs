/*
 * CompositeGate builds each step's operator entry by entry over basis indices, using the 2x2
 * matrices from Gate on gated wires and identity elsewhere; wire w is bit w of an index. Density
 * turns a state vector into a density matrix, and Bloch reads the x, y, z of a one-wire density
 * matrix.
 */
using UnityEngine;

// Gates, density matrices and Bloch vectors for QuantumCircuit
public static class QuantumMath
{
    // The 2^n x 2^n matrix of one circuit step: gates[k] acts on wire wires[k]; with control dots ('-') the
    // other gates act only where every control wire is 1
    public static CIntMatrix CompositeGate(int nQubits, string gates, string wires)
    {
        // Wires with no gate stay null and act as identity; a wire named twice keeps its last
        // gate.
        CInt[][,] wireGates = new CInt[nQubits][,];
        int controlMask = 0;
        for (int k = 0; k < gates.Length && k < wires.Length; k++)
        {
            int wire = wires[k] - '0';
            if (gates[k] == '-')
            {
                controlMask |= 1 << wire;
            }
            else
            {
                wireGates[wire] = Gate(gates[k]);
            }
        }

        int size = 1 << nQubits;
        CIntMatrix result = new CIntMatrix(size, size);
        for (int r = 0; r < size; r++)
        {
            for (int c = 0; c < size; c++)
            {
                // Controls are tested on the column (input) index; where any control bit is 0 the
                // entry is plain identity. Example: a control on wire 0 and X on wire 1 gives
                // result[3, 1] = 1, so input 01 (wire 0 set) goes to 11.
                bool controlsOn = (c & controlMask) == controlMask;
                CInt value = (CInt)1;
                for (int w = 0; w < nQubits; w++)
                {
                    int rowBit = (r >> w) & 1;
                    int columnBit = (c >> w) & 1;
                    if (controlsOn && wireGates[w] != null)
                    {
                        // The entry is the product of each gated wire's element at (row bit,
                        // column bit), which is their Kronecker product.
                        value = value * wireGates[w][rowBit, columnBit];
                    }
                    else if (rowBit != columnBit)
                    {
                        // An ungated wire must keep its bit from column to row, or the entry is
                        // zero.
                        value = (CInt)0;
                    }
                }
                result[r, c] = value;
            }
        }
        return result;
    }

    static CInt[,] Gate(char gate)
    {
        CInt zero = (CInt)0;
        CInt one = (CInt)1;
        CInt i = CInt.imaginaryUnit;
        CInt h = CInt.halfSqrt2;
        switch (gate)
        {
            case 'X':
            case '+':
                return new CInt[,] { { zero, one }, { one, zero } };
            case 'Y':
                return new CInt[,] { { zero, (CInt)(-1) * i }, { i, zero } };
            case 'Z':
                return new CInt[,] { { one, zero }, { zero, (CInt)(-1) } };
            case 'H':
                return new CInt[,] { { h, h }, { h, (CInt)(-1) * h } };
            case 'S':
                return new CInt[,] { { one, zero }, { zero, i } };
            default:
                // A measurement ('M') changes no amplitude; QuantumCircuit drops the coherences it destroys
                return new CInt[,] { { one, zero }, { zero, one } };
        }
    }

    public static CIntMatrix Density(CIntMatrix v)
    {
        // For this to be the outer product |v><v|, v has to be a column.
        return v * v.Adjoint();
    }

    public static Vector3 Bloch(CIntMatrix rho)
    {
        // x = 2 Re rho01, y = 2 Im rho10, z = rho00 - rho11: the state |0> (rho00 = 1) gives (0,
        // 0, 1), and |1> gives (0, 0, -1).
        return new Vector3(2 * rho[0, 1].real, 2 * rho[1, 0].imaginary, rho[0, 0].real - rho[1, 1].real);
    }
}
