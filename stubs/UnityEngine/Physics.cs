// A plain stand-in for the Unity engine: colliders compared as world-space boxes, triggers and collisions, rigidbodies,
// the character controller, raycasts, a flat terrain and a flat NavMesh.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        /// <summary>The collider's axis-aligned box in world space; false when it has no shape.</summary>
        internal virtual bool WorldBox(out Vector3 min, out Vector3 max) => Box(Vector3.zero, Vector3.zero, out min, out max);

        protected bool Box(Vector3 center, Vector3 halfSize, out Vector3 min, out Vector3 max)
        {
            min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
            max = -min;
            for (int i = 0; i < 8; i++)
            {
                var corner = new Vector3((i & 1) == 0 ? -halfSize.x : halfSize.x, (i & 2) == 0 ? -halfSize.y : halfSize.y, (i & 4) == 0 ? -halfSize.z : halfSize.z);
                Vector3 p = transform.TransformPoint(center + corner);
                min = Vector3.Min(min, p);
                max = Vector3.Max(max, p);
            }
            return true;
        }

        internal bool Live => !destroyed && enabled && gameObject.activeInHierarchy;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        internal override bool WorldBox(out Vector3 min, out Vector3 max) => Box(center, size * 0.5f, out min, out max);
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;

        internal override bool WorldBox(out Vector3 min, out Vector3 max)
        {
            Vector3 s = transform.lossyScale;
            float r = radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
            Vector3 c = transform.TransformPoint(center);
            min = c - Vector3.one * r;
            max = c + Vector3.one * r;
            return true;
        }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        public float height = 2f;
        internal override bool WorldBox(out Vector3 min, out Vector3 max) => Box(center, new Vector3(radius, Math.Max(height / 2f, radius), radius), out min, out max);
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh;
        public bool convex;

        internal override bool WorldBox(out Vector3 min, out Vector3 max)
        {
            min = max = Vector3.zero;
            if (sharedMesh == null || sharedMesh.vertices.Length == 0) return false;
            min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
            max = -min;
            foreach (Vector3 v in sharedMesh.vertices)
            {
                Vector3 p = transform.TransformPoint(v);
                min = Vector3.Min(min, p);
                max = Vector3.Max(max, p);
            }
            return true;
        }
    }

    /// <summary>Moves its transform and stands on the ground; the transform's y is its foot.</summary>
    public class CharacterController : Collider
    {
        public Vector3 center = new Vector3(0, 1, 0);
        public float radius = 0.5f;
        public float height = 2f;

        /// <summary>
        /// Grounded here means only that the foot is within 0.001 of the ground height, while Unity
        /// reports whether the last Move touched something below.
        /// </summary>
        public bool isGrounded => Live && transform.position.y <= Engine.groundY + 0.001f;

        /// <summary>
        /// Unlike Unity's, this Move passes through every collider, only clamps the foot to the
        /// ground height, and returns no collision flags.
        /// </summary>
        public void Move(Vector3 motion)
        {
            if (!Live) return;
            Vector3 p = transform.position + motion;
            if (p.y < Engine.groundY) p.y = Engine.groundY;
            transform.position = p;
        }

        internal override bool WorldBox(out Vector3 min, out Vector3 max) => Box(center, new Vector3(radius, Math.Max(height / 2f, radius), radius), out min, out max);
    }

    public class Rigidbody : Component
    {
        public Vector3 linearVelocity;
        public Vector3 angularVelocity;
        public bool useGravity = true;
        public bool isKinematic;
    }

    public class Collision
    {
        public Collider collider;
        public GameObject gameObject => collider.gameObject;
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public Vector3 normal;
        public float distance;
        public Collider collider;
    }

    public static class Physics
    {
        internal static readonly Dictionary<(int, int), (Collider, Collider)> pairs = new Dictionary<(int, int), (Collider, Collider)>();

        /// <summary>
        /// Unlike Unity, rigidbodies fall onto the ground plane only, never onto colliders, and
        /// landing zeroes the whole velocity, horizontal included.
        /// </summary>
        internal static void Step(float dt)
        {
            foreach (Rigidbody rb in Engine.All<Rigidbody>())
            {
                if (rb.isKinematic || !rb.gameObject.activeInHierarchy) continue;
                if (rb.useGravity) rb.linearVelocity += new Vector3(0, -9.81f * dt, 0);
                Vector3 p = rb.transform.position + rb.linearVelocity * dt;
                if (p.y <= Engine.groundY)
                {
                    p.y = Engine.groundY;
                    rb.linearVelocity = Vector3.zero;
                }
                rb.transform.position = p;
            }

            var boxes = new List<(Collider c, Vector3 min, Vector3 max)>();
            foreach (Collider c in Engine.All<Collider>())
                if (c.Live && c.WorldBox(out Vector3 min, out Vector3 max)) boxes.Add((c, min, max));

            var now = new Dictionary<(int, int), (Collider, Collider)>();
            for (int i = 0; i < boxes.Count; i++)
            {
                for (int j = i + 1; j < boxes.Count; j++)
                {
                    var (a, amin, amax) = boxes[i];
                    var (b, bmin, bmax) = boxes[j];
                    // Messages here need no Rigidbody on either object, whereas Unity sends
                    // trigger and collision messages only when the pair has one; OnCollisionStay
                    // and OnCollisionExit are never sent.
                    if (a.gameObject == b.gameObject || !Overlap(amin, amax, bmin, bmax)) continue;
                    if (!a.Live || !b.Live) continue;
                    var key = a.id < b.id ? (a.id, b.id) : (b.id, a.id);
                    now[key] = (a, b);
                    bool entered = pairs.ContainsKey(key);
                    if (a.isTrigger || b.isTrigger)
                    {
                        Send(a, b, entered ? "OnTriggerStay" : "OnTriggerEnter");
                    }
                    else if (!entered)
                    {
                        Engine.CallScripts(a.gameObject, "OnCollisionEnter", new Collision { collider = b });
                        Engine.CallScripts(b.gameObject, "OnCollisionEnter", new Collision { collider = a });
                    }
                }
            }
            foreach (var (key, (a, b)) in pairs)
                if (!now.ContainsKey(key) && a.Live && b.Live && (a.isTrigger || b.isTrigger)) Send(a, b, "OnTriggerExit");
            pairs.Clear();
            foreach (var kv in now) pairs[kv.Key] = kv.Value;
        }

        static void Send(Collider a, Collider b, string message)
        {
            Engine.CallScripts(a.gameObject, message, b);
            if (a.Live && b.Live) Engine.CallScripts(b.gameObject, message, a);
        }

        static bool Overlap(Vector3 amin, Vector3 amax, Vector3 bmin, Vector3 bmax) =>
            amin.x <= bmax.x && amax.x >= bmin.x && amin.y <= bmax.y && amax.y >= bmin.y && amin.z <= bmax.z && amax.z >= bmin.z;

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) => Raycast(ray.origin, ray.direction, out hitInfo, maxDistance);

        /// <summary>Hits the ground and the collider boxes (not one holding the origin), nearest first.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            Vector3 d = direction.normalized;
            hitInfo = default;
            float best = maxDistance;
            bool hit = false;
            // The ray hits the ground plane with no collider there, leaving hitInfo.collider null,
            // unlike Unity, where only colliders are hit.
            if (d.y < 0f && origin.y >= Engine.groundY)
            {
                float t = (origin.y - Engine.groundY) / -d.y;
                if (t <= best)
                {
                    best = t;
                    hit = true;
                    hitInfo = new RaycastHit { point = origin + d * t, normal = Vector3.up, distance = t };
                }
            }
            foreach (Collider c in Engine.All<Collider>())
            {
                if (!c.Live || !c.WorldBox(out Vector3 min, out Vector3 max)) continue;
                if (Overlap(origin, origin, min, max)) continue;
                if (RayBox(origin, d, min, max, out float t, out Vector3 normal) && t <= best)
                {
                    best = t;
                    hit = true;
                    hitInfo = new RaycastHit { point = origin + d * t, normal = normal, distance = t, collider = c };
                }
            }
            return hit;
        }

        static bool RayBox(Vector3 o, Vector3 d, Vector3 min, Vector3 max, out float tNear, out Vector3 normal)
        {
            tNear = 0f;
            float tFar = float.MaxValue;
            normal = Vector3.zero;
            float[] os = { o.x, o.y, o.z }, ds = { d.x, d.y, d.z }, mins = { min.x, min.y, min.z }, maxs = { max.x, max.y, max.z };
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(ds[i]) < 1e-8f)
                {
                    if (os[i] < mins[i] || os[i] > maxs[i]) return false;
                    continue;
                }
                float t1 = (mins[i] - os[i]) / ds[i], t2 = (maxs[i] - os[i]) / ds[i];
                float sign = -1f;
                if (t1 > t2)
                {
                    (t1, t2) = (t2, t1);
                    sign = 1f;
                }
                if (t1 > tNear)
                {
                    tNear = t1;
                    normal = new Vector3(i == 0 ? sign : 0, i == 1 ? sign : 0, i == 2 ? sign : 0);
                }
                tFar = Math.Min(tFar, t2);
                if (tNear > tFar) return false;
            }
            return true;
        }
    }

    public class TerrainData : Object
    {
        public Vector3 size;
    }

    /// <summary>A flat terrain: every height is 0 above its position.</summary>
    public class Terrain : Behaviour
    {
        public TerrainData terrainData;
        public float SampleHeight(Vector3 worldPosition) => 0f;
        public Vector3 GetPosition() => transform.position;
    }
}

namespace UnityEngine.AI
{
    public struct NavMeshHit
    {
        public Vector3 position;
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;

        /// <summary>The NavMesh is the whole flat ground.</summary>
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            // maxDistance and areaMask are ignored here: every position succeeds, dropped straight
            // down to the ground, while Unity returns false when nothing lies within maxDistance.
            hit = new NavMeshHit { position = new Vector3(sourcePosition.x, Engine.groundY, sourcePosition.z) };
            return true;
        }
    }

    /// <summary>Walks its transform straight toward the destination on the flat ground.</summary>
    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        public float stoppingDistance;
        bool stopped;
        bool hasPath;
        Vector3 target;

        public bool isOnNavMesh => isActiveAndEnabled;
        /// <summary>
        /// Always false here, as the agent walks straight at its target without planning a path.
        /// </summary>
        public bool pathPending => false;
        public Vector3 destination => target;

        /// <summary>A disabled agent drops its path: enabled again, it stands until given a destination.</summary>
        void OnDisable() => hasPath = false;

        public float remainingDistance
        {
            get
            {
                if (!hasPath) return 0f;
                Vector3 d = target - transform.position;
                d.y = 0;
                return d.magnitude;
            }
        }

        public bool isStopped
        {
            get => stopped;
            set
            {
                if (!isOnNavMesh)
                {
                    Debug.LogError("\"isStopped\" can only be called on an active agent that has been placed on a NavMesh.");
                    return;
                }
                stopped = value;
            }
        }

        public bool SetDestination(Vector3 position)
        {
            if (!isOnNavMesh)
            {
                Debug.LogError("\"SetDestination\" can only be called on an active agent that has been placed on a NavMesh.");
                return false;
            }
            target = position;
            hasPath = true;
            return true;
        }

        internal void Tick(float dt)
        {
            if (!hasPath || stopped) return;
            Vector3 p = transform.position;
            Vector3 d = target - p;
            d.y = 0;
            float left = d.magnitude - stoppingDistance;
            if (left <= 0f) return;
            Vector3 step = d.normalized * Math.Min(speed * dt, left);
            transform.position = new Vector3(p.x + step.x, Engine.groundY, p.z + step.z);
            transform.rotation = Quaternion.LookRotation(step);
        }
    }
}
