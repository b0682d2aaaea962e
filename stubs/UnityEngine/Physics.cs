// Stand-in for the Unity engine: Collider (an axis-aligned box), Physics ray and sphere casts, LayerMask.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>A box collider: center and size in local units, world bounds follow the transform (rotation ignored).</summary>
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;

        public Vector3 center { get; set; }

        public Vector3 size { get; set; } = Vector3.one;

        public Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return new Bounds(transform.position + Vector3.Scale(center, s),
                    new Vector3(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y), Math.Abs(size.z * s.z)));
            }
        }

        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) { return Cast(ray, 0f, out hitInfo, maxDistance); }

        internal bool Cast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default(RaycastHit);
            Bounds b = bounds;
            // Growing the box by the radius on every side makes the sphere act as a cube, so near
            // edges and corners this hits sooner than Unity's sphere cast. The hit point also lies
            // on the grown box, not on the collider's surface as in Unity.
            b.size += Vector3.one * (radius * 2f);
            if (!b.IntersectRay(ray, out float d) || d > maxDistance)
            {
                return false;
            }
            hitInfo.point = ray.GetPoint(d);
            hitInfo.distance = d;
            hitInfo.collider = this;
            return true;
        }
    }

    /// <summary>Ray and sphere casts against the active, enabled colliders on the mask's layers, nearest first.</summary>
    public static class Physics
    {
        public const int DefaultRaycastLayers = ~4;

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return Cast(ray, 0f, out hitInfo, maxDistance, layerMask);
        }

        public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return Cast(ray, radius, out hitInfo, maxDistance, layerMask);
        }

        private static bool Cast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default(RaycastHit);
            bool any = false;
            foreach (Collider c in Colliders(layerMask))
            {
                if (c.Cast(ray, radius, out RaycastHit h, maxDistance) && (!any || h.distance < hitInfo.distance))
                {
                    hitInfo = h;
                    any = true;
                }
            }
            return any;
        }

        private static IEnumerable<Collider> Colliders(int layerMask)
        {
            foreach (GameObject go in Engine.SceneObjects())
            {
                if ((layerMask & (1 << go.layer)) == 0 || !go.activeInHierarchy)
                {
                    continue;
                }
                foreach (Collider c in go.GetComponents<Collider>())
                {
                    if (c.enabled)
                    {
                        yield return c;
                    }
                }
            }
        }
    }

    /// <summary>A set of layers as bits.</summary>
    [Serializable]
    public struct LayerMask
    {
        private int mask;

        public int value { get { return mask; } set { mask = value; } }

        public static implicit operator int(LayerMask m) { return m.mask; }

        public static implicit operator LayerMask(int intVal) { return new LayerMask { mask = intVal }; }
    }
}
