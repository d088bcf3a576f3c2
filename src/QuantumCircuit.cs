using UnityEngine;

// One run of a quantum circuit: the wires start in inputs, each line of circuit ("GATES WIRES") is a step, and
// the QuantumLightUp children show the Bloch vector of their wire at the end
public class QuantumCircuit : MonoBehaviour
{
    public string inputs;
    [TextArea(5, 20)]
    public string circuit;

    void Start()
    {
        int n = inputs.Length;
        int start = 0;
        for (int w = 0; w < n; w++)
        {
            if (inputs[w] == '1')
            {
                start |= 1 << w;
            }
        }
        CInt[] state = new CInt[1 << n];
        state[start] = (CInt)1;
        CIntMatrix rho = QuantumMath.Density(new CIntMatrix(state));

        foreach (string line in circuit.Split('\n'))
        {
            string[] step = line.Trim().Split(' ');
            if (step.Length < 2)
            {
                continue;
            }
            CIntMatrix gate = QuantumMath.CompositeGate(n, step[0], step[1]);
            rho = gate * rho * gate.Adjoint();
            for (int k = 0; k < step[0].Length && k < step[1].Length; k++)
            {
                if (step[0][k] == 'M')
                {
                    Measure(rho, step[1][k] - '0');
                }
            }
        }

        QuantumLightUp[] lights = GetComponentsInChildren<QuantumLightUp>();
        for (int w = 0; w < n && w < lights.Length; w++)
        {
            lights[w].SetBloch(QuantumMath.Bloch(rho.TraceLeaveOne(w)));
        }
    }

    // Measuring a wire, outcome unseen, leaves the mixture of its two results
    void Measure(CIntMatrix rho, int wire)
    {
        for (int r = 0; r < rho.rows; r++)
        {
            for (int c = 0; c < rho.columns; c++)
            {
                if (((r ^ c) >> wire & 1) == 1)
                {
                    rho[r, c] = (CInt)0;
                }
            }
        }
    }
}
