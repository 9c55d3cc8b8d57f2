// Stand-in for the Unity engine (UnityEngine.dll): colliders as axis-aligned boxes (a MeshCollider's raycasts hit its
// triangles), rigidbodies moved by their velocity and gravity, raycasts and trigger messages.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public PhysicMaterial material { get; set; }

        // The Rigidbody on this object or the nearest one up the parents.
        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody body = t.GetComponent<Rigidbody>();
                    if (body != null)
                    {
                        return body;
                    }
                }
                return null;
            }
        }

        // The world box: the renderer's bounds for a plain collider.
        public virtual Bounds bounds
        {
            get
            {
                Renderer r = renderer;
                return r != null ? r.bounds : new Bounds(transform.position, Vector3.zero);
            }
        }

        internal bool IsLive { get { return enabled && !destroyed && go.activeInHierarchy; } }

        public bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
        {
            hitInfo = new RaycastHit();
            float hitDistance;
            Vector3 normal;
            if (!IsLive || !Hit(ray, distance, out hitDistance, out normal))
            {
                return false;
            }
            hitInfo.point = ray.GetPoint(hitDistance);
            hitInfo.normal = normal;
            hitInfo.distance = hitDistance;
            hitInfo.collider = this;
            return true;
        }

        // A ray starting inside the box does not hit it, as in Unity.
        internal virtual bool Hit(Ray ray, float maxDistance, out float distance, out Vector3 normal)
        {
            Bounds b = bounds;
            return b.IntersectRay(ray, out distance, out normal) && !b.Contains(ray.origin) && distance <= maxDistance;
        }

        // The height of the top surface under (x, z), for resting bodies and trigger overlaps.
        internal virtual bool SurfaceHeight(float x, float z, out float height)
        {
            Bounds b = bounds;
            height = b.max.y;
            return x >= b.min.x && x <= b.max.x && z >= b.min.z && z <= b.max.z;
        }

        internal bool Overlaps(Bounds other)
        {
            float surface;
            return bounds.Intersects(other) && (!(this is MeshCollider) || (SurfaceHeight(other.center.x, other.center.z, out surface) && surface >= other.min.y));
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        /// <summary>
        /// Raycasts, resting and trigger overlaps all use this world-aligned box around the rotated
        /// corners, so a rotated BoxCollider is hit anywhere in its enclosing box, unlike Unity,
        /// which tests the oriented box itself.
        /// </summary>
        public override Bounds bounds { get { return Physics.TransformBounds(transform, new Bounds(center, size)); } }
    }

    public class MeshCollider : Collider
    {
        private Mesh meshValue;

        // Without a mesh of its own it takes the MeshFilter's, as Unity does when the collider is added.
        public Mesh sharedMesh
        {
            get
            {
                if (meshValue == null)
                {
                    MeshFilter filter = GetComponent<MeshFilter>();
                    return filter != null ? filter.sharedMesh : null;
                }
                return meshValue;
            }
            set { meshValue = value; }
        }

        public Mesh mesh { get { return sharedMesh; } set { sharedMesh = value; } }

        public override Bounds bounds
        {
            get
            {
                Mesh m = sharedMesh;
                return m == null ? new Bounds(transform.position, Vector3.zero) : Physics.TransformBounds(transform, m.bounds);
            }
        }

        // The nearest triangle along the ray, worked out in the mesh's own space (either side of a triangle is hit).
        internal override bool Hit(Ray ray, float maxDistance, out float distance, out Vector3 normal)
        {
            distance = 0;
            normal = Vector3.zero;
            Mesh m = sharedMesh;
            if (m == null)
            {
                return false;
            }
            Vector3 origin = transform.InverseTransformPoint(ray.origin);
            Vector3 direction = transform.InverseTransformPoint(ray.origin + ray.direction) - origin;
            Vector3[] v = m.VerticesData;
            int[] t = m.TrianglesData;
            float best = float.PositiveInfinity;
            for (int i = 0; i + 2 < t.Length; i += 3)
            {
                Vector3 a = v[t[i]], e1 = v[t[i + 1]] - a, e2 = v[t[i + 2]] - a;
                Vector3 p = Vector3.Cross(direction, e2);
                float det = Vector3.Dot(e1, p);
                if (Math.Abs(det) < 1e-10f)
                {
                    continue;
                }
                Vector3 s = origin - a;
                float u = Vector3.Dot(s, p) / det;
                Vector3 q = Vector3.Cross(s, e1);
                float w = Vector3.Dot(direction, q) / det;
                float d = Vector3.Dot(e2, q) / det;
                if (u < 0 || w < 0 || u + w > 1 || d < 0 || d > maxDistance || d >= best)
                {
                    continue;
                }
                best = d;
                Vector3 n = Vector3.Cross(e1, e2);
                Vector3 scale = transform.lossyScale;
                normal = (transform.rotation * new Vector3(n.x / scale.x, n.y / scale.y, n.z / scale.z)).normalized;
            }
            if (float.IsPositiveInfinity(best))
            {
                return false;
            }
            distance = best;
            // Back faces are hit too, with the normal turned to face the ray; Unity by default
            // does not hit the back faces of a MeshCollider.
            if (Vector3.Dot(normal, ray.direction) > 0)
            {
                normal = -normal;
            }
            return true;
        }

        internal override bool SurfaceHeight(float x, float z, out float height)
        {
            Bounds b = bounds;
            float distance;
            Vector3 normal;
            bool found = Hit(new Ray(new Vector3(x, b.max.y + 1, z), Vector3.down), b.size.y + 2, out distance, out normal);
            height = b.max.y + 1 - distance;
            return found;
        }
    }

    // Friction and bounce play no part: bodies only rest on static colliders.
    public class PhysicMaterial : Object
    {
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; internal set; }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
    }

    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0,
        FreezePositionX = 2,
        FreezePositionY = 4,
        FreezePositionZ = 8,
        FreezePosition = 14,
        FreezeRotationX = 16,
        FreezeRotationY = 32,
        FreezeRotationZ = 64,
        FreezeRotation = 112,
        FreezeAll = 126
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public bool useGravity { get; set; } = true;
        public bool isKinematic { get; set; }
        public float drag { get; set; }
        public RigidbodyConstraints constraints { get; set; }

        // Gravity and drag, the frozen axes, the move, then resting on top of static solid colliders.
        internal void Step(float dt, List<Collider> statics, Bounds[] staticBounds)
        {
            Vector3 v = velocity;
            if (useGravity)
            {
                v += Physics.gravity * dt;
            }
            v *= 1 / (1 + drag * dt);
            if ((constraints & RigidbodyConstraints.FreezePositionX) != 0) v.x = 0;
            if ((constraints & RigidbodyConstraints.FreezePositionY) != 0) v.y = 0;
            if ((constraints & RigidbodyConstraints.FreezePositionZ) != 0) v.z = 0;
            velocity = v;
            transform.position += v * dt;

            Bounds body = new Bounds();
            bool solid = false;
            foreach (Collider c in go.GetComponentsInChildren<Collider>())
            {
                if (c.IsLive && !c.isTrigger && c.attachedRigidbody == this)
                {
                    if (solid) body.Encapsulate(c.bounds); else body = c.bounds;
                    solid = true;
                }
            }
            if (!solid)
            {
                return;
            }
            // Bodies are only lifted onto the tops of static colliders here. They never collide
            // with each other or with the sides of a static collider, unlike in Unity.
            float top = float.NegativeInfinity;
            for (int i = 0; i < statics.Count; i++)
            {
                float height;
                if (staticBounds[i].Intersects(body) && statics[i].SurfaceHeight(body.center.x, body.center.z, out height)
                    && height > body.min.y && height <= body.max.y)
                {
                    top = Math.Max(top, height);
                }
            }
            if (!float.IsNegativeInfinity(top))
            {
                transform.position += new Vector3(0, top - body.min.y, 0);
                velocity = new Vector3(velocity.x, Math.Max(velocity.y, 0), velocity.z);
            }
        }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~4;

        public static Vector3 gravity { get; set; } = new Vector3(0, -9.81f, 0);

        private static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        #region Raycasts

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask)
        {
            RaycastHit[] hits = RaycastAll(ray, distance, layerMask);
            hitInfo = hits.Length > 0 ? hits[0] : new RaycastHit();
            return hits.Length > 0;
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance) { return Raycast(ray, out hitInfo, distance, DefaultRaycastLayers); }

        // Every live collider the ray hits within the distance, nearest first.
        public static RaycastHit[] RaycastAll(Ray ray, float distance, int layerMask)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            foreach (Collider c in LiveColliders())
            {
                RaycastHit hit;
                if ((layerMask & (1 << c.gameObject.layer)) != 0 && c.Raycast(ray, out hit, distance))
                {
                    hits.Add(hit);
                }
            }
            // Hits are sorted nearest first here, while Unity's RaycastAll gives its hits in no
            // set order.
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits.ToArray();
        }

        public static RaycastHit[] RaycastAll(Ray ray, float distance) { return RaycastAll(ray, distance, DefaultRaycastLayers); }

        #endregion

        internal static List<Collider> LiveColliders()
        {
            List<Collider> result = new List<Collider>();
            foreach (GameObject go in Host.objects)
            {
                if (go.activeInHierarchy)
                {
                    foreach (Component c in go.components)
                    {
                        if (c is Collider && ((Collider)c).enabled && !c.destroyed)
                        {
                            result.Add((Collider)c);
                        }
                    }
                }
            }
            return result;
        }

        // The world box around a local box seen through a transform.
        internal static Bounds TransformBounds(Transform t, Bounds local)
        {
            Vector3 lo = local.min, hi = local.max;
            Bounds result = new Bounds(t.TransformPoint(lo), Vector3.zero);
            for (int i = 1; i < 8; i++)
            {
                result.Encapsulate(t.TransformPoint(new Vector3((i & 1) != 0 ? hi.x : lo.x, (i & 2) != 0 ? hi.y : lo.y, (i & 4) != 0 ? hi.z : lo.z)));
            }
            return result;
        }

        internal static void ResetTriggers()
        {
            touching.Clear();
        }

        // One physics step: bodies move, then trigger pairs (a trigger and a rigidbody on one side at least, boxes
        // overlapping) get OnTriggerEnter on the first frame, OnTriggerStay after, OnTriggerExit when they part.
        internal static void Step(float dt)
        {
            List<Collider> colliders = LiveColliders();
            List<Collider> statics = colliders.FindAll(c => !c.isTrigger && c.attachedRigidbody == null);
            // Static colliders do not move while the bodies do.
            Bounds[] staticBounds = statics.ConvertAll(c => c.bounds).ToArray();
            foreach (GameObject go in Host.objects.ToArray())
            {
                Rigidbody body = go.activeInHierarchy ? go.GetComponent<Rigidbody>() : null;
                if (body != null && !body.isKinematic)
                {
                    body.Step(dt, statics, staticBounds);
                }
            }

            HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
            Bounds[] boxes = colliders.ConvertAll(c => c.bounds).ToArray();
            Rigidbody[] bodies = colliders.ConvertAll(c => c.attachedRigidbody).ToArray();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    if ((a.isTrigger || b.isTrigger) && (bodies[i] != null || bodies[j] != null) && (bodies[i] != bodies[j] || bodies[i] == null)
                        && a.gameObject != b.gameObject && boxes[i].Intersects(boxes[j])
                        && (b is MeshCollider ? b.Overlaps(boxes[i]) : a.Overlaps(boxes[j])))
                    {
                        now.Add((a, b));
                    }
                }
            }
            foreach ((Collider, Collider) pair in now)
            {
                SendTrigger(touching.Contains(pair) ? "OnTriggerStay" : "OnTriggerEnter", pair.Item1, pair.Item2);
            }
            foreach ((Collider, Collider) pair in touching)
            {
                if (!now.Contains(pair) && pair.Item1.IsLive && pair.Item2.IsLive)
                {
                    SendTrigger("OnTriggerExit", pair.Item1, pair.Item2);
                }
            }
            touching = now;
        }

        // To the scripts (disabled ones too, as in Unity) of each collider's object and of its rigidbody's object.
        private static void SendTrigger(string message, Collider a, Collider b)
        {
            SendTo(message, a, b);
            SendTo(message, b, a);
        }

        private static void SendTo(string message, Collider self, Collider other)
        {
            Rigidbody body = self.attachedRigidbody;
            GameObject owner = body != null ? body.gameObject : null;
            foreach (GameObject target in owner != null && owner != self.gameObject ? new[] { self.gameObject, owner } : new[] { self.gameObject })
            {
                foreach (Component c in target.components.ToArray())
                {
                    if (c is MonoBehaviour && self.IsLive && other.IsLive)
                    {
                        Host.Send((MonoBehaviour)c, message, other);
                    }
                }
            }
        }
    }
}
