// Stand-in for the Unity engine (not Unity itself): plain box physics. Colliders are axis-aligned boxes
// (rotation left out); a character controller stands on the boxes under it and enters triggers.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct Bounds
    {
        public Vector3 min, max;
        public bool Contains(Vector3 p) => p.x > min.x && p.x < max.x && p.y > min.y && p.y < max.y && p.z > min.z && p.z < max.z;
        internal bool Overlaps(Bounds o) =>
            min.x < o.max.x && max.x > o.min.x && min.y < o.max.y && max.y > o.min.y && min.z < o.max.z && max.z > o.min.z;
        internal bool OverlapsAcross(Bounds o) => min.x < o.max.x && max.x > o.min.x && min.z < o.max.z && max.z > o.min.z;
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        internal virtual Vector3 Center => Vector3.zero;
        internal virtual Vector3 Size => Vector3.one;

        public Bounds bounds
        {
            get
            {
                Vector3 scale = transform.lossyScale;
                Vector3 c = transform.position + Vector3.Scale(Center, scale);
                Vector3 s = Vector3.Scale(Size, scale) * 0.5f;
                s = new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z));
                return new Bounds { min = c - s, max = c + s };
            }
        }

        internal bool Solid => this && enabled && !isTrigger && gameObject.activeInHierarchy;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        internal override Vector3 Center => center;
        internal override Vector3 Size => size;
    }

    [System.Flags]
    public enum CollisionFlags { None = 0, CollidedBelow = 4 }

    public class CharacterController : Collider
    {
        public float radius = 0.5f;
        public float height = 2f;
        public Vector3 center;
        readonly HashSet<Collider> triggersInside = new HashSet<Collider>();

        public bool isGrounded { get; private set; }
        internal override Vector3 Center => center;
        internal override Vector3 Size => new Vector3(radius * 2f, height, radius * 2f);

        /// <summary>
        /// Only landing on top of a box is handled: the controller passes through boxes from the
        /// sides and from below, where Unity's controller slides along them and reports side and
        /// above collisions.
        /// </summary>
        public CollisionFlags Move(Vector3 motion)
        {
            float oldBottom = bounds.min.y;
            transform.position += motion;
            isGrounded = false;
            foreach (var other in Host.colliders.ToList())
            {
                if (other == this || !other.Solid) continue;
                Bounds me = bounds, box = other.bounds;
                // A box under it: it stands on its top.
                if (me.OverlapsAcross(box) && box.max.y <= oldBottom + 0.001f && me.min.y <= box.max.y)
                {
                    transform.position += Vector3.up * (box.max.y - me.min.y);
                    isGrounded = true;
                }
            }

            foreach (var trigger in Host.colliders.ToList())
            {
                bool inside = trigger && trigger.enabled && trigger.isTrigger && trigger.gameObject.activeInHierarchy && bounds.Overlaps(trigger.bounds);
                if (!inside) triggersInside.Remove(trigger);
                else if (triggersInside.Add(trigger))
                    foreach (var b in trigger.gameObject.components.OfType<MonoBehaviour>().ToList())
                        Host.Send(b, "OnTriggerEnter", this);
            }
            return isGrounded ? CollisionFlags.CollidedBelow : CollisionFlags.None;
        }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);

        /// <summary>The nearest solid collider the ray meets within its range, leaving out those it starts inside.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default;
            Vector3 dir = direction.normalized;
            float best = maxDistance;
            bool found = false;
            foreach (var c in Host.colliders)
            {
                // Triggers never stop the ray; Unity's Raycast hits them unless queriesHitTriggers
                // is turned off.
                if (!c.Solid) continue;
                Bounds b = c.bounds;
                if (b.Contains(origin)) continue;
                float near = 0f, far = best;
                int axis = -1;
                for (int i = 0; i < 3 && near <= far; i++)
                {
                    if (Mathf.Abs(dir[i]) < 1e-7f)
                    {
                        if (origin[i] < b.min[i] || origin[i] > b.max[i]) far = -1f;
                        continue;
                    }
                    float t1 = (b.min[i] - origin[i]) / dir[i], t2 = (b.max[i] - origin[i]) / dir[i];
                    if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
                    if (t1 > near) { near = t1; axis = i; }
                    if (t2 < far) far = t2;
                }
                if (near > far || axis < 0) continue;
                Vector3 normal = Vector3.zero;
                if (axis == 0) normal.x = -Mathf.Sign(dir.x);
                else if (axis == 1) normal.y = -Mathf.Sign(dir.y);
                else normal.z = -Mathf.Sign(dir.z);
                best = near;
                found = true;
                hitInfo = new RaycastHit { collider = c, point = origin + dir * near, normal = normal };
            }
            return found;
        }

        /// <summary>Whether a solid collider overlaps the box.</summary>
        public static bool CheckBox(Vector3 center, Vector3 halfExtents, Quaternion orientation)
        {
            // The orientation argument is ignored; Unity rotates the box by it.
            var box = new Bounds { min = center - halfExtents, max = center + halfExtents };
            return Host.colliders.Any(c => c.Solid && c.bounds.Overlaps(box));
        }
    }
}
