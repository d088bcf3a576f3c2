using System.Collections.Generic;
using UnityEngine;

// Turtle steps in the Poincare disk (curvature -1): turn by ang, then walk dist along a geodesic
public static class PoincareMath
{
    public struct AngDist
    {
        public float ang;
        public float dist;

        public AngDist(float ang, float dist)
        {
            this.ang = ang;
            this.dist = dist;
        }
    }

    public struct PosDir
    {
        public Vector2 pos;
        public float dir;
    }

    public static PosDir PoincareStep(PosDir start, AngDist step)
    {
        // Walk from the origin, then carry the walk to start by the isometry z -> (z + p) / (1 + conj(p) z)
        float heading = start.dir + step.ang;
        System.Numerics.Complex p = new System.Numerics.Complex(start.pos.x, start.pos.y);
        System.Numerics.Complex q = System.Numerics.Complex.FromPolarCoordinates(System.Math.Tanh(step.dist / 2), heading);
        System.Numerics.Complex denominator = 1 + System.Numerics.Complex.Conjugate(p) * q;
        System.Numerics.Complex end = (q + p) / denominator;

        PosDir result = new PosDir();
        result.pos = new Vector2((float)end.Real, (float)end.Imaginary);
        result.dir = heading - 2 * (float)denominator.Phase;
        return result;
    }

    public static PosDir PoincareTurtle(List<AngDist> steps)
    {
        PosDir turtle = new PosDir();
        foreach (AngDist step in steps)
        {
            turtle = PoincareStep(turtle, step);
        }
        return turtle;
    }

    public static Vector2 PoincareToKlein(Vector2 p)
    {
        return 2 * p / (1 + p.sqrMagnitude);
    }
}
