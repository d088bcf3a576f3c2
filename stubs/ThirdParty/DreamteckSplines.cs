// Stand-in for the Dreamteck Splines asset (not here): a SplineComputer is a Catmull-Rom curve through
// control points a host sets in its transform's local space; Evaluate and Travel work in world space.
using System;
using UnityEngine;

namespace Dreamteck.Splines
{
    public class Spline
    {
        public enum Direction
        {
            Forward = 1,
            Backward = -1
        }

        internal Spline()
        {
        }
    }

    /// <summary>One point of a spline: position, unit tangent and up vector in world space.</summary>
    public class SplineSample
    {
        public Vector3 position;
        public Vector3 forward = Vector3.forward;
        /// <summary>
        /// up is internal here, so other assemblies cannot read or set it, unlike Dreamteck's
        /// SplineSample, whose up field is public.
        /// </summary>
        internal Vector3 up = Vector3.up;

        public Vector3 right { get { return Vector3.Cross(up, forward).normalized; } }

        public Quaternion rotation { get { return Quaternion.LookRotation(forward, up); } }
    }

    /// <summary>
    /// This stub always evaluates a uniform Catmull-Rom curve, unlike Dreamteck's SplineComputer,
    /// whose spline type can be chosen; its CalculateLength here is internal and takes no range,
    /// while the library's is public and takes an optional range.
    /// </summary>
    public class SplineComputer : MonoBehaviour
    {
        private const int StepsPerSegment = 32;

        /// <summary>The control points in the transform's local space, as the inspector sets them.</summary>
        public Vector3[] points = new Vector3[0];
        /// <summary>Whether the curve runs on from the last point back to the first.</summary>
        internal bool closed;

        [NonSerialized] private Vector3[] tablePoints;
        [NonSerialized] private bool tableClosed;
        [NonSerialized] private Matrix4x4 tableMatrix;
        [NonSerialized] private double[] lengths;

        /// <summary>Fills result with the point at percent (0 to 1 over the whole spline, clamped).</summary>
        public void Evaluate(double percent, SplineSample result)
        {
            Transform t = transform;
            if (points == null || points.Length == 0)
            {
                result.position = t.position;
                result.forward = t.forward;
                result.up = t.up;
                return;
            }
            LocalPoint(percent, out Vector3 local, out Vector3 tangent);
            result.position = t.TransformPoint(local);
            Vector3 forward = t.TransformVector(tangent);
            if (forward.sqrMagnitude < 1e-12f)
            {
                forward = t.forward;
            }
            forward = forward.normalized;
            Vector3 up = t.up - Vector3.Dot(t.up, forward) * forward;
            if (up.sqrMagnitude < 1e-8f)
            {
                up = t.forward - Vector3.Dot(t.forward, forward) * forward;
            }
            result.forward = forward;
            result.up = up.normalized;
        }

        /// <summary>The percent reached after moving the given arc length (world units) from start; stops at 0 and 1.</summary>
        public double Travel(double start, float distance, Spline.Direction direction)
        {
            double[] table = Lengths();
            double total = table[table.Length - 1];
            if (total <= 0)
            {
                return Clamp01(start);
            }
            double target = LengthAt(table, Clamp01(start)) + (int)direction * (double)distance;
            if (target <= 0)
            {
                return 0.0;
            }
            if (target >= total)
            {
                return 1.0;
            }
            int low = 0, high = table.Length - 1;
            while (high - low > 1)
            {
                int middle = (low + high) / 2;
                if (table[middle] <= target)
                {
                    low = middle;
                }
                else
                {
                    high = middle;
                }
            }
            double span = table[high] - table[low];
            double fraction = span > 0 ? (target - table[low]) / span : 0;
            return (low + fraction) / (table.Length - 1);
        }

        /// <summary>The whole arc length in world units.</summary>
        internal double CalculateLength()
        {
            double[] table = Lengths();
            return table[table.Length - 1];
        }

        private int SegmentCount
        {
            get
            {
                int count = points == null ? 0 : points.Length;
                return closed && count > 1 ? count : Math.Max(0, count - 1);
            }
        }

        private static double Clamp01(double value)
        {
            return value < 0 ? 0 : value > 1 ? 1 : value;
        }

        private Vector3 ControlPoint(int index)
        {
            int count = points.Length;
            if (closed)
            {
                return points[((index % count) + count) % count];
            }
            if (index < 0)
            {
                return count > 1 ? 2 * points[0] - points[1] : points[0];
            }
            if (index >= count)
            {
                return count > 1 ? 2 * points[count - 1] - points[count - 2] : points[count - 1];
            }
            return points[index];
        }

        /// <summary>Uniform Catmull-Rom: position and derivative (per unit of segment parameter) in local space.</summary>
        private void LocalPoint(double percent, out Vector3 position, out Vector3 tangent)
        {
            int segments = SegmentCount;
            if (segments == 0)
            {
                position = points[0];
                tangent = Vector3.zero;
                return;
            }
            double along = Clamp01(percent) * segments;
            int segment = Math.Min((int)Math.Floor(along), segments - 1);
            float u = (float)(along - segment);
            Vector3 p0 = ControlPoint(segment - 1), p1 = ControlPoint(segment), p2 = ControlPoint(segment + 1), p3 = ControlPoint(segment + 2);
            Vector3 a = 2 * p1, b = p2 - p0, c = 2 * p0 - 5 * p1 + 4 * p2 - p3, d = -1 * p0 + 3 * p1 - 3 * p2 + p3;
            position = 0.5f * (a + b * u + c * (u * u) + d * (u * u * u));
            tangent = 0.5f * (b + 2 * u * c + 3 * u * u * d);
        }

        /// <summary>Cumulative world arc length at evenly spaced percents, rebuilt when the points or the transform change.</summary>
        private double[] Lengths()
        {
            Matrix4x4 matrix = transform.localToWorldMatrix;
            if (lengths != null && tableClosed == closed && tableMatrix == matrix && SamePoints())
            {
                return lengths;
            }
            int steps = Math.Max(1, SegmentCount * StepsPerSegment);
            double[] table = new double[steps + 1];
            if (points != null && points.Length > 0)
            {
                LocalPoint(0, out Vector3 local, out _);
                Vector3 previous = matrix.MultiplyPoint3x4(local);
                for (int i = 1; i <= steps; i++)
                {
                    LocalPoint((double)i / steps, out local, out _);
                    Vector3 next = matrix.MultiplyPoint3x4(local);
                    table[i] = table[i - 1] + Vector3.Distance(previous, next);
                    previous = next;
                }
            }
            tablePoints = points == null ? null : (Vector3[])points.Clone();
            tableClosed = closed;
            tableMatrix = matrix;
            lengths = table;
            return table;
        }

        private bool SamePoints()
        {
            if (points == null || tablePoints == null)
            {
                return points == tablePoints;
            }
            if (points.Length != tablePoints.Length)
            {
                return false;
            }
            for (int i = 0; i < points.Length; i++)
            {
                if (points[i].x != tablePoints[i].x || points[i].y != tablePoints[i].y || points[i].z != tablePoints[i].z)
                {
                    return false;
                }
            }
            return true;
        }

        private static double LengthAt(double[] table, double percent)
        {
            double along = percent * (table.Length - 1);
            int index = Math.Min((int)Math.Floor(along), table.Length - 2);
            if (index < 0)
            {
                return 0;
            }
            return table[index] + (table[index + 1] - table[index]) * (along - index);
        }
    }
}

namespace Dreamteck.Splines.Primitives
{
    internal static class Placeholder
    {
    }
}
