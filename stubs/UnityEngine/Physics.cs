// A plain stand-in for the Unity engine, not the engine: colliders as oriented boxes and ray casts against them.
using System;
using System.Linq;

namespace UnityEngine
{
    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }
        public Transform transform => collider != null ? collider.transform : null;
        public override string ToString() => "RaycastHit(" + (collider != null ? collider.name : "null") + ", " + point + ", " + distance + ")";
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        /// <summary>The collider's box in its transform's local space (center, size).</summary>
        internal virtual Bounds LocalBox => new Bounds(Vector3.zero, Vector3.one);

        /// <summary>A ray against this collider alone (enabled, on an active object).</summary>
        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            if (!enabled || m_Destroyed || !gameObject.activeInHierarchy) return false;
            // In local space the slab test's parameter is still the world distance, the world direction being a unit vector.
            Matrix4x4 toLocal = transform.worldToLocalMatrix;
            Bounds b = LocalBox;
            Vector3 half = new Vector3(Math.Abs(b.extents.x), Math.Abs(b.extents.y), Math.Abs(b.extents.z));
            if (!RayBox(toLocal.MultiplyPoint3x4(ray.origin), toLocal.MultiplyVector(ray.direction), b.center - half, b.center + half, out float d) || d > maxDistance) return false;
            hitInfo = new RaycastHit { collider = this, distance = d, point = ray.GetPoint(d) };
            return true;
        }

        /// <summary>Slab test: the distance along d to the box (0 when the origin is inside).</summary>
        static bool RayBox(Vector3 o, Vector3 d, Vector3 min, Vector3 max, out float t)
        {
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            t = 0;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-12f)
                {
                    if (o[i] < min[i] || o[i] > max[i]) return false;
                    continue;
                }
                float t1 = (min[i] - o[i]) / d[i], t2 = (max[i] - o[i]) / d[i];
                tmin = Math.Max(tmin, Math.Min(t1, t2));
                tmax = Math.Min(tmax, Math.Max(t1, t2));
                if (tmin > tmax) return false;
            }
            if (tmax < 0) return false;
            t = Math.Max(tmin, 0f);
            return true;
        }
    }

    public sealed class BoxCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public Vector3 size { get; set; } = Vector3.one;
        internal override Bounds LocalBox => new Bounds(center, size);
    }

    /// <summary>Taken as a box: the unit box of its transform, or localBounds when set.</summary>
    public sealed class MeshCollider : Collider
    {
        /// <summary>Settable here: the box the mesh stands for, in its transform's local space.</summary>
        public Bounds? localBounds { get; set; }
        internal override Bounds LocalBox => localBounds ?? base.LocalBox;
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2); // all but Ignore Raycast

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance) => Raycast(ray, out hitInfo, distance, DefaultRaycastLayers);
        /// <summary>The nearest enabled collider of an active object on the mask that the ray meets.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask)
        {
            hitInfo = new RaycastHit();
            bool any = false;
            foreach (GameObject go in GameObject.s_All.ToArray())
            {
                if (go.m_Destroyed || !go.activeInHierarchy || (layerMask & (1 << go.layer)) == 0) continue;
                foreach (Collider col in go.m_Components.OfType<Collider>())
                    if (col.Raycast(ray, out RaycastHit h, distance) && (!any || h.distance < hitInfo.distance)) { hitInfo = h; any = true; }
            }
            return any;
        }

        internal static Bounds WorldBounds(Transform t, Vector3 center, Vector3 size)
        {
            Matrix4x4 m = t.localToWorldMatrix;
            Vector3 h = size * 0.5f;
            Bounds b = new Bounds(m.MultiplyPoint3x4(center), Vector3.zero);
            for (int i = 0; i < 8; i++)
                b.Encapsulate(m.MultiplyPoint3x4(center + new Vector3((i & 1) == 0 ? -h.x : h.x, (i & 2) == 0 ? -h.y : h.y, (i & 4) == 0 ? -h.z : h.z)));
            return b;
        }
    }
}
