// Stand-in for the engine's physics and navigation, plain: sphere, box and capsule colliders as
// simple shapes in world space (boxes are not rotated), trigger and collision messages between
// overlapping colliders, overlap and ray queries, rigid bodies with gravity and a flat ground at
// y = 0, and NavMeshAgent walking straight to its destination.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

    public abstract class Collider : Behaviour
    {
        public bool isTrigger;
        public Vector3 center;

        public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }

        internal float Scale { get { Vector3 s = transform.lossyScale; return Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z))); } }

        internal Vector3 WorldCenter { get { return transform.TransformPoint(center); } }

        // The shape is a set of core points with a radius around them, or (for boxes) a box.
        internal abstract Vector3[] Core { get; }

        internal abstract float Radius { get; }

        internal virtual float Bound { get { return Radius; } }

        internal virtual float Distance(Vector3 point)
        {
            float best = float.MaxValue;
            foreach (Vector3 c in Core) best = Mathf.Min(best, (point - c).magnitude);
            return best - Radius;
        }

        internal virtual float Cast(Ray ray)
        {
            float best = float.MaxValue;
            foreach (Vector3 c in Core)
            {
                Vector3 offset = ray.origin - c;
                float b = Vector3.Dot(offset, ray.direction);
                float d = b * b - (offset.sqrMagnitude - Radius * Radius);
                if (d < 0) continue;
                float t = -b - Mathf.Sqrt(d);
                if (t < 0) t = -b + Mathf.Sqrt(d);
                if (t >= 0) best = Mathf.Min(best, t);
            }
            return best;
        }

        internal bool Overlaps(Collider other)
        {
            if ((WorldCenter - other.WorldCenter).magnitude > Bound + other.Bound) return false;
            if (other is BoxCollider && !(this is BoxCollider)) return other.Overlaps(this);
            foreach (Vector3 point in other.Core)
            {
                if (Distance(point) <= other.Radius) return true;
            }
            return false;
        }
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;

        internal override Vector3[] Core { get { return new[] { WorldCenter }; } }

        internal override float Radius { get { return radius * Scale; } }
    }

    public class CapsuleCollider : Collider
    {
        public float radius = 0.5f;
        public float height = 2f;
        public int direction = 1;

        internal override Vector3[] Core
        {
            get
            {
                Vector3 axis = Vector3.zero;
                axis[direction] = Mathf.Max(0f, height / 2f - radius);
                Vector3 from = transform.TransformPoint(center - axis), to = transform.TransformPoint(center + axis);
                Vector3[] points = new Vector3[5];
                for (int i = 0; i < points.Length; i++) points[i] = Vector3.Lerp(from, to, i / 4f);
                return points;
            }
        }

        internal override float Radius { get { return radius * Scale; } }

        internal override float Bound { get { return height / 2f * Scale + Radius; } }
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;

        internal Vector3 Half { get { Vector3 s = transform.lossyScale; return new Vector3(Mathf.Abs(size.x * s.x), Mathf.Abs(size.y * s.y), Mathf.Abs(size.z * s.z)) / 2f; } }

        internal override Vector3[] Core
        {
            get
            {
                Vector3 c = WorldCenter, h = Half;
                List<Vector3> corners = new List<Vector3> { c };
                for (int i = 0; i < 8; i++) corners.Add(c + new Vector3((i & 1) == 0 ? -h.x : h.x, (i & 2) == 0 ? -h.y : h.y, (i & 4) == 0 ? -h.z : h.z));
                return corners.ToArray();
            }
        }

        internal override float Radius { get { return 0f; } }

        internal override float Bound { get { return Half.magnitude; } }

        internal override float Distance(Vector3 point)
        {
            Vector3 c = WorldCenter, h = Half;
            Vector3 d = new Vector3(Mathf.Max(0f, Mathf.Abs(point.x - c.x) - h.x), Mathf.Max(0f, Mathf.Abs(point.y - c.y) - h.y), Mathf.Max(0f, Mathf.Abs(point.z - c.z) - h.z));
            return d.magnitude;
        }

        internal override float Cast(Ray ray)
        {
            Vector3 c = WorldCenter, h = Half;
            float near = 0f, far = float.MaxValue;
            for (int i = 0; i < 3; i++)
            {
                if (Mathf.Abs(ray.direction[i]) < 1e-6f)
                {
                    if (Mathf.Abs(ray.origin[i] - c[i]) > h[i]) return float.MaxValue;
                    continue;
                }
                float t1 = (c[i] - h[i] - ray.origin[i]) / ray.direction[i], t2 = (c[i] + h[i] - ray.origin[i]) / ray.direction[i];
                near = Mathf.Max(near, Mathf.Min(t1, t2));
                far = Mathf.Min(far, Mathf.Max(t1, t2));
            }
            return near <= far ? near : float.MaxValue;
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public float mass = 1f;
        public float drag;
        public bool useGravity = true;
        public bool isKinematic;

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic) return;
            switch (mode)
            {
                // Velocity changes at once, scaled by Time.deltaTime; Unity stores the force and
                // applies it over the fixed time step in the next physics update.
                case ForceMode.Force: velocity += force / mass * Time.deltaTime; break;
                case ForceMode.Acceleration: velocity += force * Time.deltaTime; break;
                case ForceMode.Impulse: velocity += force / mass; break;
                default: velocity += force; break;
            }
        }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public float distance { get; internal set; }
        public Vector3 point { get; internal set; }
        public Transform transform { get { return collider.transform; } }
    }

    /// <summary>
    /// Holds only the other collider; Unity's Collision also carries contact points, relative
    /// velocity, impulse and the other rigidbody.
    /// </summary>
    public class Collision
    {
        public Collider collider { get; internal set; }
        public Transform transform { get { return collider.transform; } }
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
        private static HashSet<KeyValuePair<Collider, Collider>> touching = new HashSet<KeyValuePair<Collider, Collider>>();

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = -1)
        {
            List<Collider> found = new List<Collider>();
            foreach (Collider c in Colliders(layerMask))
            {
                if (c.Distance(position) <= radius) found.Add(c);
            }
            return found.ToArray();
        }

        /// <summary>
        /// The default mask -1 takes every layer; Unity's default, Physics.DefaultRaycastLayers,
        /// leaves out the Ignore Raycast layer.
        /// </summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.MaxValue, int layerMask = -1)
        {
            return RaycastAll(new Ray(origin, direction), maxDistance, layerMask).Length > 0;
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.MaxValue, int layerMask = -1)
        {
            RaycastHit[] hits = RaycastAll(ray, maxDistance, layerMask);
            hitInfo = hits.Length > 0 ? hits[0] : new RaycastHit();
            return hits.Length > 0;
        }

        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.MaxValue, int layerMask = -1)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            foreach (Collider c in Colliders(layerMask))
            {
                // A ray starting inside a collider hits it here, a sphere at its far side and a
                // box at distance 0; Unity's raycasts do not detect colliders that contain the
                // origin.
                float t = c.Cast(ray);
                if (t <= maxDistance) hits.Add(new RaycastHit { collider = c, distance = t, point = ray.GetPoint(t) });
            }
            // Hits are sorted nearest first here; Unity's RaycastAll returns them in no guaranteed
            // order.
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits.ToArray();
        }

        private static List<Collider> Colliders(int layerMask)
        {
            List<Collider> found = new List<Collider>();
            foreach (Collider c in EngineHost.Live<Collider>())
            {
                if (c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0) found.Add(c);
            }
            return found;
        }

        internal static void Reset() { touching.Clear(); }

        internal static void Step(float dt)
        {
            foreach (Rigidbody body in EngineHost.Live<Rigidbody>())
            {
                if (body.isKinematic) continue;
                if (body.useGravity) body.velocity += gravity * dt;
                body.velocity *= Mathf.Clamp01(1f - body.drag * dt);
                Vector3 position = body.transform.position + body.velocity * dt;
                if (position.y < 0f)
                {
                    position.y = 0f;
                    if (body.velocity.y < 0f) body.velocity = new Vector3(body.velocity.x, 0f, body.velocity.z);
                }
                // Bodies pass through every collider and stop only at the ground; Unity's solver
                // pushes them out of non-trigger colliders.
                body.transform.position = position;
            }
            foreach (NavMeshAgent agent in EngineHost.Live<NavMeshAgent>()) agent.Walk(dt);
            Contacts();
        }

        private static void Contacts()
        {
            List<Collider> colliders = Colliders(-1);
            Rigidbody[] bodies = colliders.ConvertAll(c => c.attachedRigidbody).ToArray();
            HashSet<KeyValuePair<Collider, Collider>> now = new HashSet<KeyValuePair<Collider, Collider>>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    Rigidbody ra = bodies[i], rb = bodies[j];
                    if (a.gameObject == b.gameObject || (ra != null && ra == rb)) continue;
                    bool trigger = a.isTrigger || b.isTrigger;
                    // Trigger pairs count even when neither side has a Rigidbody; Unity sends
                    // trigger messages only when at least one of the two has a Rigidbody.
                    if (!trigger && (ra == null || ra.isKinematic) && (rb == null || rb.isKinematic)) continue;
                    if (a.Overlaps(b)) now.Add(new KeyValuePair<Collider, Collider>(a, b));
                }
            }
            foreach (KeyValuePair<Collider, Collider> pair in now)
            {
                bool trigger = pair.Key.isTrigger || pair.Value.isTrigger;
                if (touching.Contains(pair))
                {
                    // OnCollisionStay is never sent here; Unity sends it every physics step while
                    // two colliders keep touching.
                    if (trigger) Send(pair, "OnTriggerStay");
                }
                else Send(pair, trigger ? "OnTriggerEnter" : "OnCollisionEnter");
            }
            foreach (KeyValuePair<Collider, Collider> pair in touching)
            {
                if (!now.Contains(pair) && Alive(pair.Key) && Alive(pair.Value))
                {
                    Send(pair, pair.Key.isTrigger || pair.Value.isTrigger ? "OnTriggerExit" : "OnCollisionExit");
                }
            }
            touching = now;
        }

        private static bool Alive(Collider c) { return c != null && c.enabled && c.gameObject.activeInHierarchy; }

        private static void Send(KeyValuePair<Collider, Collider> pair, string message)
        {
            Deliver(pair.Key, pair.Value, message);
            Deliver(pair.Value, pair.Key, message);
        }

        private static void Deliver(Collider self, Collider other, string message)
        {
            if (!Alive(self) || !Alive(other)) return;
            object value = message.StartsWith("OnCollision") ? (object)new Collision { collider = other } : other;
            self.gameObject.SendMessage(message, value);
            Rigidbody body = self.attachedRigidbody;
            if (body != null && body.gameObject != self.gameObject && Alive(self) && Alive(other)) body.gameObject.SendMessage(message, value);
        }
    }

    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        private bool hasPath;

        public Vector3 destination { get; private set; }

        public bool isStopped { get; set; }

        /// <summary>
        /// With no NavMesh to check, any enabled agent on an active object counts as on it; Unity
        /// needs the agent placed on a baked NavMesh.
        /// </summary>
        public bool isOnNavMesh { get { return enabled && gameObject.activeInHierarchy; } }

        public bool SetDestination(Vector3 target)
        {
            if (!isOnNavMesh)
            {
                Debug.LogError("\"SetDestination\" can only be called on an active agent that has been placed on a NavMesh.");
                return false;
            }
            destination = target;
            hasPath = true;
            return true;
        }

        public void Stop() { isStopped = true; }

        public void Resume() { isStopped = false; }

        internal void Walk(float dt)
        {
            if (!enabled || isStopped || !hasPath) return;
            Vector3 offset = destination - transform.position;
            offset.y = 0f;
            if (offset.magnitude <= 0.01f) return;
            Vector3 step = Vector3.ClampMagnitude(offset, speed * dt);
            // The agent moves at full speed from the first step and faces the offset at once;
            // Unity's agent speeds up by its acceleration and turns at its angularSpeed.
            transform.position += step;
            transform.forward = offset;
        }
    }
}
