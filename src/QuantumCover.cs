/*
 * Lets the player choose one option per circuit step with buttons and shows each choice as gate
 * textures. When the linked boolean turns on, it opens a cover and builds a QuantumCircuit from
 * the choices. Each stepOptions entry is a block whose lines are options, each written as gate
 * letters, a space, then wire digits. Children named "Classical..." are carried between
 * quantumChildren and each new circuit, and other children of the old circuit are destroyed. The
 * chosen option indices are saved as a digit string.
 */
using System.Collections.Generic;
using UnityEngine;

public class QuantumCover : Saveable
{
    public GameObject circuitPrefab;
    public Texture controlPoint;
    public Texture gateH;
    public Texture gateM;
    public Texture gateS;
    public Texture gateX;
    public Texture gateY;
    public Texture gateZ;
    public Texture startPoint;
    public Texture wire;
    public Renderer[] characters;
    public HasBoolean openClose;
    public Transform coverBase;
    public Transform quantumChildren;
    /// <summary>
    /// Holds the circuit built on the latest opening. It is replaced each time the cover opens from
    /// fully closed.
    /// </summary>
    GameObject currentCircuit;
    /// <summary>
    /// Cover opening from 0 (closed) to 1 (open), changed at 3 per second.
    /// </summary>
    float t = 0;
    [TextArea(20,5)]
    public string[] stepOptions;
    /// <summary>
    /// Index of the chosen line for each step.
    /// </summary>
    int[] currentOptions;
    /// <summary>
    /// characters holds this many renderers per step, stored step by step.
    /// </summary>
    public int wires = 1;
    void Start()
    {
        // Load may already have filled the choices, and they are kept in that case.
        if(currentOptions == null)
        {
            currentOptions = new int[stepOptions.Length];
        }
        UpdateSelf();
    }

    /// <summary>
    /// Moves every child named "Classical..." from t1 to t2 and destroys every other child of t1.
    /// The moves are collected first so that reparenting does not change t1's children while the
    /// loop is walking them.
    /// </summary>
    void MoveClassicals(Transform t1, Transform t2)
    {
        List<Transform> thingsToMove = new List<Transform>();
        foreach(Transform t in t1)
        {
            if (t.name.StartsWith("Classical"))
            {
                thingsToMove.Add(t);
            }
            else
            {
                Destroy(t.gameObject);
            }
        }
        foreach(Transform t in thingsToMove)
        {
            t.parent = t2;
        }
    }
    void Update()
    {
        if (!openClose.GetBoolValue())
        {
            t -= Time.deltaTime * 3;
            if(t < 0)
            {
                t = 0;
            }
        }
        else
        {
            // A new circuit is built only on the first frame of opening from fully closed, so it
            // uses the choices in force at that moment.
            if(t == 0)
            {
                if(currentCircuit != null)
                {
                    MoveClassicals(currentCircuit.transform, quantumChildren);
                    Destroy(currentCircuit);
                }
                // Built under this object at the quantumChildren pose, with every wire's input set
                // to '0'.
                currentCircuit = Instantiate(circuitPrefab, quantumChildren.position, quantumChildren.rotation, transform);
                var circuit = currentCircuit.GetComponent<QuantumCircuit>();
                circuit.inputs = new string('0', wires);
                string initialCircuit = "";
                // Joins the chosen line of each step with newlines. For example, choices "H 0" and
                // "+- 01" give "H 0\n+- 01".
                for (int i = 0; i < stepOptions.Length; i++)
                {
                    var charBlock = stepOptions[i].Split('\n');
                    if (i > 0)
                    {
                        initialCircuit += "\n";
                    }
                    initialCircuit += charBlock[currentOptions[i]];
                }
                circuit.circuit = initialCircuit;
                // Classical children move into the new circuit only after it has been set up.
                MoveClassicals(quantumChildren, currentCircuit.transform);
            }
            t += Time.deltaTime * 3;
            if(t > 1)
            {
                t = 1;
            }
        }
        // The cover tilts from -90 degrees when closed to -180 degrees when open.
        coverBase.localEulerAngles = new Vector3(-90 - 90 * t, 0, 0);
    }

    public void ButtonClick(Renderer button)
    {
        // Choices are locked while the cover is open at all.
        if(t > 0)
        {
            return;
        }
        int id = -1;
        for(int i = 0; i < characters.Length; i++)
        {
            if(characters[i] == button)
            {
                // Integer division maps a renderer index to its step. With 2 wires, index 5 is
                // step 2.
                id = Mathf.FloorToInt(i / wires);
            }
        }
        if(id >= 0)
        {
            // Cycles to the next option line and wraps to 0 after the last one.
            currentOptions[id]++;
            if (currentOptions[id] >= stepOptions[id].Split('\n').Length)
            {
                currentOptions[id] = 0;
            }
        }
        UpdateSelf();
    }
    /// <summary>
    /// Redraws each step's column. Every wire starts as plain wire, then the k-th gate letter goes
    /// on the wire named by the k-th digit. For example, "+- 01" puts '+' on wire 0 and '-' on wire
    /// 1, shown as the X-gate and control-point textures. A line with no space leaves the column as
    /// bare wire.
    /// </summary>
    void UpdateSelf()
    {
        for(int i = 0; i < stepOptions.Length; i++)
        {
            char[] body = new char[wires];
            for (int j = 0; j < wires; j++)
            {
                body[j] = ' ';
            }
            var charBlock = stepOptions[i].Split('\n')[currentOptions[i]].Split(' ');
            if (charBlock.Length > 1)
            {
                for(int k = 0; k < charBlock[1].Length; k++)
                {
                    // Each wire index is a single digit, so this format can address at most ten
                    // wires.
                    var offset = charBlock[1][k] - '0';
                    body[offset] = charBlock[0][k];
                }
            }
            for (int j = 0; j < wires; j++)
            {
                Texture tex = wire;
                switch(body[j])
                {
                    case ' ':
                        tex = wire;
                        break;
                    case '+':
                    case 'X':
                        tex = gateX;
                        break;
                    case 'Y':
                        tex = gateY;
                        break;
                    case 'Z':
                        tex = gateZ;
                        break;
                    case 'H':
                        tex = gateH;
                        break;
                    case 'S':
                        tex = gateS;
                        break;
                    case 'M':
                        tex = gateM;
                        break;
                    case '-':
                        tex = controlPoint;
                        break;
                    // Unknown letters keep the wire texture.
                    default:
                        break;
                }
                characters[i * wires + j].material.SetTexture("_MainTex", tex);
            }
        }
    }

    /// <summary>
    /// Writes one digit per step, so choices {0,2,1} save as "021".
    /// </summary>
    public override string Save()
    {
        string r = "";
        for(int i = 0; i < currentOptions.Length; i++)
        {
            r += currentOptions[i].ToString();
        }
        return r;
    }

    /// <summary>
    /// Rebuilds the choices from the digits. Steps beyond the saved string stay at 0.
    /// </summary>
    public override void Load(string saveData)
    {
        currentOptions = new int[stepOptions.Length];
        for(int i = 0; i < saveData.Length; i++)
        {
            currentOptions[i] = saveData[i] - '0';
        }
    }
}
