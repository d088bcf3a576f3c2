// Stand-in for UnityEngine's physics (the Unity engine is not here): the collision geometry. Every
// collider is a world-space shape, either "round" (a segment with a radius: sphere, capsule) or an
// oriented box; here are their distances, contacts and ray casts.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    internal enum ShapeKind
    {
        Round,
        Box
    }

    internal struct Shape
    {
        public ShapeKind kind;
        public Vector3 a, b;          // Round: the segment's ends (equal for a sphere)
        public float radius;          // Round
        public Vector3 center;        // both kinds
        public Quaternion rotation;   // Box
        public Vector3 half;          // Box: half extents
        public Bounds bounds;

        public static Shape Round(Vector3 a, Vector3 b, float radius)
        {
            Shape s = new Shape { kind = ShapeKind.Round, a = a, b = b, radius = radius, center = (a + b) * 0.5f, rotation = Quaternion.identity };
            Bounds box = new Bounds(a, Vector3.zero);
            box.Encapsulate(b);
            box.Expand(radius * 2);
            s.bounds = box;
            return s;
        }

        public static Shape Box(Vector3 center, Quaternion rotation, Vector3 half)
        {
            Vector3 extent = Vector3.zero;
            for (int i = 0; i < 3; i++)
            {
                Vector3 axis = rotation * Axis(i) * half[i];
                extent += new Vector3(Math.Abs(axis.x), Math.Abs(axis.y), Math.Abs(axis.z));
            }
            return new Shape { kind = ShapeKind.Box, center = center, rotation = rotation, half = half, bounds = new Bounds(center, extent * 2) };
        }

        public static Vector3 Axis(int i) { return i == 0 ? Vector3.right : i == 1 ? Vector3.up : Vector3.forward; }

        public Vector3 BoxAxis(int i) { return rotation * Axis(i); }
    }

    internal static class PhysicsGeometry
    {
        internal static Vector3 ClosestOnSegment(Vector3 a, Vector3 b, Vector3 p)
        {
            Vector3 ab = b - a;
            float length2 = Vector3.Dot(ab, ab);
            if (length2 < 1e-12f)
            {
                return a;
            }
            return a + ab * Mathf.Clamp01(Vector3.Dot(p - a, ab) / length2);
        }

        /// <summary>Closest points of segments p1-q1 and p2-q2.</summary>
        internal static void ClosestSegmentSegment(Vector3 p1, Vector3 q1, Vector3 p2, Vector3 q2, out Vector3 c1, out Vector3 c2)
        {
            Vector3 d1 = q1 - p1, d2 = q2 - p2, r = p1 - p2;
            float a = Vector3.Dot(d1, d1), e = Vector3.Dot(d2, d2), f = Vector3.Dot(d2, r);
            float s, t;
            if (a < 1e-12f && e < 1e-12f)
            {
                s = t = 0;
            }
            else if (a < 1e-12f)
            {
                s = 0;
                t = Mathf.Clamp01(f / e);
            }
            else
            {
                float c = Vector3.Dot(d1, r);
                if (e < 1e-12f)
                {
                    t = 0;
                    s = Mathf.Clamp01(-c / a);
                }
                else
                {
                    float b = Vector3.Dot(d1, d2);
                    float denom = a * e - b * b;
                    s = denom > 1e-12f ? Mathf.Clamp01((b * f - c * e) / denom) : 0.5f;
                    t = (b * s + f) / e;
                    if (t < 0)
                    {
                        t = 0;
                        s = Mathf.Clamp01(-c / a);
                    }
                    else if (t > 1)
                    {
                        t = 1;
                        s = Mathf.Clamp01((b - c) / a);
                    }
                }
            }
            c1 = p1 + d1 * s;
            c2 = p2 + d2 * t;
        }

        /// <summary>Signed distance from a point to a box (negative inside), with the outward normal.</summary>
        internal static float BoxDistance(in Shape box, Vector3 p, out Vector3 normal)
        {
            Quaternion inverse = Quaternion.Inverse(box.rotation);
            Vector3 local = inverse * (p - box.center);
            Vector3 clamped = new Vector3(Mathf.Clamp(local.x, -box.half.x, box.half.x), Mathf.Clamp(local.y, -box.half.y, box.half.y),
                Mathf.Clamp(local.z, -box.half.z, box.half.z));
            Vector3 outside = local - clamped;
            float distance = outside.magnitude;
            if (distance > 1e-6f)
            {
                normal = box.rotation * (outside / distance);
                return distance;
            }
            int best = 0;
            float bestGap = float.NegativeInfinity;
            for (int i = 0; i < 3; i++)
            {
                float gap = Math.Abs(local[i]) - box.half[i];
                if (gap > bestGap)
                {
                    bestGap = gap;
                    best = i;
                }
            }
            normal = box.rotation * (Shape.Axis(best) * (local[best] < 0 ? -1 : 1));
            return bestGap;
        }

        /// <summary>Signed distance from a point to any shape, with the outward normal.</summary>
        internal static float Distance(in Shape shape, Vector3 p, out Vector3 normal)
        {
            if (shape.kind == ShapeKind.Box)
            {
                return BoxDistance(shape, p, out normal);
            }
            Vector3 offset = p - ClosestOnSegment(shape.a, shape.b, p);
            float length = offset.magnitude;
            normal = length > 1e-6f ? offset / length : Vector3.up;
            return length - shape.radius;
        }

        /// <summary>
        /// Contact between two shapes when their surfaces are closer than margin: the normal points from b
        /// toward a (the way to push a out), depth is the penetration (negative when apart); each point has its own.
        /// </summary>
        internal static bool Contact(in Shape a, in Shape b, float margin, List<(Vector3 point, float depth)> points, out Vector3 normal, out float depth)
        {
            points.Clear();
            if (!a.bounds.Intersects(Expanded(b.bounds, margin)))
            {
                normal = Vector3.zero;
                depth = 0;
                return false;
            }
            if (a.kind == ShapeKind.Round && b.kind == ShapeKind.Round)
            {
                ClosestSegmentSegment(a.a, a.b, b.a, b.b, out Vector3 ca, out Vector3 cb);
                Vector3 offset = ca - cb;
                float length = offset.magnitude;
                normal = length > 1e-6f ? offset / length : Vector3.up;
                depth = a.radius + b.radius - length;
                points.Add((((ca - normal * a.radius) + (cb + normal * b.radius)) * 0.5f, depth));
            }
            else if (a.kind == ShapeKind.Round)
            {
                RoundBox(a, b, points, out normal, out depth);
            }
            else if (b.kind == ShapeKind.Round)
            {
                RoundBox(b, a, points, out normal, out depth);
                normal = -normal;
            }
            else
            {
                BoxBox(a, b, margin, points, out normal, out depth);
            }
            return depth > -margin;
        }

        private static Bounds Expanded(Bounds bounds, float amount)
        {
            bounds.Expand(amount * 2);
            return bounds;
        }

        /// <summary>Round shape against a box; the normal points from the box toward the round shape.</summary>
        private static void RoundBox(in Shape round, in Shape box, List<(Vector3 point, float depth)> points, out Vector3 normal, out float depth)
        {
            // The signed distance to a box is convex along a segment: a ternary search finds its minimum.
            float lo = 0, hi = 1;
            bool segment = (round.b - round.a).sqrMagnitude > 1e-10f;
            for (int i = 0; segment && i < 40; i++)
            {
                float m1 = lo + (hi - lo) / 3, m2 = hi - (hi - lo) / 3;
                if (BoxDistance(box, Vector3.Lerp(round.a, round.b, m1), out _) < BoxDistance(box, Vector3.Lerp(round.a, round.b, m2), out _))
                {
                    hi = m2;
                }
                else
                {
                    lo = m1;
                }
            }
            Vector3 p = Vector3.Lerp(round.a, round.b, (lo + hi) * 0.5f);
            float distance = BoxDistance(box, p, out normal);
            depth = round.radius - distance;
            if (segment)
            {
                // A capsule lying flat on a face touches along its length: give both ends.
                float da = BoxDistance(box, round.a, out _), db = BoxDistance(box, round.b, out _);
                if (da - distance < 0.01f && db - distance < 0.01f)
                {
                    points.Add((round.a - normal * da, round.radius - da));
                    points.Add((round.b - normal * db, round.radius - db));
                    return;
                }
            }
            points.Add((p - normal * distance, depth));
        }

        private static void BoxBox(in Shape a, in Shape b, float margin, List<(Vector3 point, float depth)> points, out Vector3 normal, out float depth)
        {
            Vector3[] axesA = { a.BoxAxis(0), a.BoxAxis(1), a.BoxAxis(2) };
            Vector3[] axesB = { b.BoxAxis(0), b.BoxAxis(1), b.BoxAxis(2) };
            Vector3 between = a.center - b.center;
            float bestScore = float.PositiveInfinity;
            int bestAxis = 0;
            depth = 0;
            normal = Vector3.up;
            for (int i = 0; i < 15; i++)
            {
                Vector3 axis = i < 3 ? axesA[i] : i < 6 ? axesB[i - 3] : Vector3.Cross(axesA[(i - 6) / 3], axesB[(i - 6) % 3]);
                float length = axis.magnitude;
                if (length < 1e-4f)
                {
                    continue;
                }
                axis /= length;
                float overlap = Project(a, axesA, axis) + Project(b, axesB, axis) - Math.Abs(Vector3.Dot(between, axis));
                if (overlap < -margin)
                {
                    depth = overlap;
                    return;
                }
                // Edge axes must beat face axes clearly, so resting faces keep a face normal.
                float score = i < 6 ? overlap : overlap * 1.05f + 1e-3f;
                if (score < bestScore)
                {
                    bestScore = score;
                    bestAxis = i;
                    depth = overlap;
                    normal = Vector3.Dot(between, axis) < 0 ? -axis : axis;
                }
            }
            if (bestAxis < 6)
            {
                // A face touches: clip the other box's most facing face against this face's sides.
                bool onA = bestAxis < 3;
                ClipFaces(onA ? a : b, onA ? axesA : axesB, bestAxis % 3, onA ? -normal : normal, onA ? b : a, onA ? axesB : axesA, margin, points);
            }
            if (points.Count == 0)
            {
                // Edge against edge (or nothing left after clipping): the closest points of the two deepest edges.
                int i = bestAxis < 6 ? 0 : (bestAxis - 6) / 3, j = bestAxis < 6 ? 0 : (bestAxis - 6) % 3;
                Vector3 pa = Support(a, axesA, -normal), pb = Support(b, axesB, normal);
                Vector3 ea = axesA[i] * a.half[i], eb = axesB[j] * b.half[j];
                pa -= ea * (Vector3.Dot(pa - a.center, axesA[i]) > 0 ? 1 : 0) * 2;
                pb -= eb * (Vector3.Dot(pb - b.center, axesB[j]) > 0 ? 1 : 0) * 2;
                ClosestSegmentSegment(pa, pa + ea * 2, pb, pb + eb * 2, out Vector3 ca, out Vector3 cb);
                points.Add(((ca + cb) * 0.5f, depth));
            }
        }

        /// <summary>
        /// Contact points between the face of box r along axis (outward normal faceNormal) and the face of box other
        /// that faces it most: the other face clipped to the reference face's sides, where it is within margin.
        /// </summary>
        private static void ClipFaces(in Shape r, Vector3[] axesR, int axis, Vector3 faceNormal, in Shape other, Vector3[] axesO, float margin,
            List<(Vector3 point, float depth)> points)
        {
            int k = 0;
            for (int i = 1; i < 3; i++)
            {
                if (Math.Abs(Vector3.Dot(axesO[i], faceNormal)) > Math.Abs(Vector3.Dot(axesO[k], faceNormal)))
                {
                    k = i;
                }
            }
            Vector3 faceCenter = other.center - axesO[k] * (other.half[k] * Math.Sign(Vector3.Dot(axesO[k], faceNormal)));
            Vector3 u = axesO[(k + 1) % 3] * other.half[(k + 1) % 3], v = axesO[(k + 2) % 3] * other.half[(k + 2) % 3];
            List<Vector3> polygon = new List<Vector3> { faceCenter - u - v, faceCenter + u - v, faceCenter + u + v, faceCenter - u + v };
            for (int side = 0; side < 4 && polygon.Count > 0; side++)
            {
                int sideAxis = (axis + 1 + side / 2) % 3;
                Vector3 planeNormal = axesR[sideAxis] * (side % 2 == 0 ? 1 : -1);
                float limit = r.half[sideAxis] + Vector3.Dot(r.center, planeNormal);
                List<Vector3> clipped = new List<Vector3>();
                for (int i = 0; i < polygon.Count; i++)
                {
                    Vector3 p = polygon[i], q = polygon[(i + 1) % polygon.Count];
                    float dp = Vector3.Dot(p, planeNormal) - limit, dq = Vector3.Dot(q, planeNormal) - limit;
                    if (dp <= 0)
                    {
                        clipped.Add(p);
                    }
                    if ((dp < 0 && dq > 0) || (dp > 0 && dq < 0))
                    {
                        clipped.Add(p + (q - p) * (dp / (dp - dq)));
                    }
                }
                polygon = clipped;
            }
            Vector3 referencePoint = r.center + faceNormal * r.half[axis];
            foreach (Vector3 p in polygon)
            {
                float separation = Vector3.Dot(p - referencePoint, faceNormal);
                if (separation <= margin)
                {
                    points.Add((p - faceNormal * (separation * 0.5f), -separation));
                }
            }
        }

        private static float Project(in Shape box, Vector3[] axes, Vector3 axis)
        {
            return box.half.x * Math.Abs(Vector3.Dot(axes[0], axis)) + box.half.y * Math.Abs(Vector3.Dot(axes[1], axis))
                + box.half.z * Math.Abs(Vector3.Dot(axes[2], axis));
        }

        private static Vector3 Support(in Shape box, Vector3[] axes, Vector3 direction)
        {
            Vector3 p = box.center;
            for (int i = 0; i < 3; i++)
            {
                p += axes[i] * (box.half[i] * (Vector3.Dot(axes[i], direction) < 0 ? -1 : 1));
            }
            return p;
        }

        /// <summary>
        /// Casts a ray (a sphere of the given radius when radius > 0) against a shape: the distance along the
        /// unit direction and the shape's outward normal at the hit. A cast starting inside does not hit.
        /// </summary>
        internal static bool Cast(in Shape shape, Vector3 origin, Vector3 direction, float radius, float maxDistance, out float distance, out Vector3 normal)
        {
            distance = 0;
            normal = Vector3.zero;
            if (Distance(shape, origin, out _) < radius)
            {
                return false;
            }
            bool hit;
            if (shape.kind == ShapeKind.Round)
            {
                hit = RayCapsule(origin, direction, shape.a, shape.b, shape.radius + radius, out distance);
                if (hit)
                {
                    Vector3 p = origin + direction * distance;
                    normal = (p - ClosestOnSegment(shape.a, shape.b, p)).normalized;
                }
            }
            else
            {
                hit = RayRoundedBox(shape, origin, direction, radius, out distance, out normal);
            }
            return hit && distance <= maxDistance;
        }

        /// <summary>Whether a ray (inflated by radius) meets an axis-aligned box within maxDistance.</summary>
        internal static bool RayHitsBounds(Bounds bounds, Vector3 origin, Vector3 direction, float radius, float maxDistance)
        {
            Vector3 lo = bounds.min, hi = bounds.max;
            float enter = 0, exit = maxDistance;
            for (int i = 0; i < 3; i++)
            {
                float min = lo[i] - radius, max = hi[i] + radius;
                if (Math.Abs(direction[i]) < 1e-12f)
                {
                    if (origin[i] < min || origin[i] > max)
                    {
                        return false;
                    }
                    continue;
                }
                float t1 = (min - origin[i]) / direction[i], t2 = (max - origin[i]) / direction[i];
                enter = Math.Max(enter, Math.Min(t1, t2));
                exit = Math.Min(exit, Math.Max(t1, t2));
            }
            return enter <= exit;
        }

        private static bool RaySphere(Vector3 origin, Vector3 direction, Vector3 center, float radius, out float distance)
        {
            Vector3 offset = origin - center;
            float b = Vector3.Dot(offset, direction);
            float c = Vector3.Dot(offset, offset) - radius * radius;
            float discriminant = b * b - c;
            distance = discriminant < 0 ? 0 : -b - (float)Math.Sqrt(discriminant);
            return discriminant >= 0 && distance >= 0;
        }

        private static bool RayCapsule(Vector3 origin, Vector3 direction, Vector3 a, Vector3 b, float radius, out float distance)
        {
            distance = float.PositiveInfinity;
            if (RaySphere(origin, direction, a, radius, out float t))
            {
                distance = t;
            }
            if (RaySphere(origin, direction, b, radius, out t) && t < distance)
            {
                distance = t;
            }
            Vector3 ab = b - a;
            float length2 = Vector3.Dot(ab, ab);
            if (length2 > 1e-10f)
            {
                Vector3 q = (origin - a) - ab * (Vector3.Dot(origin - a, ab) / length2);
                Vector3 dq = direction - ab * (Vector3.Dot(direction, ab) / length2);
                float qa = Vector3.Dot(dq, dq), qb = Vector3.Dot(q, dq), qc = Vector3.Dot(q, q) - radius * radius;
                float discriminant = qb * qb - qa * qc;
                if (qa > 1e-12f && discriminant >= 0)
                {
                    t = (-qb - (float)Math.Sqrt(discriminant)) / qa;
                    float s = Vector3.Dot(origin + direction * t - a, ab) / length2;
                    if (t >= 0 && s >= 0 && s <= 1 && t < distance)
                    {
                        distance = t;
                    }
                }
            }
            return distance != float.PositiveInfinity;
        }

        private static bool RayRoundedBox(in Shape box, Vector3 origin, Vector3 direction, float radius, out float distance, out Vector3 normal)
        {
            Quaternion inverse = Quaternion.Inverse(box.rotation);
            Vector3 o = inverse * (origin - box.center), d = inverse * direction;
            float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
            int enterAxis = 0;
            normal = Vector3.zero;
            distance = 0;
            for (int i = 0; i < 3; i++)
            {
                float h = box.half[i] + radius;
                if (Math.Abs(d[i]) < 1e-9f)
                {
                    if (Math.Abs(o[i]) > h)
                    {
                        return false;
                    }
                    continue;
                }
                float t1 = (-h - o[i]) / d[i], t2 = (h - o[i]) / d[i];
                if (t1 > t2)
                {
                    (t1, t2) = (t2, t1);
                }
                if (t1 > enter)
                {
                    enter = t1;
                    enterAxis = i;
                }
                exit = Math.Min(exit, t2);
            }
            if (enter > exit || exit < 0 || enter < 0)
            {
                return false;
            }
            distance = enter;
            Vector3 p = o + d * enter;
            int outsideAxes = 0;
            for (int i = 0; i < 3; i++)
            {
                outsideAxes += Math.Abs(p[i]) > box.half[i] + 1e-5f ? 1 : 0;
            }
            if (radius > 0 && outsideAxes >= 2)
            {
                // The corner regions of an inflated box are rounded: cast against its twelve edges.
                distance = float.PositiveInfinity;
                for (int axis = 0; axis < 3; axis++)
                {
                    for (int signs = 0; signs < 4; signs++)
                    {
                        Vector3 corner = Vector3.zero;
                        corner[(axis + 1) % 3] = box.half[(axis + 1) % 3] * ((signs & 1) == 0 ? -1 : 1);
                        corner[(axis + 2) % 3] = box.half[(axis + 2) % 3] * ((signs & 2) == 0 ? -1 : 1);
                        Vector3 ea = corner, eb = corner;
                        ea[axis] = -box.half[axis];
                        eb[axis] = box.half[axis];
                        if (RayCapsule(o, d, ea, eb, radius, out float t) && t < distance)
                        {
                            distance = t;
                        }
                    }
                }
                if (distance == float.PositiveInfinity)
                {
                    return false;
                }
                p = o + d * distance;
            }
            Vector3 clamped = new Vector3(Mathf.Clamp(p.x, -box.half.x, box.half.x), Mathf.Clamp(p.y, -box.half.y, box.half.y),
                Mathf.Clamp(p.z, -box.half.z, box.half.z));
            Vector3 local = p - clamped;
            if (local.magnitude < 1e-4f)
            {
                local = Vector3.zero;
                local[enterAxis] = p[enterAxis] < 0 ? -1 : 1;
            }
            normal = box.rotation * local.normalized;
            return true;
        }
    }
}
