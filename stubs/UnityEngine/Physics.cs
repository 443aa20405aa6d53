// Stand-in for the Unity engine's physics: rigidbodies moved by their velocity and forces in the
// fixed step, axis-aligned box colliders, raycasts, and trigger and collision messages when two
// colliders begin to overlap. No collision response: bodies pass through each other.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

    public class Rigidbody : Component
    {
        internal Vector3 m_pendingVelocity;

        public Vector3 velocity;
        public float mass = 1f;
        public bool isKinematic;

        public void AddRelativeForce(Vector3 force, ForceMode mode)
        {
            Vector3 world = transform.rotation * force;
            switch (mode)
            {
                case ForceMode.Force: m_pendingVelocity += world * (Time.fixedDeltaTime / mass); break;
                case ForceMode.Acceleration: m_pendingVelocity += world * Time.fixedDeltaTime; break;
                case ForceMode.Impulse: m_pendingVelocity += world / mass; break;
                default: m_pendingVelocity += world; break;
            }
        }

        /// <summary>A push away from the point, falling off linearly to nothing at the radius.</summary>
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius)
        {
            Vector3 away = transform.position - explosionPosition;
            float distance = away.magnitude;
            if (distance > explosionRadius) return;
            m_pendingVelocity += away.normalized * (explosionForce * (1f - distance / explosionRadius) * Time.fixedDeltaTime / mass);
        }
    }

    public class Collider : Component
    {
        bool m_enabled = true;

        public bool enabled { get { return m_enabled; } set { m_enabled = value; } }
        public bool isTrigger;

        public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }

        internal virtual bool Bounds(out Vector3 min, out Vector3 max) { min = max = transform.position; return false; }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        internal override bool Bounds(out Vector3 min, out Vector3 max)
        {
            Vector3 c = transform.position + transform.rotation * center;
            // The box stays axis-aligned at its unscaled size, and only its centre is turned and
            // moved, whereas a Unity BoxCollider turns with its transform and takes its scale.
            min = c - size * 0.5f;
            max = c + size * 0.5f;
            return true;
        }
    }

    public struct ContactPoint
    {
        public Vector3 point;
    }

    public class Collision
    {
        public GameObject gameObject;
        public ContactPoint[] contacts;
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public float distance;
        public Collider collider;
        public Transform transform;
    }

    public static class Physics
    {
        static HashSet<(int, int)> s_touching = new HashSet<(int, int)>();

        internal static void Reset() { s_touching.Clear(); }

        static IEnumerable<Collider> Colliders()
        {
            return Object.FindObjectsOfType<Collider>().Where(c => c.enabled);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo)
        {
            return Raycast(origin, direction, out hitInfo, float.PositiveInfinity);
        }

        /// <summary>Nearest collider the ray enters; one whose box holds the origin is not hit.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default(RaycastHit);
            Vector3 d = direction.normalized;
            float best = maxDistance;
            foreach (Collider c in Colliders())
            {
                if (!c.Bounds(out Vector3 min, out Vector3 max)) continue;
                float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
                if (!Slab(origin.x, d.x, min.x, max.x, ref enter, ref exit) || !Slab(origin.y, d.y, min.y, max.y, ref enter, ref exit)
                    || !Slab(origin.z, d.z, min.z, max.z, ref enter, ref exit) || enter < 0f || enter > exit || enter > best)
                    continue;
                best = enter;
                Rigidbody rb = c.attachedRigidbody;
                hitInfo = new RaycastHit { point = origin + d * enter, distance = enter, collider = c, transform = rb != null ? rb.transform : c.transform };
            }
            return hitInfo.collider != null;
        }

        static bool Slab(float o, float d, float min, float max, ref float enter, ref float exit)
        {
            if (Math.Abs(d) < 1e-8f) return o >= min && o <= max;
            float t1 = (min - o) / d, t2 = (max - o) / d;
            enter = Math.Max(enter, Math.Min(t1, t2));
            exit = Math.Min(exit, Math.Max(t1, t2));
            return true;
        }

        /// <summary>One physics step: forces and velocities move the bodies, then each pair of
        /// colliders that has begun to overlap gets its trigger or collision message.</summary>
        internal static void Step(float dt)
        {
            foreach (Rigidbody rb in Object.FindObjectsOfType<Rigidbody>())
            {
                rb.velocity += rb.m_pendingVelocity;
                rb.m_pendingVelocity = Vector3.zero;
                // No gravity or drag acts in this stub, so a body keeps its velocity between
                // pushes, whereas a Unity rigidbody falls under gravity by default.
                if (!rb.isKinematic) rb.transform.position += rb.velocity * dt;
            }

            Collider[] colliders = Colliders().ToArray();
            var touching = new HashSet<(int, int)>();
            var begun = new List<(Collider, Collider, Vector3)>();
            for (int i = 0; i < colliders.Length; i++)
            {
                Collider a = colliders[i];
                if (!a.Bounds(out Vector3 amin, out Vector3 amax)) continue;
                for (int j = i + 1; j < colliders.Length; j++)
                {
                    Collider b = colliders[j];
                    Rigidbody ra = a.attachedRigidbody, rb = b.attachedRigidbody;
                    if ((ra == null && rb == null) || ra == rb || !b.Bounds(out Vector3 bmin, out Vector3 bmax)) continue;
                    if (amax.x < bmin.x || bmax.x < amin.x || amax.y < bmin.y || bmax.y < amin.y || amax.z < bmin.z || bmax.z < amin.z) continue;
                    var key = (a.GetInstanceID(), b.GetInstanceID());
                    touching.Add(key);
                    if (!s_touching.Contains(key))
                        begun.Add((a, b, new Vector3(Math.Max(amin.x, bmin.x) + Math.Min(amax.x, bmax.x), Math.Max(amin.y, bmin.y) + Math.Min(amax.y, bmax.y), Math.Max(amin.z, bmin.z) + Math.Min(amax.z, bmax.z)) * 0.5f));
                }
            }
            s_touching = touching;

            foreach (var (a, b, point) in begun)
            {
                if (a.isTrigger || b.isTrigger)
                {
                    Notify(a, "OnTriggerEnter", b);
                    Notify(b, "OnTriggerEnter", a);
                }
                else
                {
                    // Sent whatever the isKinematic settings are, whereas Unity sends no collision
                    // messages when neither side is a non-kinematic rigidbody.
                    Notify(a, "OnCollisionEnter", Hit(b, point));
                    Notify(b, "OnCollisionEnter", Hit(a, point));
                }
            }
        }

        static Collision Hit(Collider other, Vector3 point)
        {
            Rigidbody rb = other.attachedRigidbody;
            return new Collision { gameObject = rb != null ? rb.gameObject : other.gameObject, contacts = new[] { new ContactPoint { point = point } } };
        }

        static void Notify(Collider c, string message, object argument)
        {
            if (!c) return;
            EngineHost.SendToObject(c.gameObject, message, argument);
            Rigidbody rb = c.attachedRigidbody;
            if (rb != null && rb.gameObject != c.gameObject) EngineHost.SendToObject(rb.gameObject, message, argument);
        }
    }
}
