// Stand-in for the Unity engine (5.x): the camera, physics (box and sphere colliders, raycasts,
// trigger enter) and the old-style navigation (NavMeshAgent in UnityEngine). Nothing is drawn and
// no bodies move; only what the game's scripts call, behaving as the engine does for them.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Perspective camera looking along its transform's forward, over the whole screen.</summary>
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;

        /// <summary>The first enabled camera of an active object tagged "MainCamera".</summary>
        public static Camera main
        {
            get
            {
                Object[] cameras = Object.FindObjectsOfType(typeof(Camera));
                for (int i = 0; i < cameras.Length; i++)
                {
                    Camera cam = (Camera)cameras[i];
                    if (cam != null && cam.enabled && cam.gameObject.activeInHierarchy && cam.CompareTag("MainCamera"))
                        return cam;
                }
                return null;
            }
        }

        float HalfHeight { get { return Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); } }
        float Aspect { get { return Screen.height > 0 ? (float)Screen.width / Screen.height : 1f; } }

        /// <summary>Screen pixels (origin bottom left) and z = depth along the view axis.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float z = local.z;
            float halfH = HalfHeight * z;
            float halfW = halfH * Aspect;
            float x = (local.x / halfW + 1f) * 0.5f * Screen.width;
            float y = (local.y / halfH + 1f) * 0.5f * Screen.height;
            return new Vector3(x, y, z);
        }

        /// <summary>The world point at depth position.z in front of the screen pixel.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float z = position.z;
            float halfH = HalfHeight * z;
            float halfW = halfH * Aspect;
            Vector3 local = new Vector3(
                (position.x / Screen.width * 2f - 1f) * halfW,
                (position.y / Screen.height * 2f - 1f) * halfH,
                z);
            return transform.position + transform.rotation * local;
        }

        /// <summary>A ray from the near plane through the screen pixel.</summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 near = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            Vector3 far = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane + 1f));
            return new Ray(near, far - near);
        }
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public float distance;
        public Collider collider;
        public Vector2 textureCoord;
        public Transform transform { get { return collider != null ? collider.transform : null; } }
    }

    public class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            return Raycast(ray, out hitInfo, Mathf.Infinity);
        }

        public const int IgnoreRaycastLayer = 1 << 2;

        /// <summary>The nearest hit of the enabled colliders of active objects (not on the
        /// "Ignore Raycast" layer, as with the engine's default layer mask).</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            bool found = false;
            Object[] colliders = Object.FindObjectsOfType(typeof(Collider));
            for (int i = 0; i < colliders.Length; i++)
            {
                Collider c = (Collider)colliders[i];
                if (((1 << c.gameObject.layer) & IgnoreRaycastLayer) != 0)
                    continue;
                RaycastHit hit;
                if (c.Raycast(ray, out hit, maxDistance) && (!found || hit.distance < hitInfo.distance))
                {
                    hitInfo = hit;
                    found = true;
                }
            }
            return found;
        }

        static HashSet<long> overlapping = new HashSet<long>();

        /// <summary>Called by the core every frame after LateUpdate: a collider that starts to
        /// overlap a trigger gets OnTriggerEnter on both objects.</summary>
        internal static void CheckTriggers()
        {
            List<Collider> live = new List<Collider>();
            Object[] all = Object.FindObjectsOfType(typeof(Collider));
            for (int i = 0; i < all.Length; i++)
            {
                Collider c = (Collider)all[i];
                if (c != null && c.IsLive)
                    live.Add(c);
            }
            HashSet<long> now = new HashSet<long>();
            List<Collider[]> entered = new List<Collider[]>();
            for (int i = 0; i < live.Count; i++)
            {
                for (int j = i + 1; j < live.Count; j++)
                {
                    Collider a = live[i], b = live[j];
                    if (!a.isTrigger && !b.isTrigger)
                        continue;
                    if (a.gameObject == b.gameObject || !a.bounds.Intersects(b.bounds))
                        continue;
                    int ida = a.GetInstanceID(), idb = b.GetInstanceID();
                    long key = ida < idb ? ((long)ida << 32) ^ (uint)idb : ((long)idb << 32) ^ (uint)ida;
                    now.Add(key);
                    if (!overlapping.Contains(key))
                        entered.Add(new Collider[] { a, b });
                }
            }
            overlapping = now;
            foreach (Collider[] pair in entered)
            {
                if (pair[0] != null && pair[1] != null)
                    pair[0].gameObject.SendMessage("OnTriggerEnter", pair[1], SendMessageOptions.DontRequireReceiver);
                if (pair[0] != null && pair[1] != null)
                    pair[1].gameObject.SendMessage("OnTriggerEnter", pair[0], SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger;

        internal bool IsLive { get { return enabled && gameObject != null && gameObject.activeInHierarchy; } }

        /// <summary>World-space axis-aligned box around the collider.</summary>
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

        /// <summary>Casts against this collider only (enabled, on an active object).</summary>
        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            if (!IsLive)
                return false;
            float distance;
            Vector2 uv;
            if (!Intersect(ray, out distance, out uv) || distance > maxDistance)
                return false;
            hitInfo.point = ray.GetPoint(distance);
            hitInfo.distance = distance;
            hitInfo.collider = this;
            hitInfo.textureCoord = uv;
            return true;
        }

        // The entry hit of a ray from outside; a ray starting inside does not hit, as in the engine.
        internal virtual bool Intersect(Ray ray, out float distance, out Vector2 uv)
        {
            distance = 0f;
            uv = Vector2.zero;
            return false;
        }

        // Local point (before scale) from world, and the scale-free direction, so that the ray
        // parameter is the same in both spaces.
        internal Vector3 ToLocal(Vector3 world, bool isPoint)
        {
            Vector3 v = Quaternion.Inverse(transform.rotation) * (isPoint ? world - transform.position : world);
            Vector3 s = transform.lossyScale;
            return new Vector3(Div(v.x, s.x), Div(v.y, s.y), Div(v.z, s.z));
        }

        static float Div(float a, float b) { return b == 0f ? 0f : a / b; }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;

        public override Bounds bounds
        {
            get
            {
                Vector3 min = Vector3.one * float.MaxValue, max = Vector3.one * float.MinValue;
                for (int i = 0; i < 8; i++)
                {
                    Vector3 corner = center + Vector3.Scale(size * 0.5f,
                        new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1));
                    Vector3 w = transform.position + transform.rotation * Vector3.Scale(corner, transform.lossyScale);
                    min = new Vector3(Mathf.Min(min.x, w.x), Mathf.Min(min.y, w.y), Mathf.Min(min.z, w.z));
                    max = new Vector3(Mathf.Max(max.x, w.x), Mathf.Max(max.y, w.y), Mathf.Max(max.z, w.z));
                }
                return new Bounds((min + max) * 0.5f, max - min);
            }
        }

        internal override bool Intersect(Ray ray, out float distance, out Vector2 uv)
        {
            distance = 0f;
            uv = Vector2.zero;
            Vector3 lo = ToLocal(ray.origin, true), ld = ToLocal(ray.direction.normalized, false);
            Vector3 lmin = center - size * 0.5f, lmax = center + size * 0.5f;
            float[] o = { lo.x, lo.y, lo.z }, d = { ld.x, ld.y, ld.z };
            float[] min = { lmin.x, lmin.y, lmin.z }, max = { lmax.x, lmax.y, lmax.z };
            float tEnter = float.NegativeInfinity, tExit = float.PositiveInfinity;
            int axis = -1;
            for (int a = 0; a < 3; a++)
            {
                if (Mathf.Abs(d[a]) < 1e-9f)
                {
                    if (o[a] < min[a] || o[a] > max[a])
                        return false;
                    continue;
                }
                float t1 = (min[a] - o[a]) / d[a], t2 = (max[a] - o[a]) / d[a];
                if (t1 > t2) { float t = t1; t1 = t2; t2 = t; }
                if (t1 > tEnter) { tEnter = t1; axis = a; }
                if (t2 < tExit) tExit = t2;
            }
            if (axis < 0 || tEnter > tExit || tEnter < 0f)
                return false;
            distance = tEnter;
            // Texture coordinate across the hit face: x/y on the z faces, z/y on the x faces, x/z on the y faces.
            Vector3 p = lo + ld * tEnter;
            Vector3 n = new Vector3(Frac(p.x, lmin.x, lmax.x), Frac(p.y, lmin.y, lmax.y), Frac(p.z, lmin.z, lmax.z));
            if (axis == 2) uv = new Vector2(n.x, n.y);
            else if (axis == 0) uv = new Vector2(n.z, n.y);
            else uv = new Vector2(n.x, n.z);
            return true;
        }

        static float Frac(float v, float min, float max)
        {
            return max > min ? Mathf.Clamp01((v - min) / (max - min)) : 0f;
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public float radius = 0.5f;

        Vector3 WorldCenter { get { return transform.position + transform.rotation * Vector3.Scale(center, transform.lossyScale); } }

        float WorldRadius
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
            }
        }

        public override Bounds bounds { get { return new Bounds(WorldCenter, Vector3.one * 2f * WorldRadius); } }

        internal override bool Intersect(Ray ray, out float distance, out Vector2 uv)
        {
            distance = 0f;
            uv = Vector2.zero;
            Vector3 d = ray.direction.normalized;
            Vector3 oc = ray.origin - WorldCenter;
            float r = WorldRadius;
            float b = Vector3.Dot(oc, d);
            float c = Vector3.Dot(oc, oc) - r * r;
            if (c < 0f)
                return false;
            float disc = b * b - c;
            if (disc < 0f)
                return false;
            float t = -b - Mathf.Sqrt(disc);
            if (t < 0f)
                return false;
            distance = t;
            return true;
        }
    }

    public class NavMeshPath
    {
        internal Vector3[] points = new Vector3[0];
        public Vector3[] corners { get { return (Vector3[])points.Clone(); } }
    }

    /// <summary>The nav mesh is flat at y 0 and open: a path is the straight line from the agent's foot
    /// to the target, both put on the mesh.</summary>
    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        public float baseOffset;

        public bool CalculatePath(Vector3 targetPosition, NavMeshPath path)
        {
            Vector3 foot = transform.position - transform.up * baseOffset;
            foot.y = targetPosition.y = 0;
            path.points = new Vector3[] { foot, targetPosition };
            return true;
        }
    }

    public class NavMeshObstacle : Behaviour
    {
    }
}
