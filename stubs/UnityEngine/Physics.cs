// A plain stand-in for Unity's engine: colliders, raycasts, rigidbodies, the character controller
// and nav agents. No gravity and no contact response; OnCollisionEnter is sent on first overlap.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Ray
    {
        Vector3 dir;
        public Vector3 origin;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            dir = direction.normalized;
        }

        public Vector3 direction
        {
            get { return dir; }
            set { dir = value.normalized; }
        }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
    }

    /// <summary>A collider is a sphere or an axis-aligned box in world space.</summary>
    public abstract class Collider : Behaviour
    {
        public Vector3 center;

        internal Vector3 worldCenter
        {
            get { return transform.position + transform.rotation * Vector3.Scale(center, transform.lossyScale); }
        }

        internal float Scale
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
            }
        }

        /// <summary>Half extents for a box, or zero with a radius for a sphere.</summary>
        internal abstract Vector3 Extents(out float radius);

        /// <summary>Distance along the ray to the surface, or -1; a ray starting inside misses.</summary>
        internal float Hit(Vector3 origin, Vector3 dir)
        {
            float radius;
            Vector3 half = Extents(out radius);
            Vector3 c = worldCenter;
            if (radius > 0f)
            {
                Vector3 oc = origin - c;
                float b = Vector3.Dot(oc, dir), cc = Vector3.Dot(oc, oc) - radius * radius;
                float disc = b * b - cc;
                if (cc <= 0f || disc < 0f) return -1f;
                float t = -b - (float)Math.Sqrt(disc);
                return t >= 0f ? t : -1f;
            }
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                float o = i == 0 ? origin.x - c.x : i == 1 ? origin.y - c.y : origin.z - c.z;
                float d = i == 0 ? dir.x : i == 1 ? dir.y : dir.z;
                float h = i == 0 ? half.x : i == 1 ? half.y : half.z;
                if (Math.Abs(d) < 1e-9f)
                {
                    if (o < -h || o > h) return -1f;
                    continue;
                }
                float t1 = (-h - o) / d, t2 = (h - o) / d;
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            return near <= far && near > 0f ? near : -1f;
        }

        internal bool Overlaps(Collider other)
        {
            float ra, rb;
            Vector3 ha = Extents(out ra), hb = other.Extents(out rb);
            Vector3 a = worldCenter, b = other.worldCenter;
            if (ra > 0f && rb > 0f) return Vector3.Distance(a, b) < ra + rb;
            if (ra > 0f) return SphereBox(a, ra, b, hb);
            if (rb > 0f) return SphereBox(b, rb, a, ha);
            return Math.Abs(a.x - b.x) < ha.x + hb.x && Math.Abs(a.y - b.y) < ha.y + hb.y && Math.Abs(a.z - b.z) < ha.z + hb.z;
        }

        static bool SphereBox(Vector3 s, float r, Vector3 c, Vector3 h)
        {
            Vector3 nearest = new Vector3(Mathf.Clamp(s.x, c.x - h.x, c.x + h.x), Mathf.Clamp(s.y, c.y - h.y, c.y + h.y), Mathf.Clamp(s.z, c.z - h.z, c.z + h.z));
            return Vector3.Distance(s, nearest) < r;
        }
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;

        internal override Vector3 Extents(out float r)
        {
            r = radius * Scale;
            return Vector3.zero;
        }
    }

    /// <summary>Treated as a sphere of its radius.</summary>
    public class CapsuleCollider : Collider
    {
        public float radius = 0.5f;

        /// <summary>
        /// Height and direction are ignored here, unlike Unity's capsule.
        /// </summary>
        internal override Vector3 Extents(out float r)
        {
            r = radius * Scale;
            return Vector3.zero;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;

        internal override Vector3 Extents(out float r)
        {
            r = 0f;
            // The extents ignore the object's rotation, while Unity's box collider turns with its
            // transform.
            Vector3 s = Vector3.Scale(size, transform.lossyScale);
            return new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)) / 2f;
        }
    }

    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public float mass = 1f;
        public float drag;

        public Vector3 position
        {
            get { return transform.position; }
            set { transform.position = value; }
        }

        public Quaternion rotation
        {
            get { return transform.rotation; }
            set { transform.rotation = value; }
        }

        /// <summary>
        /// Both moves take effect at once. Unity applies MovePosition and MoveRotation during the
        /// next physics step.
        /// </summary>
        public void MovePosition(Vector3 position) { transform.position = position; }
        public void MoveRotation(Quaternion rot) { transform.rotation = rot; }
        public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }

        /// <summary>Force and Acceleration act over one physics step; Impulse and VelocityChange at once.</summary>
        public void AddForce(Vector3 force, ForceMode mode)
        {
            // Velocity changes at the call itself, not at the next physics step as in Unity.
            float step = mode == ForceMode.Force || mode == ForceMode.Acceleration ? Time.fixedDeltaTime : 1f;
            float perMass = mode == ForceMode.Force || mode == ForceMode.Impulse ? 1f / mass : 1f;
            velocity += force * step * perMass;
        }
    }

    public class CharacterController : Behaviour
    {
        /// <summary>
        /// The motion is applied with no collision test and nothing is returned. Unity stops the
        /// controller at colliders and returns CollisionFlags.
        /// </summary>
        public void Move(Vector3 motion)
        {
            if (enabled) transform.position += motion;
        }
    }

    /// <summary>Walks its object straight toward the destination while resumed.</summary>
    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        Vector3 target;
        bool hasTarget, stopped;

        public Vector3 destination
        {
            get { return hasTarget ? target : transform.position; }
            set
            {
                target = value;
                hasTarget = true;
            }
        }

        /// <summary>The straight-line distance left, 0 with no destination.</summary>
        public float remainingDistance
        {
            get { return hasTarget ? Vector3.Distance(transform.position, target) : 0f; }
        }

        public void Stop() { stopped = true; }
        public void Resume() { stopped = false; }

        internal static void Walk()
        {
            foreach (NavMeshAgent agent in Resources.FindObjectsOfTypeAll<NavMeshAgent>())
            {
                if (!agent.isActiveAndEnabled || agent.stopped || !agent.hasTarget) continue;
                Vector3 to = agent.target - agent.transform.position;
                float step = agent.speed * Time.deltaTime;
                if (to.magnitude <= step)
                {
                    agent.transform.position = agent.target;
                    continue;
                }
                agent.transform.position += to.normalized * step;
                Vector3 flat = new Vector3(to.x, 0f, to.z);
                // The agent faces its heading at once, while Unity turns it at a limited angular
                // speed.
                if (flat != Vector3.zero) agent.transform.rotation = Quaternion.LookRotation(flat);
            }
        }
    }

    public static class Physics
    {
        static readonly HashSet<KeyValuePair<Collider, Collider>> touching = new HashSet<KeyValuePair<Collider, Collider>>();

        static List<Collider> Colliders()
        {
            return new List<Collider>(Resources.FindObjectsOfTypeAll<Collider>()).FindAll(c => c.isActiveAndEnabled);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo)
        {
            return Raycast(origin, direction, out hitInfo, Mathf.Infinity);
        }

        /// <summary>The nearest enabled collider of an active object within the distance; the first made wins a tie.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            Vector3 dir = direction.normalized;
            if (dir == Vector3.zero) return false;
            float best = maxDistance;
            foreach (Collider c in Colliders())
            {
                if (c.gameObject.layer == 2) continue;
                float t = c.Hit(origin, dir);
                if (t < 0f || t > best || (t == best && hitInfo.collider != null)) continue;
                best = t;
                hitInfo = new RaycastHit { collider = c };
            }
            return hitInfo.collider != null;
        }

        /// <summary>One physics step: bodies move by their velocity, then new overlaps are sent.</summary>
        internal static void Step()
        {
            foreach (Rigidbody body in Resources.FindObjectsOfTypeAll<Rigidbody>())
            {
                if (!body.gameObject.activeInHierarchy) continue;
                body.velocity *= Math.Max(0f, 1f - body.drag * Time.fixedDeltaTime);
                body.transform.position += body.velocity * Time.fixedDeltaTime;
            }
            List<Collider> all = Colliders();
            HashSet<KeyValuePair<Collider, Collider>> now = new HashSet<KeyValuePair<Collider, Collider>>();
            foreach (Collider a in all)
            {
                List<Component> scripts = a.gameObject.components.FindAll(c => c is MonoBehaviour);
                if (scripts.Count == 0) continue;
                foreach (Collider b in all)
                {
                    if (b.gameObject == a.gameObject || !a.Overlaps(b)) continue;
                    KeyValuePair<Collider, Collider> pair = new KeyValuePair<Collider, Collider>(a, b);
                    now.Add(pair);
                    if (touching.Contains(pair)) continue;
                    // The message needs no Rigidbody here, and no stay or exit messages follow.
                    // Unity sends OnCollisionEnter only when a non-kinematic Rigidbody is
                    // involved, and also sends OnCollisionStay and OnCollisionExit.
                    foreach (MonoBehaviour s in scripts)
                        if (s.isActiveAndEnabled && !s.destroyed) Engine.Call(s, "OnCollisionEnter");
                }
            }
            touching.Clear();
            touching.UnionWith(now);
        }
    }
}
