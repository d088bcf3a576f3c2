// Stand-in for UnityEngine's physics (the Unity engine is not here): the components. Rigidbody
// keeps velocities, mass properties and queued forces that Physics.Step integrates; the colliders
// turn their settings and transform into world shapes; joints only hold their settings.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode
    {
        Force = 0,
        Impulse = 1,
        VelocityChange = 2,
        Acceleration = 5
    }

    public enum RigidbodyConstraints
    {
        None = 0,
        FreezePositionX = 2,
        FreezePositionY = 4,
        FreezePositionZ = 8,
        FreezeRotationX = 16,
        FreezeRotationY = 32,
        FreezeRotationZ = 64,
        FreezePosition = 14,
        FreezeRotation = 112,
        FreezeAll = 126
    }

    public class PhysicMaterial : Object
    {
        /// <summary>
        /// Internal in this stub, so code outside these stubs cannot set it; Unity's PhysicMaterial
        /// exposes bounciness publicly.
        /// </summary>
        internal float bounciness { get; set; }
        public float dynamicFriction { get; set; } = 0.6f;
    }

    public class Rigidbody : Component
    {
        private Vector3? inertiaOverride;

        // Queued by AddForce/AddTorque until the next step: forces, accelerations, impulses, velocity changes.
        [NonSerialized] private Vector3 force, acceleration, impulse, velocityChange;
        [NonSerialized] private Vector3 torque, angularAcceleration, angularImpulse, angularVelocityChange;
        [NonSerialized] private Vector3? movePosition;
        [NonSerialized] private Quaternion? moveRotation;

        // Mass properties for the current step (body axes, world scale).
        [NonSerialized] internal readonly List<Collider> stepColliders = new List<Collider>();
        [NonSerialized] internal Vector3 comOffset;
        [NonSerialized] internal Vector3 inverseInertia;
        [NonSerialized] internal float inverseMass;
        [NonSerialized] internal Vector3 pushed;

        public Vector3 position { get { return transform.position; } set { transform.position = value; } }

        public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }

        [field: NonSerialized] public Vector3 velocity { get; set; }

        /// <summary>In radians per second.</summary>
        [field: NonSerialized] public Vector3 angularVelocity { get; set; }
        public float mass { get; set; } = 1;
        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;
        public float maxAngularVelocity { get; set; } = 7;
        public bool useGravity { get; set; } = true;
        public bool isKinematic { get; set; }
        public RigidbodyConstraints constraints { get; set; }

        /// <summary>Principal moments of inertia, from the colliders unless set.</summary>
        public Vector3 inertiaTensor
        {
            get
            {
                if (inertiaOverride.HasValue)
                {
                    return inertiaOverride.Value;
                }
                ComputeMassProperties(OwnColliders(), out _, out Vector3 inertia);
                return inertia;
            }
            set { inertiaOverride = value; }
        }

        public Vector3 worldCenterOfMass
        {
            get
            {
                ComputeMassProperties(OwnColliders(), out Vector3 offset, out _);
                return transform.position + transform.rotation * offset;
            }
        }

        public void AddForce(Vector3 force)
        {
            AddForce(force, ForceMode.Force);
        }

        public void AddForce(Vector3 force, ForceMode mode)
        {
            switch (mode)
            {
                case ForceMode.Force: this.force += force; break;
                case ForceMode.Acceleration: acceleration += force; break;
                case ForceMode.Impulse: impulse += force; break;
                default: velocityChange += force; break;
            }
        }

        public void AddTorque(Vector3 torque)
        {
            AddTorque(torque, ForceMode.Force);
        }

        public void AddTorque(Vector3 torque, ForceMode mode)
        {
            switch (mode)
            {
                case ForceMode.Force: this.torque += torque; break;
                case ForceMode.Acceleration: angularAcceleration += torque; break;
                case ForceMode.Impulse: angularImpulse += torque; break;
                default: angularVelocityChange += torque; break;
            }
        }

        public void AddRelativeTorque(Vector3 torque, ForceMode mode)
        {
            AddTorque(transform.rotation * torque, mode);
        }

        public void AddForceAtPosition(Vector3 force, Vector3 position)
        {
            AddForceAtPosition(force, position, ForceMode.Force);
        }

        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode)
        {
            AddForce(force, mode);
            AddTorque(Vector3.Cross(position - worldCenterOfMass, force), mode);
        }

        public Vector3 GetPointVelocity(Vector3 worldPoint) { return velocity + Vector3.Cross(angularVelocity, worldPoint - worldCenterOfMass); }

        /// <summary>Kinematic: moves there at the next step, with the velocity that takes; dynamic: sets the position.</summary>
        public void MovePosition(Vector3 position)
        {
            if (isKinematic)
            {
                movePosition = position;
            }
            else
            {
                transform.position = position;
            }
        }

        public void MoveRotation(Quaternion rot)
        {
            if (isKinematic)
            {
                moveRotation = rot;
            }
            else
            {
                transform.rotation = rot;
            }
        }

        /// <summary>
        /// Always false in this stub, so no body ever reports sleeping; in Unity a rigidbody that
        /// comes to rest falls asleep, and IsSleeping then returns true.
        /// </summary>
        public bool IsSleeping() { return false; }

        /// <summary>
        /// Empty in this stub, since no body sleeps here; in Unity WakeUp forces a sleeping
        /// rigidbody awake.
        /// </summary>
        public void WakeUp()
        {
        }

        private List<Collider> OwnColliders()
        {
            List<Collider> own = new List<Collider>();
            foreach (Collider collider in GetComponentsInChildren<Collider>())
            {
                if (collider.enabled && collider.attachedRigidbody == this)
                {
                    own.Add(collider);
                }
            }
            return own;
        }

        /// <summary>Center of mass (offset in body axes) and principal inertia from the solid colliders, mass shared by volume.</summary>
        private void ComputeMassProperties(List<Collider> colliders, out Vector3 offset, out Vector3 inertia)
        {
            Quaternion toBody = Quaternion.Inverse(transform.rotation);
            Vector3 bodyPosition = transform.position;
            List<(Shape shape, float volume)> parts = new List<(Shape, float)>();
            float totalVolume = 0;
            offset = Vector3.zero;
            foreach (Collider collider in colliders)
            {
                if (!collider.isTrigger && collider.TryGetShape(out Shape shape))
                {
                    float volume = shape.kind == ShapeKind.Box ? 8 * shape.half.x * shape.half.y * shape.half.z
                        : Mathf.PI * shape.radius * shape.radius * ((shape.b - shape.a).magnitude + 4f / 3f * shape.radius);
                    volume = Math.Max(volume, 1e-9f);
                    parts.Add((shape, volume));
                    totalVolume += volume;
                    offset += toBody * (shape.center - bodyPosition) * volume;
                }
            }
            if (parts.Count == 0)
            {
                inertia = Vector3.one * (Math.Max(mass, 1e-7f) / 6);
                return;
            }
            offset /= totalVolume;
            inertia = Vector3.zero;
            foreach ((Shape shape, float volume) in parts)
            {
                float m = Math.Max(mass, 1e-7f) * volume / totalVolume;
                Vector3 moments;
                Quaternion frame = toBody * shape.rotation;
                if (shape.kind == ShapeKind.Box)
                {
                    Vector3 s = shape.half * 2;
                    moments = new Vector3(s.y * s.y + s.z * s.z, s.x * s.x + s.z * s.z, s.x * s.x + s.y * s.y) * (m / 12);
                }
                else
                {
                    // A capsule as a cylinder of its full length along local y; a sphere has no length.
                    float r = shape.radius, length = (shape.b - shape.a).magnitude + 2 * r;
                    float across = length > 2 * r + 1e-6f ? m * (3 * r * r + length * length) / 12 : 0.4f * m * r * r;
                    moments = new Vector3(across, length > 2 * r + 1e-6f ? m * r * r / 2 : across, across);
                    frame = toBody * Quaternion.FromToRotation(Vector3.up, (shape.b - shape.a).sqrMagnitude > 1e-12f ? shape.b - shape.a : Vector3.up);
                }
                Vector3 d = toBody * (shape.center - bodyPosition) - offset;
                for (int i = 0; i < 3; i++)
                {
                    float sum = 0;
                    for (int k = 0; k < 3; k++)
                    {
                        float e = (frame * Shape.Axis(k))[i];
                        sum += e * e * moments[k];
                    }
                    inertia[i] += sum + m * (d.sqrMagnitude - d[i] * d[i]);
                }
            }
        }

        /// <summary>Prepares a step: kinematic bodies take their queued moves, dynamic ones integrate forces, gravity, drag and velocity.</summary>
        internal void Integrate(float dt, Vector3 gravityNow)
        {
            ComputeMassProperties(stepColliders, out comOffset, out Vector3 inertia);
            if (inertiaOverride.HasValue)
            {
                inertia = inertiaOverride.Value;
            }
            pushed = Vector3.zero;
            if (isKinematic)
            {
                inverseMass = 0;
                inverseInertia = Vector3.zero;
                velocity = movePosition.HasValue ? (movePosition.Value - transform.position) / dt : Vector3.zero;
                angularVelocity = Vector3.zero;
                if (movePosition.HasValue)
                {
                    transform.position = movePosition.Value;
                }
                if (moveRotation.HasValue)
                {
                    (Quaternion.Normalize(moveRotation.Value) * Quaternion.Inverse(transform.rotation)).ToAngleAxis(out float angle, out Vector3 axis);
                    angularVelocity = axis * ((angle > 180 ? angle - 360 : angle) * Mathf.Deg2Rad / dt);
                    transform.rotation = moveRotation.Value;
                }
            }
            else
            {
                inverseMass = 1 / Math.Max(mass, 1e-7f);
                inverseInertia = new Vector3(Inverse(inertia.x), Inverse(inertia.y), Inverse(inertia.z));
                velocity += (force * inverseMass + acceleration + (useGravity ? gravityNow : Vector3.zero)) * dt + impulse * inverseMass + velocityChange;
                angularVelocity += (InverseInertiaTimes(torque) + angularAcceleration) * dt + InverseInertiaTimes(angularImpulse) + angularVelocityChange;
                velocity *= 1 / (1 + drag * dt);
                angularVelocity *= 1 / (1 + angularDrag * dt);
                ApplyConstraints();
                Vector3 center = worldCenter + velocity * dt;
                float speed = angularVelocity.magnitude;
                if (speed > 1e-9f)
                {
                    transform.rotation = Quaternion.AngleAxis(speed * dt * Mathf.Rad2Deg, angularVelocity / speed) * transform.rotation;
                }
                transform.position = center - transform.rotation * comOffset;
            }
            movePosition = null;
            moveRotation = null;
            force = acceleration = impulse = velocityChange = Vector3.zero;
            torque = angularAcceleration = angularImpulse = angularVelocityChange = Vector3.zero;
        }

        private static float Inverse(float value) { return value > 1e-12f ? 1 / value : 0; }

        /// <summary>Zeroes frozen velocity components (world axes) and clamps the spin.</summary>
        internal void ApplyConstraints()
        {
            if (angularVelocity.magnitude > maxAngularVelocity)
            {
                angularVelocity = angularVelocity.normalized * maxAngularVelocity;
            }
            velocity = Mask(velocity, (int)RigidbodyConstraints.FreezePositionX);
            angularVelocity = Mask(angularVelocity, (int)RigidbodyConstraints.FreezeRotationX);
        }

        private Vector3 Mask(Vector3 v, int firstFlag)
        {
            int flags = (int)constraints;
            return new Vector3((flags & firstFlag) != 0 ? 0 : v.x, (flags & firstFlag * 2) != 0 ? 0 : v.y, (flags & firstFlag * 4) != 0 ? 0 : v.z);
        }

        internal Vector3 worldCenter { get { return transform.position + transform.rotation * comOffset; } }

        /// <summary>World inverse inertia times a vector, frozen rotation axes removed.</summary>
        internal Vector3 InverseInertiaTimes(Vector3 v)
        {
            Quaternion r = transform.rotation;
            return Mask(r * Vector3.Scale(inverseInertia, Quaternion.Inverse(r) * v), (int)RigidbodyConstraints.FreezeRotationX);
        }

        internal Vector3 VelocityAt(Vector3 point) { return velocity + Vector3.Cross(angularVelocity, point - worldCenter); }

        /// <summary>How much the velocity at a point along a direction changes per unit impulse there.</summary>
        internal float Response(Vector3 direction, Vector3 point)
        {
            Vector3 r = point - worldCenter;
            return Vector3.Dot(direction, Mask(direction, (int)RigidbodyConstraints.FreezePositionX) * inverseMass + Vector3.Cross(InverseInertiaTimes(Vector3.Cross(r, direction)), r));
        }

        internal void ApplyImpulse(Vector3 j, Vector3 point)
        {
            velocity += Mask(j, (int)RigidbodyConstraints.FreezePositionX) * inverseMass;
            angularVelocity += InverseInertiaTimes(Vector3.Cross(point - worldCenter, j));
        }

        internal void Push(Vector3 offset)
        {
            offset = Mask(offset, (int)RigidbodyConstraints.FreezePositionX);
            transform.position += offset;
            pushed += offset;
        }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public PhysicMaterial material { get; set; }

        public Rigidbody attachedRigidbody { get { return owner == null ? null : GetComponentInParent<Rigidbody>(); } }

        public Bounds bounds { get { return TryGetShape(out Shape shape) ? shape.bounds : new Bounds(transform.position, Vector3.zero); } }

        /// <summary>The collider's world shape; false when it has none (a mesh collider without a mesh).</summary>
        internal virtual bool TryGetShape(out Shape shape)
        {
            shape = default(Shape);
            return false;
        }

        /// <summary>World position, rotation and lossy scale, composed up the parents without matrices.</summary>
        internal void WorldPose(out Vector3 position, out Quaternion rotation, out Vector3 scale)
        {
            Transform t = transform;
            position = t.localPosition;
            rotation = t.localRotation;
            scale = t.localScale;
            for (Transform p = t.parentTransform; !ReferenceEquals(p, null); p = p.parentTransform)
            {
                Quaternion parentRotation = p.localRotation;
                Vector3 parentScale = p.localScale;
                position = p.localPosition + parentRotation * Vector3.Scale(parentScale, position);
                rotation = parentRotation * rotation;
                scale = Vector3.Scale(parentScale, scale);
            }
        }

        internal Shape BoxShape(Vector3 center, Vector3 size)
        {
            WorldPose(out Vector3 position, out Quaternion rotation, out Vector3 scale);
            Vector3 half = Vector3.Scale(size, scale) * 0.5f;
            return Shape.Box(position + rotation * Vector3.Scale(scale, center), rotation, new Vector3(Math.Abs(half.x), Math.Abs(half.y), Math.Abs(half.z)));
        }

        internal Shape SphereShape(Vector3 center, float radius)
        {
            WorldPose(out Vector3 position, out Quaternion rotation, out Vector3 scale);
            Vector3 p = position + rotation * Vector3.Scale(scale, center);
            return Shape.Round(p, p, radius * Math.Max(Math.Abs(scale.x), Math.Max(Math.Abs(scale.y), Math.Abs(scale.z))));
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;

        internal override bool TryGetShape(out Shape shape)
        {
            shape = SphereShape(center, radius);
            return true;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        internal override bool TryGetShape(out Shape shape)
        {
            shape = BoxShape(center, size);
            return true;
        }
    }

    public class CapsuleCollider : Collider
    {
        /// <summary>
        /// center, radius and direction are internal in this stub, so code outside it sees only
        /// height; Unity's CapsuleCollider exposes all four publicly.
        /// </summary>
        internal Vector3 center { get; set; }
        internal float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2;

        /// <summary>The axis of the capsule: 0 = X, 1 = Y, 2 = Z.</summary>
        internal int direction { get; set; } = 1;

        internal override bool TryGetShape(out Shape shape)
        {
            int axis = Mathf.Clamp(direction, 0, 2);
            WorldPose(out Vector3 position, out Quaternion rotation, out Vector3 scale);
            float along = Math.Abs(scale[axis]);
            float across = Math.Max(Math.Abs(scale[(axis + 1) % 3]), Math.Abs(scale[(axis + 2) % 3]));
            float r = radius * across;
            float halfSegment = Math.Max(0, height * along / 2 - r);
            Vector3 p = position + rotation * Vector3.Scale(scale, center);
            Vector3 dir = rotation * Shape.Axis(axis);
            shape = Shape.Round(p - dir * halfSegment, p + dir * halfSegment, r);
            return true;
        }
    }

    /// <summary>Collides as the oriented box of its mesh's bounds (of its vertices when the bounds are empty).</summary>
    public class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }

        internal override bool TryGetShape(out Shape shape)
        {
            if (sharedMesh == null)
            {
                shape = default(Shape);
                return false;
            }
            Bounds box = sharedMesh.bounds;
            if (box.size == Vector3.zero && sharedMesh.vertices.Length > 0)
            {
                box = new Bounds(sharedMesh.vertices[0], Vector3.zero);
                foreach (Vector3 vertex in sharedMesh.vertices)
                {
                    box.Encapsulate(vertex);
                }
            }
            shape = BoxShape(box.center, box.size);
            return true;
        }
    }

    /// <summary>Collides as a sphere of its radius; the torques are only held.</summary>
    public class WheelCollider : Collider
    {
        /// <summary>
        /// Internal in this stub; Unity's WheelCollider exposes radius publicly.
        /// </summary>
        internal float radius { get; set; } = 0.5f;
        public float motorTorque { get; set; }

        internal override bool TryGetShape(out Shape shape)
        {
            shape = SphereShape(Vector3.zero, radius);
            return true;
        }
    }

    [Serializable]
    public struct SoftJointLimit
    {
        public float limit { get; set; }
    }

    /// <summary>Holds its settings only; nothing is constrained.</summary>
    public class Joint : Component
    {
        public Rigidbody connectedBody { get; set; }
        public Vector3 anchor { get; set; }
    }

    public class FixedJoint : Joint
    {
    }

    public class CharacterJoint : Joint
    {
        public SoftJointLimit swing1Limit { get; set; }
        public SoftJointLimit swing2Limit { get; set; }
    }
}
