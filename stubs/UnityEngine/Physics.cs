// Stand-in for UnityEngine's physics (the Unity engine is not here): a plain rigid-body step that
// integrates bodies, pushes them out of sphere/box/capsule colliders with restitution and friction
// impulses, sends the collision and trigger messages, and answers ray, sphere and overlap queries.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum QueryTriggerInteraction
    {
        UseGlobal = 0,
        Ignore = 1,
        Collide = 2
    }

    [Serializable]
    public struct LayerMask
    {
        private int m_Mask;

        public static implicit operator int(LayerMask mask) { return mask.m_Mask; }

        public static implicit operator LayerMask(int value) { return new LayerMask { m_Mask = value }; }

        /// <summary>The builtin layers only; any other name is -1.</summary>
        public static int NameToLayer(string layerName)
        {
            // Unity also returns the index of a layer named in the project's layer settings; here
            // every such name gives -1.
            switch (layerName)
            {
                case "Default": return 0;
                case "TransparentFX": return 1;
                case "Ignore Raycast": return 2;
                case "Water": return 4;
                case "UI": return 5;
                default: return -1;
            }
        }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; internal set; }

        public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
    }

    public struct ContactPoint
    {
        public Vector3 point { get; internal set; }

        /// <summary>Points away from the other collider, toward this one.</summary>
        public Vector3 normal { get; internal set; }
        public Collider thisCollider { get; internal set; }
        /// <summary>
        /// Unity exposes otherCollider and separation as public read-only properties; here game
        /// code cannot read them.
        /// </summary>
        internal Collider otherCollider { get; set; }
        internal float separation { get; set; }
    }

    /// <summary>What OnCollisionEnter/Stay/Exit receive: the other collider and the contacts, seen from this side.</summary>
    public class Collision
    {
        internal ContactPoint[] contactPoints;

        internal Collision()
        {
        }

        public Collider collider { get; internal set; }

        /// <summary>The other body's velocity minus this one's, before the contact was solved.</summary>
        internal Vector3 relativeVelocity { get; set; }

        /// <summary>The normal impulse applied to this pair during the step.</summary>
        public Vector3 impulse { get; internal set; }

        public Rigidbody rigidbody { get { return collider.attachedRigidbody; } }

        public GameObject gameObject { get { return rigidbody != null ? rigidbody.gameObject : collider.gameObject; } }

        public Transform transform { get { return gameObject.transform; } }

        public ContactPoint[] contacts { get { return (ContactPoint[])contactPoints.Clone(); } }

        public int contactCount { get { return contactPoints.Length; } }

        public ContactPoint GetContact(int index) { return contactPoints[index]; }

        public int GetContacts(ContactPoint[] contacts)
        {
            int count = Math.Min(contacts.Length, contactPoints.Length);
            Array.Copy(contactPoints, contacts, count);
            return count;
        }
    }

    public static class Physics
    {
        private const int DefaultRaycastLayers = ~4;
        private const float ContactMargin = 0.01f;
        private const float BounceThreshold = 2;
        private const int PositionIterations = 4;
        private const int VelocityIterations = 8;

        private static readonly Vector3 DefaultGravity = new Vector3(0, -9.81f, 0);
        private static Vector3 gravityValue = DefaultGravity;
        private static Dictionary<(int, int), Pair> touching = new Dictionary<(int, int), Pair>();

        static Physics()
        {
            EngineHost.ResetHooks += () =>
            {
                gravityValue = DefaultGravity;
                touching.Clear();
            };
        }

        public static Vector3 gravity { get { return gravityValue; } set { gravityValue = value; } }

        /// <summary>Two colliders touching (or overlapping, for triggers) during a step; a is on a body.</summary>
        private class Pair
        {
            public Collider a, b;
            public Rigidbody bodyA, bodyB;
            public bool trigger;
            public Vector3 normal;
            public float depth;
            public Vector3[] points;
            public float[] pointDepth, normalImpulse, targetSpeed;
            public Vector3[] frictionImpulse;
            public float bounce, friction;
            public Vector3 relativeVelocity;
        }

        private struct Entry
        {
            public Collider collider;
            public Rigidbody body;
            public Shape shape;
        }

        // ---------------------------------------------------------------- the step

        internal static void Step(float dt)
        {
            if (dt <= 0)
            {
                return;
            }
            List<Rigidbody> bodies = new List<Rigidbody>(), owners = new List<Rigidbody>();
            List<Collider> colliders = new List<Collider>();
            foreach (GameObject root in EngineHost.activeScene.roots.ToArray())
            {
                Gather(root, null, bodies, colliders, owners, -1, QueryTriggerInteraction.Collide);
            }
            foreach (Rigidbody body in bodies)
            {
                body.Integrate(dt, gravityValue);
            }
            List<Entry> entries = new List<Entry>(colliders.Count);
            for (int i = 0; i < colliders.Count; i++)
            {
                if (colliders[i].TryGetShape(out Shape shape))
                {
                    entries.Add(new Entry { collider = colliders[i], body = owners[i], shape = shape });
                }
            }
            List<Pair> pairs = FindPairs(entries);
            Solve(pairs);
            SendMessages(pairs);
        }

        /// <summary>
        /// Collects the enabled colliders of a subtree's active objects, leaving out those outside the layer mask and
        /// ignored triggers. For a step (bodies given) also the active bodies and each collider's nearest body.
        /// </summary>
        private static void Gather(GameObject go, Rigidbody body, List<Rigidbody> bodies, List<Collider> colliders, List<Rigidbody> owners,
            int layerMask, QueryTriggerInteraction triggers)
        {
            if (go.destroyed || !go.activeSelf)
            {
                return;
            }
            if (bodies != null)
            {
                Rigidbody own = go.GetComponent<Rigidbody>();
                if (own != null)
                {
                    body = own;
                    bodies.Add(own);
                    own.stepColliders.Clear();
                }
            }
            if ((layerMask & (1 << go.layer)) != 0)
            {
                foreach (Component component in go.components)
                {
                    if (component is Collider collider && !collider.destroyed && collider.enabled
                        && !(collider.isTrigger && triggers == QueryTriggerInteraction.Ignore))
                    {
                        colliders.Add(collider);
                        if (bodies != null)
                        {
                            owners.Add(body);
                            body?.stepColliders.Add(collider);
                        }
                    }
                }
            }
            List<Transform> children = go.transform.children;
            for (int i = 0; i < children.Count; i++)
            {
                Gather(children[i].gameObject, body, bodies, colliders, owners, layerMask, triggers);
            }
        }

        /// <summary>The colliders a query sees.</summary>
        private static List<Collider> QueryColliders(int layerMask, QueryTriggerInteraction triggers)
        {
            List<Collider> colliders = new List<Collider>();
            foreach (GameObject root in EngineHost.activeScene.roots.ToArray())
            {
                Gather(root, null, null, colliders, null, layerMask, triggers);
            }
            return colliders;
        }

        private static bool IsDynamic(Rigidbody body) { return body != null && !body.isKinematic; }

        private static List<Pair> FindPairs(List<Entry> entries)
        {
            List<Pair> pairs = new List<Pair>();
            List<(Vector3 point, float depth)> points = new List<(Vector3, float)>();
            for (int i = 0; i < entries.Count; i++)
            {
                Entry a = entries[i];
                if (a.body == null)
                {
                    continue;
                }
                for (int j = 0; j < entries.Count; j++)
                {
                    Entry b = entries[j];
                    if (j == i || b.body == a.body || (b.body != null && j < i))
                    {
                        continue;
                    }
                    bool trigger = a.collider.isTrigger || b.collider.isTrigger;
                    if (!trigger && !IsDynamic(a.body) && !IsDynamic(b.body))
                    {
                        continue;
                    }
                    // In a solid pair the first collider is on a dynamic body.
                    bool swap = !trigger && !IsDynamic(a.body);
                    Entry first = swap ? b : a, second = swap ? a : b;
                    if (PhysicsGeometry.Contact(first.shape, second.shape, trigger ? 0 : ContactMargin, points, out Vector3 normal, out float depth)
                        && (!trigger || depth > 0))
                    {
                        pairs.Add(MakePair(first, second, trigger, normal, depth, points));
                    }
                }
            }
            return pairs;
        }

        private static Pair MakePair(Entry a, Entry b, bool trigger, Vector3 normal, float depth, List<(Vector3 point, float depth)> points)
        {
            Pair pair = new Pair
            {
                a = a.collider, b = b.collider, bodyA = a.body, bodyB = b.body, trigger = trigger, normal = normal, depth = depth,
                points = points.ConvertAll(p => p.point).ToArray(), pointDepth = points.ConvertAll(p => p.depth).ToArray(),
                normalImpulse = new float[points.Count], targetSpeed = new float[points.Count], frictionImpulse = new Vector3[points.Count]
            };
            PhysicMaterial ma = a.collider.material, mb = b.collider.material;
            pair.bounce = ((ma != null ? ma.bounciness : 0) + (mb != null ? mb.bounciness : 0)) / 2;
            // Only dynamic friction is used, and both friction and bounciness are always averaged;
            // Unity also applies static friction to resting contacts and honours each material's
            // frictionCombine and bounceCombine, of which Average is only the default.
            pair.friction = ((ma != null ? ma.dynamicFriction : 0.6f) + (mb != null ? mb.dynamicFriction : 0.6f)) / 2;
            pair.relativeVelocity = (a.body != null ? a.body.velocity : Vector3.zero) - (b.body != null ? b.body.velocity : Vector3.zero);
            return pair;
        }

        private static Vector3 VelocityAt(Rigidbody body, Vector3 point) { return body != null ? body.VelocityAt(point) : Vector3.zero; }

        private static float Response(Rigidbody body, Vector3 direction, Vector3 point)
        {
            return IsDynamic(body) ? body.Response(direction, point) : 0;
        }

        private static void ApplyImpulse(Pair pair, Vector3 j, Vector3 point)
        {
            if (IsDynamic(pair.bodyA))
            {
                pair.bodyA.ApplyImpulse(j, point);
            }
            if (IsDynamic(pair.bodyB))
            {
                pair.bodyB.ApplyImpulse(-j, point);
            }
        }

        /// <summary>Pushes the dynamic bodies out along the normals, then removes approaching speed with restitution and friction impulses.</summary>
        private static void Solve(List<Pair> pairs)
        {
            List<Pair> solid = pairs.FindAll(p => !p.trigger && p.depth > 0);
            for (int iteration = 0; iteration < PositionIterations; iteration++)
            {
                foreach (Pair pair in solid)
                {
                    float wa = IsDynamic(pair.bodyA) ? pair.bodyA.inverseMass : 0, wb = IsDynamic(pair.bodyB) ? pair.bodyB.inverseMass : 0;
                    Vector3 moved = (wa > 0 ? pair.bodyA.pushed : Vector3.zero) - (wb > 0 ? pair.bodyB.pushed : Vector3.zero);
                    float remaining = pair.depth - Vector3.Dot(moved, pair.normal);
                    if (remaining <= 0 || wa + wb <= 0)
                    {
                        continue;
                    }
                    if (wa > 0)
                    {
                        pair.bodyA.Push(pair.normal * (remaining * wa / (wa + wb)));
                    }
                    if (wb > 0)
                    {
                        pair.bodyB.Push(-pair.normal * (remaining * wb / (wa + wb)));
                    }
                }
            }
            foreach (Pair pair in solid)
            {
                for (int k = 0; k < pair.points.Length; k++)
                {
                    float speed = Vector3.Dot(VelocityAt(pair.bodyA, pair.points[k]) - VelocityAt(pair.bodyB, pair.points[k]), pair.normal);
                    pair.targetSpeed[k] = speed < -BounceThreshold ? -pair.bounce * speed : 0;
                }
            }
            for (int iteration = 0; iteration < VelocityIterations; iteration++)
            {
                foreach (Pair pair in solid)
                {
                    for (int k = 0; k < pair.points.Length; k++)
                    {
                        SolveContact(pair, k);
                    }
                }
            }
            foreach (Pair pair in solid)
            {
                pair.bodyA?.ApplyConstraints();
                pair.bodyB?.ApplyConstraints();
            }
        }

        private static void SolveContact(Pair pair, int k)
        {
            if (pair.pointDepth[k] <= 0)
            {
                return; // a point of the manifold that hovers does not push
            }
            Vector3 p = pair.points[k], n = pair.normal;
            Vector3 relative = VelocityAt(pair.bodyA, p) - VelocityAt(pair.bodyB, p);
            float mass = Response(pair.bodyA, n, p) + Response(pair.bodyB, n, p);
            if (mass <= 0)
            {
                return;
            }
            float total = Math.Max(0, pair.normalImpulse[k] + (pair.targetSpeed[k] - Vector3.Dot(relative, n)) / mass);
            ApplyImpulse(pair, n * (total - pair.normalImpulse[k]), p);
            pair.normalImpulse[k] = total;

            relative = VelocityAt(pair.bodyA, p) - VelocityAt(pair.bodyB, p);
            Vector3 slide = relative - n * Vector3.Dot(relative, n);
            float slideSpeed = slide.magnitude;
            if (slideSpeed < 1e-7f)
            {
                return;
            }
            Vector3 t = slide / slideSpeed;
            float tangentMass = Response(pair.bodyA, t, p) + Response(pair.bodyB, t, p);
            if (tangentMass <= 0)
            {
                return;
            }
            Vector3 friction = pair.frictionImpulse[k] - t * (slideSpeed / tangentMass);
            float limit = pair.friction * total;
            if (friction.magnitude > limit)
            {
                friction = friction.normalized * limit;
            }
            ApplyImpulse(pair, friction - pair.frictionImpulse[k], p);
            pair.frictionImpulse[k] = friction;
        }

        // ---------------------------------------------------------------- messages

        private static bool Counts(Collider collider)
        {
            return !Object.IsNull(collider) && !Object.IsNull(collider.gameObject) && collider.enabled
                && collider.gameObject.scene != null && collider.gameObject.activeInHierarchy;
        }

        private static (int, int) Key(Collider a, Collider b)
        {
            int x = a.GetInstanceID(), y = b.GetInstanceID();
            return x < y ? (x, y) : (y, x);
        }

        private static void SendMessages(List<Pair> pairs)
        {
            Dictionary<(int, int), Pair> previous = touching;
            touching = new Dictionary<(int, int), Pair>();
            foreach (Pair pair in pairs)
            {
                touching[Key(pair.a, pair.b)] = pair;
            }
            foreach (KeyValuePair<(int, int), Pair> entry in touching)
            {
                string stage = previous.TryGetValue(entry.Key, out Pair old) && old.trigger == entry.Value.trigger ? "Stay" : "Enter";
                Send(entry.Value, stage, false);
            }
            foreach (KeyValuePair<(int, int), Pair> entry in previous)
            {
                if (!touching.ContainsKey(entry.Key))
                {
                    Send(entry.Value, "Exit", true);
                }
            }
        }

        private static void Send(Pair pair, string stage, bool exit)
        {
            if (!Counts(pair.a) || !Counts(pair.b))
            {
                return;
            }
            if (pair.trigger)
            {
                SendBothWays(pair.a, pair.b, "OnTrigger" + stage, pair.b);
                SendBothWays(pair.b, pair.a, "OnTrigger" + stage, pair.a);
                return;
            }
            float total = 0;
            foreach (float j in pair.normalImpulse)
            {
                total += j;
            }
            SendBothWays(pair.a, pair.b, "OnCollision" + stage, MakeCollision(pair, true, exit, total));
            SendBothWays(pair.b, pair.a, "OnCollision" + stage, MakeCollision(pair, false, exit, total));
        }

        private static Collision MakeCollision(Pair pair, bool sideA, bool exit, float impulse)
        {
            Collider self = sideA ? pair.a : pair.b, other = sideA ? pair.b : pair.a;
            Vector3 normal = sideA ? pair.normal : -pair.normal;
            ContactPoint[] contacts = new ContactPoint[exit ? 0 : pair.points.Length];
            for (int k = 0; k < contacts.Length; k++)
            {
                contacts[k] = new ContactPoint { point = pair.points[k], normal = normal, thisCollider = self, otherCollider = other, separation = -pair.pointDepth[k] };
            }
            Vector3 relative = exit ? Vector3.zero : sideA ? -pair.relativeVelocity : pair.relativeVelocity;
            return new Collision { collider = other, contactPoints = contacts, relativeVelocity = relative, impulse = exit ? Vector3.zero : normal * impulse };
        }

        /// <summary>Sends to the collider's GameObject, and to its body's GameObject when that is another one.</summary>
        private static void SendBothWays(Collider self, Collider other, string message, object argument)
        {
            if (!Counts(self) || !Counts(other))
            {
                return;
            }
            GameObject go = self.gameObject;
            EngineHost.SendToObject(go, message, argument);
            Rigidbody body = self.attachedRigidbody;
            if (body != null && body.gameObject != go && Counts(self))
            {
                EngineHost.SendToObject(body.gameObject, message, argument);
            }
        }

        // ---------------------------------------------------------------- queries

        private static bool Cast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask,
            QueryTriggerInteraction triggers)
        {
            hitInfo = default(RaycastHit);
            float length = direction.magnitude;
            if (length < 1e-9f)
            {
                return false;
            }
            direction /= length;
            bool found = false;
            foreach (Collider collider in QueryColliders(layerMask, triggers))
            {
                float reach = found ? hitInfo.distance : maxDistance;
                if (collider.TryGetShape(out Shape shape) && PhysicsGeometry.RayHitsBounds(shape.bounds, origin, direction, radius, reach)
                    && PhysicsGeometry.Cast(shape, origin, direction, radius, reach, out float distance, out Vector3 normal))
                {
                    found = true;
                    hitInfo = new RaycastHit
                    {
                        point = origin + direction * distance - normal * radius, normal = normal, distance = distance, collider = collider
                    };
                }
            }
            return found;
        }

        internal static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            return Cast(ray.origin, 0, ray.direction, out hitInfo, Mathf.Infinity, DefaultRaycastLayers, QueryTriggerInteraction.UseGlobal);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance)
        {
            return Cast(origin, 0, direction, out _, maxDistance, DefaultRaycastLayers, QueryTriggerInteraction.UseGlobal);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo)
        {
            return Cast(origin, 0, direction, out hitInfo, Mathf.Infinity, DefaultRaycastLayers, QueryTriggerInteraction.UseGlobal);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            return Cast(origin, 0, direction, out hitInfo, maxDistance, DefaultRaycastLayers, QueryTriggerInteraction.UseGlobal);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            return Cast(origin, 0, direction, out hitInfo, maxDistance, layerMask, QueryTriggerInteraction.UseGlobal);
        }

        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            return Cast(origin, radius, direction, out hitInfo, maxDistance, layerMask, QueryTriggerInteraction.UseGlobal);
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            List<Collider> found = new List<Collider>();
            foreach (Collider collider in QueryColliders(layerMask, queryTriggerInteraction))
            {
                if (collider.TryGetShape(out Shape shape) && shape.bounds.SqrDistance(position) <= radius * radius
                    && PhysicsGeometry.Distance(shape, position, out _) <= radius)
                {
                    found.Add(collider);
                }
            }
            return found.ToArray();
        }
    }
}
