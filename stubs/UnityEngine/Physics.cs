// Stand-in for the game engine's physics: box colliders, ray and line casts by layer mask,
// trigger and collision messages, and rigid bodies that keep and integrate their velocities.
// No gravity and no contact solving.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class PhysicMaterial : Object { }

    public class Collider : Component
    {
        bool _enabled = true;
        public bool enabled { get => _enabled; set => _enabled = value; }
        public bool isTrigger;
        public PhysicMaterial sharedMaterial;
        internal virtual Vector3 Center => Vector3.zero;
        internal virtual Vector3 Size => Vector3.zero;
        internal bool Live => _enabled && !destroyed && gameObject.activeInHierarchy;

        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    var rb = t.gameObject.GetComponent<Rigidbody>();
                    if (rb != null) return rb;
                }
                return null;
            }
        }

        /// <summary>Ray against the oriented box; false when the ray starts inside it.</summary>
        internal bool Cast(Vector3 origin, Vector3 dir, out float distance, out Vector3 normal)
        {
            distance = 0; normal = Vector3.zero;
            Vector3 o = transform.InverseTransformPoint(origin) - Center;
            Vector3 d = transform.InverseTransformPoint(origin + dir) - Center - o;
            Vector3 half = Size / 2;
            float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
            int axis = -1;
            for (int i = 0; i < 3; i++)
            {
                float oi = i == 0 ? o.x : i == 1 ? o.y : o.z, di = i == 0 ? d.x : i == 1 ? d.y : d.z, hi = i == 0 ? half.x : i == 1 ? half.y : half.z;
                if (Math.Abs(di) < 1e-9f) { if (oi < -hi || oi > hi) return false; continue; }
                float t1 = (-hi - oi) / di, t2 = (hi - oi) / di;
                if (t1 > t2) (t1, t2) = (t2, t1);
                if (t1 > tMin) { tMin = t1; axis = i; }
                tMax = Math.Min(tMax, t2);
            }
            if (tMin > tMax || tMin < 0 || axis < 0) return false;
            distance = tMin;
            Vector3 local = axis == 0 ? Vector3.right : axis == 1 ? Vector3.up : Vector3.forward;
            float sign = (axis == 0 ? d.x : axis == 1 ? d.y : d.z) > 0 ? -1 : 1;
            normal = transform.TransformDirection(local * sign).normalized;
            return true;
        }

        internal (Vector3 min, Vector3 max) WorldBounds()
        {
            Vector3 min = Vector3.one * float.MaxValue, max = Vector3.one * float.MinValue;
            for (int i = 0; i < 8; i++)
            {
                var corner = new Vector3((i & 1) == 0 ? -0.5f : 0.5f, (i & 2) == 0 ? -0.5f : 0.5f, (i & 4) == 0 ? -0.5f : 0.5f);
                Vector3 w = transform.TransformPoint(Center + Vector3.Scale(corner, Size));
                min = new Vector3(Math.Min(min.x, w.x), Math.Min(min.y, w.y), Math.Min(min.z, w.z));
                max = new Vector3(Math.Max(max.x, w.x), Math.Max(max.y, w.y), Math.Max(max.z, w.z));
            }
            return (min, max);
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        internal override Vector3 Center => center;
        internal override Vector3 Size => size;
    }

    /// <summary>Collides as the box of its mesh's bounds.</summary>
    public class MeshCollider : Collider
    {
        public Mesh sharedMesh;
        internal override Vector3 Center => sharedMesh == null ? Vector3.zero : sharedMesh.bounds.center;
        internal override Vector3 Size => sharedMesh == null ? Vector3.zero : sharedMesh.bounds.size;
    }

    public struct RaycastHit
    {
        public Vector3 point, normal;
        public float distance;
        public Collider collider;
    }

    public class Collision
    {
        public Vector3 relativeVelocity;
        public Collider collider;
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        internal static readonly HashSet<(Collider, Collider)> contacts = new HashSet<(Collider, Collider)>();
        static readonly HashSet<(int, int)> ignored = new HashSet<(int, int)>();

        /// <summary>The layer collision matrix: pairs of layers whose colliders pass through each other.</summary>
        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            if (ignore) { ignored.Add((layer1, layer2)); ignored.Add((layer2, layer1)); }
            else { ignored.Remove((layer1, layer2)); ignored.Remove((layer2, layer1)); }
        }

        static bool Cast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance, int mask)
        {
            hit = default;
            direction = direction.normalized;
            float best = maxDistance;
            bool found = false;
            foreach (Collider c in Engine.colliders.ToList())
            {
                if (!c.Live || (mask & (1 << c.gameObject.layer)) == 0) continue;
                if (c.Cast(origin, direction, out float d, out Vector3 n) && d <= best)
                {
                    best = d; found = true;
                    hit = new RaycastHit { point = origin + direction * d, normal = n, distance = d, collider = c };
                }
            }
            return found;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance) => Cast(origin, direction, out _, maxDistance, DefaultRaycastLayers);
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask) => Cast(origin, direction, out _, maxDistance, layerMask);
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance, int layerMask) => Cast(origin, direction, out hit, maxDistance, layerMask);
        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance) => Cast(ray.origin, ray.direction, out hit, maxDistance, DefaultRaycastLayers);
        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance, int layerMask) => Cast(ray.origin, ray.direction, out hit, maxDistance, layerMask);
        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hit, int layerMask) => Cast(start, end - start, out hit, (end - start).magnitude, layerMask);

        /// <summary>Moves the bodies by their velocities, then sends enter, stay and exit messages for overlaps that changed.</summary>
        internal static void Step(float dt)
        {
            foreach (Rigidbody rb in Engine.objects.ToList().Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<Rigidbody>()).ToList())
                rb.Integrate(dt);
            var live = Engine.colliders.Where(c => c.Live).ToList();
            var now = new HashSet<(Collider, Collider)>();
            foreach (Collider a in live)
            {
                Rigidbody ra = a.attachedRigidbody;
                if (ra == null) continue;
                var (amin, amax) = a.WorldBounds();
                foreach (Collider b in live)
                {
                    if (a == b || b.attachedRigidbody == ra || ignored.Contains((a.gameObject.layer, b.gameObject.layer))) continue;
                    if (b.attachedRigidbody != null && now.Contains((b, a))) continue;
                    var (bmin, bmax) = b.WorldBounds();
                    if (amin.x <= bmax.x && amax.x >= bmin.x && amin.y <= bmax.y && amax.y >= bmin.y && amin.z <= bmax.z && amax.z >= bmin.z)
                        now.Add((a, b));
                }
            }
            foreach (var pair in now)
                Send(pair, contacts.Contains(pair) ? "Stay" : "Enter");
            foreach (var pair in contacts.ToList())
                if (!now.Contains(pair)) Send(pair, "Exit");
            contacts.Clear();
            contacts.UnionWith(now);
        }

        static void Send((Collider a, Collider b) pair, string phase)
        {
            bool trigger = pair.a.isTrigger || pair.b.isTrigger;
            // OnTriggerStay is never sent in this stub, unlike Unity, which sends it on every
            // physics step while a trigger overlaps.
            if (trigger && phase == "Stay") return;
            Vector3 va = pair.a.attachedRigidbody?.velocity ?? Vector3.zero, vb = pair.b.attachedRigidbody?.velocity ?? Vector3.zero;
            void To(Collider self, Collider other, Vector3 rel)
            {
                object arg = trigger ? other : new Collision { collider = other, relativeVelocity = rel };
                var targets = new List<GameObject> { self.gameObject };
                Rigidbody rb = self.attachedRigidbody;
                if (rb != null && rb.gameObject != self.gameObject) targets.Add(rb.gameObject);
                foreach (GameObject go in targets)
                    foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().ToList())
                        if (!mb.destroyed) mb.SendMessageTo((trigger ? "OnTrigger" : "OnCollision") + phase, arg);
            }
            To(pair.a, pair.b, va - vb);
            To(pair.b, pair.a, vb - va);
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity, angularVelocity, centerOfMass;
        public float mass = 1;
        public float maxAngularVelocity = 7;
        public bool isKinematic;
        /// <summary>
        /// interpolation is only stored in this stub and changes nothing, unlike Unity, which uses
        /// it to smooth the drawn pose between physics steps.
        /// </summary>
        public RigidbodyInterpolation interpolation;

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic) return;
            // Any mode other than Force adds the vector straight to velocity in this stub, so
            // Impulse ignores mass and Acceleration ignores the step length, unlike Unity.
            velocity += mode == ForceMode.Force ? force / mass * Time.fixedDeltaTime : force;
        }
        public void AddRelativeForce(Vector3 force, ForceMode mode = ForceMode.Force) => AddForce(transform.TransformDirection(force), mode);
        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic) return;
            // Force mode adds torque times the step with no inertia tensor in this stub, unlike
            // Unity, which divides by the body's inertia; every other mode adds the torque
            // unchanged.
            angularVelocity += mode == ForceMode.Force ? torque * Time.fixedDeltaTime : torque;
            if (angularVelocity.magnitude > maxAngularVelocity) angularVelocity = angularVelocity.normalized * maxAngularVelocity;
        }
        public void AddRelativeTorque(Vector3 torque, ForceMode mode = ForceMode.Force) => AddTorque(transform.TransformDirection(torque), mode);

        internal void Integrate(float dt)
        {
            if (isKinematic || destroyed) return;
            transform.position += velocity * dt;
            float speed = angularVelocity.magnitude;
            if (speed > 1e-6f)
            {
                Vector3 axis = angularVelocity / speed;
                float h = speed * dt / 2, s = (float)Math.Sin(h);
                transform.rotation = new Quaternion(axis.x * s, axis.y * s, axis.z * s, (float)Math.Cos(h)) * transform.rotation;
            }
        }
    }

    public class ConfigurableJoint : Component
    {
        /// <summary>
        /// Setting targetRotation moves nothing in this stub, unlike Unity, where the joint's
        /// angular drives turn the body toward it.
        /// </summary>
        public Quaternion targetRotation = Quaternion.identity;
    }

    /// <summary>A wheel that keeps the torques and steering set on it; its pose turns with the steering.</summary>
    public class WheelCollider : Collider
    {
        public float motorTorque, brakeTorque, steerAngle;
        /// <summary>
        /// The pose in this stub is the collider's own transform turned by the steering, with no
        /// suspension travel or wheel spin as Unity adds, and motorTorque and brakeTorque move
        /// nothing.
        /// </summary>
        public void GetWorldPose(out Vector3 pos, out Quaternion quat)
        {
            pos = transform.position;
            quat = transform.rotation * Quaternion.Euler(0, steerAngle, 0);
        }
    }
}
