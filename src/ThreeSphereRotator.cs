/*
 * Runs a 4D rotation puzzle shown through the shader's _Rotation matrix. Each Rotate call animates
 * a rotation from one axis toward another over one second, then multiplies it into matrix. When
 * matrix is exactly identity the puzzle is won: a sound plays, the pins rise and callback fires.
 * Only the won flag is saved.
 */
using UnityEngine;
using UnityEngine.Events;

public class ThreeSphereRotator : Saveable {

    public UnityEvent callback;

    /// <summary>
    /// The settled orientation. The win test compares it exactly with identity, so
    /// SanityCheckMatrix rounds it after each turn.
    /// </summary>
    public Matrix4x4 matrix = Matrix4x4.identity;
    Renderer renderer;
    /// <summary>
    /// Progress of the current turn, from 0 to 1 over one second.
    /// </summary>
    float t = 0;
    bool turning = false;

    public Transform[] pins;
    bool won = false;
    /// <summary>
    /// Seconds since the win. The pins rise while it is below 1.
    /// </summary>
    float endT = 0;
    public AudioSource wonSource;

    Vector4 fromAxis;
    Vector4 toAxis;
    // Use this for initialization
    void Start () {
        renderer = GetComponent<Renderer>();
        fromAxis = new Vector4(1, 0, 0, 0);
        toAxis = new Vector4(0, 1, 0, 0);
    }
	
	// Update is called once per frame
	void Update () {
        if(won)
        {
            // endT becomes nonzero after this frame, so the win sound starts only on the first won
            // frame. Load sets endT to 1, which skips both the sound and the rise.
            if(endT == 0)
            {
                wonSource.Play();
            }
            if(endT < 1)
            {
                foreach (var p in pins)
                {
                    // 1.75 units per second for about one second raises the pins by about 1.75,
                    // the same amount Load applies at once.
                    p.position += p.up * Time.deltaTime * 1.75f;
                }
            }
            endT += Time.deltaTime;
        }
        // The shader gets the settled matrix times the partial turn, so the turn is shown
        // smoothly.
        var rotatedMatrix = matrix * FourDMath.FromToMatrix(fromAxis, toAxis, t);
        renderer.material.SetMatrix("_Rotation", rotatedMatrix);
        if (turning)
        {
            t += Time.deltaTime;
            if(t >= 1)
            {
                GetComponent<AudioSource>().Stop();
                t = 0;
                // The full turn is folded in once and t resets, so the next turn starts from the
                // new settled matrix.
                matrix *= FourDMath.FromToMatrix(fromAxis, toAxis, 1);
                SanityCheckMatrix();
                turning = false;
                if(matrix == Matrix4x4.identity)
                {
                    won = true;
                    callback.Invoke();
                }
            }
        }
	}

    /// <summary>
    /// Rounds every entry to a whole number so float drift from repeated multiplying cannot break
    /// the exact identity match. This relies on every completed turn giving whole-number entries.
    /// </summary>
    void SanityCheckMatrix()
    {
        for(int i = 0; i < 4; i++)
        {
            for (int j = 0; j < 4; j++)
            {
                matrix[i, j] = Mathf.Round(matrix[i, j]);
            }
        }
    }

    public void StartRotation(Vector4 from, Vector4 to)
    {
        // Ignored while a turn is running or after the win, so turns never overlap.
        if (turning || won)
            return;
        turning = true;
        fromAxis = from;
        toAxis = to;
        GetComponent<AudioSource>().Play();
    }

    /// <summary>
    /// The twelve helpers cover every ordered pair of distinct axes among X, Y, Z and W.
    /// </summary>
    public void RotateXY()
    {
        StartRotation(new Vector4(1, 0, 0, 0), new Vector4(0, 1, 0, 0));
    }
    public void RotateXZ()
    {
        StartRotation(new Vector4(1, 0, 0, 0), new Vector4(0, 0, 1, 0));
    }
    public void RotateXW()
    {
        StartRotation(new Vector4(1, 0, 0, 0), new Vector4(0, 0, 0, 1));
    }
    public void RotateYX()
    {
        StartRotation(new Vector4(0, 1, 0, 0), new Vector4(1, 0, 0, 0));
    }
    public void RotateYZ()
    {
        StartRotation(new Vector4(0, 1, 0, 0), new Vector4(0, 0, 1, 0));
    }
    public void RotateYW()
    {
        StartRotation(new Vector4(0, 1, 0, 0), new Vector4(0, 0, 0, 1));
    }
    public void RotateZX()
    {
        StartRotation(new Vector4(0, 0, 1, 0), new Vector4(1, 0, 0, 0));
    }
    public void RotateZY()
    {
        StartRotation(new Vector4(0, 0, 1, 0), new Vector4(0, 1, 0, 0));
    }
    public void RotateZW()
    {
        StartRotation(new Vector4(0, 0, 1, 0), new Vector4(0, 0, 0, 1));
    }
    public void RotateWX()
    {
        StartRotation(new Vector4(0, 0, 0, 1), new Vector4(1, 0, 0, 0));
    }
    public void RotateWY()
    {
        StartRotation(new Vector4(0, 0, 0, 1), new Vector4(0, 1, 0, 0));
    }
    public void RotateWZ()
    {
        StartRotation(new Vector4(0, 0, 0, 1), new Vector4(0, 0, 1, 0));
    }

    /// <summary>
    /// Only the win is saved, so partial progress is not restored.
    /// </summary>
    public override string Save()
    {
        return won.ToString();
    }
    public override void Load(string saveData)
    {
        if(bool.Parse(saveData))
        {
            // Restores the solved state directly. The pins are raised the full 1.75 and endT is 1,
            // so Update plays no sound and moves no pins. The callback is not raised here.
            matrix = Matrix4x4.identity;
            won = true;
            endT = 1;
            foreach (var p in pins)
            {
                p.position += p.up * 1.75f;
            }
        }
    }
}
