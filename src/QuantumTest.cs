/*
 * At start, builds a two-wire state and applies a sequence of composite gates. It then logs the
 * state and a Bloch vector taken from the density matrix for each wire index.
 */
using UnityEngine;

public class QuantumTest : MonoBehaviour {

    void Start()
    {
        // Amplitude 1 in the first of four entries.
        CIntMatrix v1 = new CIntMatrix(new CInt[] { (CInt)1, (CInt)0, (CInt)0, (CInt)0 });
        var h = QuantumMath.CompositeGate(2, "H", "0");
        v1 = h * v1;
        CIntMatrix cnot = QuantumMath.CompositeGate(2, "HH", "01");
        v1 = cnot * v1;
        cnot = QuantumMath.CompositeGate(2, "+-", "01");
        v1 = cnot * v1;
        cnot = QuantumMath.CompositeGate(2, "HH", "01");
        v1 = cnot * v1;

        CIntMatrix den = QuantumMath.Density(v1);
        Debug.Log(v1);
        Debug.Log(QuantumMath.Bloch(den.TraceLeaveOne(0)));
        Debug.Log(QuantumMath.Bloch(den.TraceLeaveOne(1)));
    }
}
