// Plain stand-in for the Unity engine (UnityEngine): colliders, rigidbodies and the character controller.
// CharacterController.Move moves the transform. There is no solver: Physics answers Raycast / CapsuleCast /
// OverlapSphere against the scene's colliders, and once a frame (Engine.FixedStep) sends OnTriggerEnter /
// OnTriggerExit to the pairs of colliders that start / stop overlapping, when one of them is a trigger and one
// belongs to a rigidbody or is a character controller.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [Flags]
    public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }
    public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        public float height = 2f;
        public int direction = 1;
    }

    public class CharacterController : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        public float height = 2f;
        public float slopeLimit = 45f;
        public float stepOffset = 0.3f;
        public CollisionFlags collisionFlags { get; private set; }
        public Vector3 velocity { get; private set; }

        public CollisionFlags Move(Vector3 motion)
        {
            // Moves the transform by the whole motion with no collision, slope or step handling,
            // and always reports CollisionFlags.None. Unity's CharacterController stops at
            // colliders and reports Sides, Above and Below contacts.
            transform.position += motion;
            velocity = Time.deltaTime > 0f ? motion / Time.deltaTime : Vector3.zero;
            collisionFlags = CollisionFlags.None;
            return collisionFlags;
        }
    }

    public class Rigidbody : Component
    {
        public float mass = 1f;
        public float drag;
        public float angularDrag = 0.05f;
        public bool useGravity = true;
        public bool isKinematic;
        public bool freezeRotation;
        public Vector3 velocity;

        public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }

        /// <summary>
        /// Every mode changes velocity at once, using fixedDeltaTime for Force and Acceleration.
        /// Unity gathers Force and Acceleration and applies them at the next physics step.
        /// </summary>
        public void AddForce(Vector3 force, ForceMode mode)
        {
            if (isKinematic) return;
            if (mode == ForceMode.Impulse) velocity += force / mass;
            else if (mode == ForceMode.VelocityChange) velocity += force;
            else if (mode == ForceMode.Force) velocity += force * Time.fixedDeltaTime / mass;
            else velocity += force * Time.fixedDeltaTime;
        }

        public void AddForce(float x, float y, float z, ForceMode mode) { AddForce(new Vector3(x, y, z), mode); }
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public Vector3 normal;
        public float distance;
        public Collider collider;
        /// <summary>
        /// Gives the collider's transform. Unity gives the attached rigidbody's transform when
        /// there is one.
        /// </summary>
        public Transform transform { get { return collider == null ? null : collider.transform; } }
    }

    public static class Physics
    {
        public static bool queriesHitTriggers = true;

        /// <summary>A collider in world space: a segment with a radius (sphere, capsule, controller) or a box.</summary>
        sealed class Shape
        {
            public Collider collider;
            public Vector3 a, b;
            public float radius;
            public bool box;
            public Vector3 center, half;
            public Vector3[] axes;

            /// <summary>Distance from the segment p-q (a point when p == q) to the shape; 0 when they touch.</summary>
            public float Distance(Vector3 p, Vector3 q)
            {
                if (!box) return Math.Max(0f, SegmentSegment(p, q, a, b) - radius);
                Vector3 lp = Local(p), lq = Local(q);
                float lo = 0f, hi = 1f;
                for (int i = 0; i < 40; i++)
                {
                    float m1 = lo + (hi - lo) / 3f, m2 = hi - (hi - lo) / 3f;
                    if (BoxPoint(Vector3.Lerp(lp, lq, m1)) <= BoxPoint(Vector3.Lerp(lp, lq, m2))) hi = m2; else lo = m1;
                }
                return BoxPoint(Vector3.Lerp(lp, lq, (lo + hi) * 0.5f));
            }

            Vector3 Local(Vector3 p)
            {
                Vector3 d = p - center;
                return new Vector3(Vector3.Dot(d, axes[0]), Vector3.Dot(d, axes[1]), Vector3.Dot(d, axes[2]));
            }

            float BoxPoint(Vector3 l)
            {
                float dx = Math.Max(0f, Math.Abs(l.x) - half.x), dy = Math.Max(0f, Math.Abs(l.y) - half.y), dz = Math.Max(0f, Math.Abs(l.z) - half.z);
                return (float)Math.Sqrt(dx * dx + dy * dy + dz * dz);
            }

            public bool Overlaps(Shape o)
            {
                if (box && o.box) return BoxBox(this, o);
                if (box) return Distance(o.a, o.b) <= o.radius;
                return o.Distance(a, b) <= radius;
            }
        }

        static readonly HashSet<long> touching = new HashSet<long>();

        static Shape ShapeOf(Collider c)
        {
            Transform t = c.transform;
            Vector3 s = t.lossyScale;
            float sx = Math.Abs(s.x), sy = Math.Abs(s.y), sz = Math.Abs(s.z);
            Shape sh = new Shape { collider = c };
            if (c is BoxCollider bc)
            {
                sh.box = true;
                sh.center = t.TransformPoint(bc.center);
                sh.half = new Vector3(bc.size.x * sx, bc.size.y * sy, bc.size.z * sz) * 0.5f;
                sh.axes = new[] { t.right, t.up, t.forward };
                return sh;
            }
            if (c is SphereCollider sc)
            {
                sh.a = sh.b = t.TransformPoint(sc.center);
                sh.radius = sc.radius * Math.Max(sx, Math.Max(sy, sz));
                return sh;
            }
            Vector3 center; float radius, height; int direction;
            if (c is CapsuleCollider cc) { center = cc.center; radius = cc.radius; height = cc.height; direction = cc.direction; }
            else if (c is CharacterController ch) { center = ch.center; radius = ch.radius; height = ch.height; direction = 1; }
            else return null;
            Vector3 axis = direction == 0 ? Vector3.right : direction == 2 ? Vector3.forward : Vector3.up;
            float along = direction == 0 ? sx : direction == 2 ? sz : sy;
            float across = direction == 0 ? Math.Max(sy, sz) : direction == 2 ? Math.Max(sx, sy) : Math.Max(sx, sz);
            sh.radius = radius * across;
            float halfLine = Math.Max(0f, height * along * 0.5f - sh.radius);
            Vector3 mid = t.TransformPoint(center), dir = t.TransformDirection(axis);
            sh.a = mid - dir * halfLine;
            sh.b = mid + dir * halfLine;
            return sh;
        }

        static List<Shape> Shapes(int layerMask, bool triggers)
        {
            List<Shape> list = new List<Shape>();
            foreach (GameObject go in Engine.SceneObjects())
            {
                if (!go.activeInHierarchy || (layerMask & (1 << go.layer)) == 0) continue;
                foreach (Component c in go.components)
                    if (c is Collider col && col.enabled && !col.destroyed && (triggers || !col.isTrigger))
                    {
                        Shape sh = ShapeOf(col);
                        if (sh != null) list.Add(sh);
                    }
            }
            return list;
        }

        static float SegmentSegment(Vector3 p1, Vector3 q1, Vector3 p2, Vector3 q2)
        {
            Vector3 d1 = q1 - p1, d2 = q2 - p2, r = p1 - p2;
            float a = Vector3.Dot(d1, d1), e = Vector3.Dot(d2, d2), f = Vector3.Dot(d2, r);
            float s, t;
            if (a <= 1e-8f && e <= 1e-8f) return (p1 - p2).magnitude;
            if (a <= 1e-8f) { s = 0f; t = Mathf.Clamp01(f / e); }
            else
            {
                float c = Vector3.Dot(d1, r);
                if (e <= 1e-8f) { t = 0f; s = Mathf.Clamp01(-c / a); }
                else
                {
                    float b = Vector3.Dot(d1, d2), denom = a * e - b * b;
                    s = denom != 0f ? Mathf.Clamp01((b * f - c * e) / denom) : 0f;
                    t = (b * s + f) / e;
                    if (t < 0f) { t = 0f; s = Mathf.Clamp01(-c / a); }
                    else if (t > 1f) { t = 1f; s = Mathf.Clamp01((b - c) / a); }
                }
            }
            return ((p1 + d1 * s) - (p2 + d2 * t)).magnitude;
        }

        static bool BoxBox(Shape x, Shape y)
        {
            List<Vector3> tests = new List<Vector3>(x.axes);
            tests.AddRange(y.axes);
            foreach (Vector3 u in x.axes) foreach (Vector3 v in y.axes) tests.Add(Vector3.Cross(u, v));
            Vector3 d = y.center - x.center;
            foreach (Vector3 axis in tests)
            {
                if (axis.sqrMagnitude < 1e-8f) continue;
                float rx = Extent(x, axis), ry = Extent(y, axis);
                if (Math.Abs(Vector3.Dot(d, axis)) > rx + ry) return false;
            }
            return true;
        }

        static float Extent(Shape s, Vector3 axis)
        {
            return s.half.x * Math.Abs(Vector3.Dot(s.axes[0], axis)) + s.half.y * Math.Abs(Vector3.Dot(s.axes[1], axis)) + s.half.z * Math.Abs(Vector3.Dot(s.axes[2], axis));
        }

        /// <summary>
        /// Sweeps the segment p-q with the given radius along dir; the nearest collider it meets within
        /// maxDistance, leaving out the ones it starts inside.
        /// </summary>
        static bool Sweep(Vector3 p, Vector3 q, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default(RaycastHit);
            Vector3 dir = direction.normalized;
            bool found = false;
            float best = maxDistance;
            foreach (Shape sh in Shapes(layerMask, queriesHitTriggers))
            {
                if (sh.Distance(p, q) <= radius) continue;
                float t = 0f;
                for (int i = 0; i < 64 && t <= best; i++)
                {
                    float d = sh.Distance(p + dir * t, q + dir * t) - radius;
                    if (d < 1e-3f)
                    {
                        best = t;
                        found = true;
                        hitInfo.collider = sh.collider;
                        hitInfo.distance = t;
                        // For a CapsuleCast this is the first segment end moved to the hit, not
                        // the contact point. Unity reports the contact point on the collider's
                        // surface.
                        hitInfo.point = p + dir * t;
                        // Always the reverse of the cast direction. Unity gives the normal of the
                        // surface that was hit.
                        hitInfo.normal = -dir;
                        break;
                    }
                    t += d;
                }
            }
            return found;
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            return Sweep(ray.origin, ray.origin, 0f, ray.direction, out hitInfo, maxDistance, layerMask);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            return Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask);
        }

        public static bool CapsuleCast(Vector3 point1, Vector3 point2, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            return Sweep(point1, point2, radius, direction, out hitInfo, maxDistance, layerMask);
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
        {
            List<Collider> result = new List<Collider>();
            foreach (Shape sh in Shapes(layerMask, queriesHitTriggers))
                if (sh.Distance(position, position) <= radius) result.Add(sh.collider);
            return result.ToArray();
        }

        static bool Reports(Collider c)
        {
            return c.attachedRigidbody != null || c is CharacterController;
        }

        static long Key(Collider x, Collider y)
        {
            long i = x.GetInstanceID(), j = y.GetInstanceID();
            return i < j ? (i << 32) | (uint)j : (j << 32) | (uint)i;
        }

        /// <summary>Once a frame: OnTriggerEnter / OnTriggerExit for the pairs that start / stop overlapping.</summary>
        internal static void StepTriggers()
        {
            List<Shape> all = Shapes(~0, true);
            HashSet<long> now = new HashSet<long>();
            List<KeyValuePair<Collider, Collider>> entered = new List<KeyValuePair<Collider, Collider>>();
            for (int i = 0; i < all.Count; i++)
                for (int j = i + 1; j < all.Count; j++)
                {
                    Collider x = all[i].collider, y = all[j].collider;
                    if (!x.isTrigger && !y.isTrigger) continue;
                    if (!Reports(x) && !Reports(y)) continue;
                    Rigidbody rx = x.attachedRigidbody, ry = y.attachedRigidbody;
                    if (x.gameObject == y.gameObject || (rx != null && rx == ry)) continue;
                    if (!all[i].Overlaps(all[j])) continue;
                    long key = Key(x, y);
                    now.Add(key);
                    if (!touching.Contains(key)) entered.Add(new KeyValuePair<Collider, Collider>(x, y));
                }
            // Only OnTriggerEnter is sent from here. Unity also sends OnTriggerStay each step
            // while a pair overlaps and OnTriggerExit when it stops.
            touching.Clear();
            touching.UnionWith(now);
            foreach (KeyValuePair<Collider, Collider> p in entered)
            {
                Send(p.Key, "OnTriggerEnter", p.Value);
                Send(p.Value, "OnTriggerEnter", p.Key);
            }
        }

        static void Send(Collider to, string message, Collider other)
        {
            if (to.destroyed || other.destroyed) return;
            to.gameObject.SendMessage(message, other, SendMessageOptions.DontRequireReceiver);
            Rigidbody body = to.attachedRigidbody;
            if (body != null && body.gameObject != to.gameObject)
                body.gameObject.SendMessage(message, other, SendMessageOptions.DontRequireReceiver);
        }

        internal static void Reset() { touching.Clear(); }
    }
}
