// Stand-in for Unity's physics module: axis-aligned box colliders, rays, sphere queries, rigidbodies
// moved each fixed step and resting on what is below them, a character controller that stands on
// colliders, fixed joints, and trigger enter and exit messages. Plain, not PhysX.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool isTrigger;
        public Vector3 center;
        internal virtual Vector3 Size => Vector3.one;
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();
        /// <summary>What moves with this collider: its rigidbody's object, or its own when it has none.</summary>
        internal Transform Body => attachedRigidbody is Rigidbody rb && rb ? rb.transform : transform;
        internal Vector3 Min => transform.position + center - Size / 2;
        internal Vector3 Max => transform.position + center + Size / 2;
        internal bool Live => !destroyed && gameObject.inScene && gameObject.activeInHierarchy;
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;
        internal override Vector3 Size => size;
    }

    public class CharacterController : Collider
    {
        public float height = 2, radius = 0.5f, stepOffset = 0.3f;
        /// <summary>
        /// The controller is an upright box, radius * 2 wide and deep and height tall, where
        /// Unity's CharacterController is a capsule.
        /// </summary>
        internal override Vector3 Size => new Vector3(radius * 2, height, radius * 2);

        /// <summary>
        /// This Move is never stopped by walls or ceilings and returns nothing. It shifts the
        /// object by the whole motion and only lifts it back onto a top it crossed. Unity's Move
        /// slides along colliders and returns CollisionFlags.
        /// </summary>
        public void Move(Vector3 motion)
        {
            float before = Min.y;
            transform.position += motion;
            Physics.Stand(this, before, stepOffset);
        }
    }

    public enum RigidbodyConstraints { None = 0, FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126 }

    public class Rigidbody : Component
    {
        public Vector3 velocity, angularVelocity;
        public float mass = 1;
        public bool useGravity = true, isKinematic;
        public RigidbodyConstraints constraints;
        [NonSerialized] internal Vector3 force, torque;

        public void AddForce(Vector3 f) => force += f;
        public void AddRelativeTorque(Vector3 t) => torque += transform.rotation * t;

        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier)
        {
            var away = transform.position - explosionPosition;
            float d = away.magnitude;
            if (d > explosionRadius) return;
            // The upwards modifier is added to the push direction here. Unity instead lowers the
            // apparent explosion point by that amount, which changes both the direction and the
            // falloff.
            var dir = (d < 1e-3f ? Vector3.up : away / d) + Vector3.up * upwardsModifier;
            force += dir.normalized * explosionForce * (1 - d / explosionRadius);
        }
    }

    public class FixedJoint : Component { }

    public struct RaycastHit
    {
        public Vector3 point;
        public float distance;
        public Collider collider;
        /// <summary>The hit rigidbody's transform, or the collider's when it has none, as in Unity.</summary>
        public Transform transform => collider.Body;
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
        static readonly HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        static List<Collider> Colliders() =>
            Engine.objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components).OfType<Collider>().ToList();

        internal static void Reset() => touching.Clear();

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo) =>
            Raycast(origin, direction, out hitInfo, float.PositiveInfinity);

        /// <summary>The nearest non-trigger box along the ray; a box the ray starts inside is not hit.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default;
            var dir = direction.normalized;
            float best = maxDistance;
            foreach (var c in Colliders())
            {
                // Triggers are always skipped here. Unity's Raycast by default also hits trigger
                // colliders.
                if (c.isTrigger || !(Enter(origin, dir, c.Min, c.Max) is float t) || t > best) continue;
                best = t;
                hitInfo = new RaycastHit { point = origin + dir * t, distance = t, collider = c };
            }
            return hitInfo.collider != null;
        }

        static float? Enter(Vector3 o, Vector3 d, Vector3 min, Vector3 max)
        {
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            float[] os = { o.x, o.y, o.z }, ds = { d.x, d.y, d.z }, mins = { min.x, min.y, min.z }, maxs = { max.x, max.y, max.z };
            for (int i = 0; i < 3; i++)
            {
                if (MathF.Abs(ds[i]) < 1e-8f)
                {
                    if (os[i] < mins[i] || os[i] > maxs[i]) return null;
                    continue;
                }
                float a = (mins[i] - os[i]) / ds[i], b = (maxs[i] - os[i]) / ds[i];
                near = MathF.Max(near, MathF.Min(a, b));
                far = MathF.Min(far, MathF.Max(a, b));
            }
            return near <= far && near >= 0 ? near : (float?)null;
        }

        static float Distance(Collider c, Vector3 p)
        {
            Vector3 min = c.Min, max = c.Max;
            var closest = new Vector3(Mathf.Clamp(p.x, min.x, max.x), Mathf.Clamp(p.y, min.y, max.y), Mathf.Clamp(p.z, min.z, max.z));
            return Vector3.Distance(closest, p);
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius) =>
            Colliders().Where(c => Distance(c, position) <= radius).ToArray();

        /// <summary>
        /// Triggers are skipped here too, while Unity's default query includes them.
        /// </summary>
        public static bool CheckSphere(Vector3 position, float radius, int layerMask) =>
            Colliders().Any(c => !c.isTrigger && (layerMask & (1 << c.gameObject.layer)) != 0 && Distance(c, position) <= radius);

        static bool Overlap(Collider a, Collider b) =>
            a.Min.x <= b.Max.x && b.Min.x <= a.Max.x && a.Min.y <= b.Max.y && b.Min.y <= a.Max.y && a.Min.z <= b.Max.z && b.Min.z <= a.Max.z;

        /// <summary>Puts a collider that moved down through the top of a solid box back on that top, with its body.</summary>
        internal static bool Stand(Collider self, float bottomBefore, float tolerance)
        {
            var root = self.transform.root;
            float bottom = self.Min.y, top = float.NegativeInfinity;
            foreach (var c in Colliders())
            {
                bool above = self.Min.x <= c.Max.x && c.Min.x <= self.Max.x && self.Min.z <= c.Max.z && c.Min.z <= self.Max.z;
                if (!c.isTrigger && c.transform.root != root && above && bottom < c.Max.y && bottomBefore >= c.Max.y - tolerance)
                    top = MathF.Max(top, c.Max.y);
            }
            if (top == float.NegativeInfinity) return false;
            self.Body.position += new Vector3(0, top - bottom, 0);
            return true;
        }

        /// <summary>One fixed step: forces, gravity, motion, resting, then trigger messages.</summary>
        internal static void Simulate(float dt)
        {
            foreach (var rb in Engine.objects.Where(o => o.activeInHierarchy).Select(o => o.GetComponent<Rigidbody>()).Where(r => r != null).ToList())
            {
                Vector3 force = rb.force, torque = rb.torque;
                rb.force = rb.torque = Vector3.zero;
                // A body with a FixedJoint is never moved by this step. Unity's FixedJoint instead
                // ties the body to a connected one and moves them together.
                if (rb.isKinematic || rb.GetComponent<FixedJoint>() != null) continue;
                // A frozen position leaves the body where it is, unspun too (FreezeAll is the only such
                // use). A frozen rotation alone only stops the spin.
                if ((rb.constraints & RigidbodyConstraints.FreezePosition) == RigidbodyConstraints.FreezePosition) continue;
                if (rb.useGravity) rb.velocity += gravity * dt;
                rb.velocity += force / rb.mass * dt;
                rb.angularVelocity += torque / rb.mass * dt;
                var own = rb.transform.Hierarchy().SelectMany(t => t.GetComponents<Collider>()).FirstOrDefault(c => !c.isTrigger && c.attachedRigidbody == rb);
                float before = own ? own.Min.y : rb.transform.position.y;
                rb.transform.position += rb.velocity * dt;
                float spin = rb.angularVelocity.magnitude * dt * Mathf.Rad2Deg;
                if (spin > 0 && (rb.constraints & RigidbodyConstraints.FreezeRotation) == 0) rb.transform.rotation = Quaternion.AngleAxis(spin, rb.angularVelocity) * rb.transform.rotation;
                if (own && rb.velocity.y <= 0 && Stand(own, before, 0.05f))
                {
                    rb.velocity = new Vector3(rb.velocity.x * 0.9f, 0, rb.velocity.z * 0.9f);
                    rb.angularVelocity *= 0.9f;
                }
            }
            var all = Colliders();
            var now = new HashSet<(Collider, Collider)>();
            // Any overlapping pair on different roots counts when either side is a trigger,
            // whether or not a rigidbody is present. Unity sends trigger messages only when one
            // side has a rigidbody or character controller.
            for (int i = 0; i < all.Count; i++)
                for (int j = i + 1; j < all.Count; j++)
                    if ((all[i].isTrigger || all[j].isTrigger) && all[i].transform.root != all[j].transform.root && Overlap(all[i], all[j]))
                        now.Add((all[i], all[j]));
            // Only enter and exit are sent; Unity also sends OnTriggerStay on each physics step
            // while a pair keeps overlapping.
            foreach (var p in now.Where(p => !touching.Contains(p)).ToList()) Message(p, "OnTriggerEnter");
            foreach (var p in touching.Where(p => !now.Contains(p) && p.Item1.Live && p.Item2.Live).ToList()) Message(p, "OnTriggerExit");
            touching.Clear();
            touching.UnionWith(now);
        }

        static void Message((Collider a, Collider b) p, string message)
        {
            foreach (var mb in p.a.gameObject.components.OfType<MonoBehaviour>().ToList()) if (mb.Running) Engine.Call(mb, message, p.b);
            foreach (var mb in p.b.gameObject.components.OfType<MonoBehaviour>().ToList()) if (mb.Running) Engine.Call(mb, message, p.a);
        }
    }
}
