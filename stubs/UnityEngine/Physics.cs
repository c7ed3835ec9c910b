// Stand-in for the Unity engine (UnityEngine), not Unity's code: axis-aligned box colliders,
// the character controller, rigidbodies and the ray, sphere and overlap queries the scripts use.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool isTrigger;

        internal virtual void Bounds(out Vector3 min, out Vector3 max) { min = max = transform.position; }

        internal static bool Overlap(Collider a, Collider b)
        {
            a.Bounds(out Vector3 amin, out Vector3 amax);
            b.Bounds(out Vector3 bmin, out Vector3 bmax);
            return Overlaps(amin.x, amax.x, bmin.x, bmax.x) && Overlaps(amin.y, amax.y, bmin.y, bmax.y) && Overlaps(amin.z, amax.z, bmin.z, bmax.z);
        }

        /// <summary>True when the two spans overlap by more than a hair.</summary>
        internal static bool Overlaps(float min, float max, float otherMin, float otherMax)
        {
            return min < otherMax - 1e-3f && max > otherMin + 1e-3f;
        }
    }

    /// <summary>Box at position + center·|scale|, sized size·|scale|.</summary>
    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = new Vector3(1, 1, 1);

        /// <summary>
        /// Rotation is ignored, so the box stays axis-aligned, whereas Unity orients a BoxCollider
        /// with its transform's rotation.
        /// </summary>
        internal override void Bounds(out Vector3 min, out Vector3 max)
        {
            Vector3 s = transform.localScale;
            s = new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z));
            Vector3 c = transform.position + new Vector3(center.x * s.x, center.y * s.y, center.z * s.z);
            Vector3 half = new Vector3(size.x * s.x, size.y * s.y, size.z * s.z) / 2;
            min = c - half;
            max = c + half;
        }
    }

    [Flags]
    public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

    /// <summary>A box 2·radius wide and deep and height tall, centred on the position.</summary>
    public class CharacterController : Collider
    {
        public float height = 2;
        public float radius = 0.5f;

        public bool isGrounded { get; private set; }

        /// <summary>
        /// Unity's controller is a capsule with a center offset, so its rounded ends touch less
        /// near edges and corners than this box.
        /// </summary>
        internal override void Bounds(out Vector3 min, out Vector3 max)
        {
            Vector3 half = new Vector3(radius, height / 2, radius);
            min = transform.position - half;
            max = transform.position + half;
        }

        /// <summary>Moves along x, then y, stopping at solid boxes (not at other controllers).</summary>
        public CollisionFlags Move(Vector3 motion)
        {
            CollisionFlags flags = CollisionFlags.None;
            List<Collider> solids = Host.Colliders().FindAll(c => c is BoxCollider && !c.isTrigger && c.gameObject != gameObject);
            float dx = Sweep(solids, 0, motion.x, ref flags, CollisionFlags.Sides, CollisionFlags.Sides);
            transform.position += new Vector3(dx, 0, 0);
            float dy = Sweep(solids, 1, motion.y, ref flags, CollisionFlags.Above, CollisionFlags.Below);
            // Motion along z is applied without any check, whereas Unity's Move collides along
            // every axis and also handles slopes and step offset.
            transform.position += new Vector3(0, dy, motion.z);
            isGrounded = (flags & CollisionFlags.Below) != 0;
            return flags;
        }

        private float Sweep(List<Collider> solids, int axis, float d, ref CollisionFlags flags, CollisionFlags up, CollisionFlags down)
        {
            Bounds(out Vector3 min, out Vector3 max);
            foreach (Collider s in solids)
            {
                s.Bounds(out Vector3 smin, out Vector3 smax);
                int a = (axis + 1) % 3, b = (axis + 2) % 3;
                if (!Overlaps(At(min, a), At(max, a), At(smin, a), At(smax, a)) || !Overlaps(At(min, b), At(max, b), At(smin, b), At(smax, b))) continue;
                if (d > 0 && At(smin, axis) >= At(max, axis) - 1e-3f && At(max, axis) + d > At(smin, axis))
                {
                    d = Math.Max(0, At(smin, axis) - At(max, axis));
                    flags |= up;
                }
                else if (d < 0 && At(smax, axis) <= At(min, axis) + 1e-3f && At(min, axis) + d < At(smax, axis))
                {
                    d = Math.Min(0, At(smax, axis) - At(min, axis));
                    flags |= down;
                }
            }
            return d;
        }

        private static float At(Vector3 v, int axis) { return axis == 0 ? v.x : axis == 1 ? v.y : v.z; }
    }

    public enum ForceMode { Impulse, VelocityChange }

    public class Rigidbody : Component
    {
        public Vector3 velocity;

        /// <summary>Unit mass: an impulse and a velocity change both add to the velocity.</summary>
        public void AddForce(Vector3 force, ForceMode mode) { velocity += force; }
    }

    public struct Ray
    {
        public Vector3 origin, direction;

        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
    }

    /// <summary>
    /// Only collider and distance are filled, whereas Unity's hit also reports point, normal and
    /// more.
    /// </summary>
    public struct RaycastHit
    {
        public Collider collider;
        public float distance;
    }

    public static class Physics
    {
        /// <summary>
        /// The mask ~0 takes every layer, here and in the mask-less overloads below, whereas
        /// Unity's default excludes the Ignore Raycast layer.
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Raycast(ray, out hitInfo, float.PositiveInfinity, ~0); }

        /// <summary>The nearest hit.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask)
        {
            hitInfo = new RaycastHit { distance = float.PositiveInfinity };
            foreach (RaycastHit hit in Cast(ray.origin, 0, ray.direction, distance, layerMask))
            {
                if (hit.distance < hitInfo.distance) hitInfo = hit;
            }
            return hitInfo.collider != null;
        }

        public static RaycastHit[] RaycastAll(Ray ray, float distance, int layerMask) { return Cast(ray.origin, 0, ray.direction, distance, layerMask); }
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float distance) { return Cast(origin, 0, direction, distance, ~0); }
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float distance, int layerMask) { return Cast(origin, 0, direction, distance, layerMask); }
        public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float distance) { return Cast(origin, radius, direction, distance, ~0); }
        public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float distance, int layerMask) { return Cast(origin, radius, direction, distance, layerMask); }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
        {
            return Host.Colliders().FindAll(c =>
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0) return false;
                c.Bounds(out Vector3 min, out Vector3 max);
                Vector3 nearest = new Vector3(Mathf.Clamp(position.x, min.x, max.x), Mathf.Clamp(position.y, min.y, max.y), Mathf.Clamp(position.z, min.z, max.z));
                return Vector3.Distance(nearest, position) <= radius;
            }).ToArray();
        }

        /// <summary>Every box (grown by radius) that the ray meets within distance, triggers too, unsorted;
        /// a ray (radius 0) does not meet a box it starts inside.</summary>
        private static RaycastHit[] Cast(Vector3 origin, float radius, Vector3 direction, float distance, int layerMask)
        {
            Vector3 d = direction.normalized;
            var hits = new List<RaycastHit>();
            foreach (Collider c in Host.Colliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                c.Bounds(out Vector3 min, out Vector3 max);
                if (radius == 0 && origin.x > min.x && origin.x < max.x && origin.y > min.y && origin.y < max.y && origin.z > min.z && origin.z < max.z) continue;
                // Growing the box by radius stands in for a sphere, so near box edges and corners
                // it reports hits that Unity's true sphere sweep would miss.
                Vector3 grow = new Vector3(radius, radius, radius);
                if (Enter(origin, d, min - grow, max + grow, distance, out float t)) hits.Add(new RaycastHit { collider = c, distance = t });
            }
            return hits.ToArray();
        }

        private static bool Enter(Vector3 o, Vector3 d, Vector3 min, Vector3 max, float distance, out float t)
        {
            float near = 0, far = distance;
            float[] os = { o.x, o.y, o.z }, ds = { d.x, d.y, d.z }, mins = { min.x, min.y, min.z }, maxs = { max.x, max.y, max.z };
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(ds[i]) < 1e-9f)
                {
                    if (os[i] < mins[i] || os[i] > maxs[i]) { t = 0; return false; }
                    continue;
                }
                float a = (mins[i] - os[i]) / ds[i], b = (maxs[i] - os[i]) / ds[i];
                near = Math.Max(near, Math.Min(a, b));
                far = Math.Min(far, Math.Max(a, b));
            }
            t = near;
            return near <= far;
        }
    }
}
