// A stand-in for the Unity engine: collider shapes, trigger messages and sphere queries. There are
// no rigid bodies and no walls; a character controller moves freely.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }

    /// <summary>
    /// Each shape is a convex core (a point, a segment or a box) grown by a radius.
    /// </summary>
    public abstract class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        /// <summary>
        /// The point of the core nearest to the given world position.
        /// </summary>
        internal abstract Vector3 Core(Vector3 point);
        internal virtual float Radius => 0f;
        /// <summary>
        /// How far the shape reaches from its transform's position, at most.
        /// </summary>
        internal abstract float Reach { get; }

        /// <summary>
        /// A length on the object, in world units: its largest scale, up through its parents.
        /// </summary>
        internal float Scaled(float length)
        {
            for (var t = transform; t != null; t = t.parent)
                length *= Mathf.Max(Mathf.Abs(t.localScale.x), Mathf.Max(Mathf.Abs(t.localScale.y), Mathf.Abs(t.localScale.z)));
            return length;
        }

        internal bool Live => enabled && !destroyed && gameObject.InScene && gameObject.activeInHierarchy;

        /// <summary>
        /// A position inside the shape is its own closest point.
        /// </summary>
        public Vector3 ClosestPoint(Vector3 position)
        {
            Vector3 core = Core(position);
            Vector3 d = position - core;
            float m = d.magnitude;
            return m <= Radius ? position : core + d * (Radius / m);
        }

        /// <summary>
        /// Alternating projections between the two convex cores close in on their nearest points.
        /// </summary>
        internal bool Touches(Collider other)
        {
            float bound = Reach + other.Reach;
            if ((transform.position - other.transform.position).sqrMagnitude > bound * bound) return false;
            Vector3 q = other.Core(transform.position);
            Vector3 p = Core(q);
            for (int i = 0; i < 16; i++)
            {
                q = other.Core(p);
                p = Core(q);
            }
            float reach = Radius + other.Radius;
            return (p - other.Core(p)).sqrMagnitude <= reach * reach;
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;

        internal override Vector3 Core(Vector3 point) => transform.TransformPoint(center);
        internal override float Radius => radius;
        internal override float Reach => Scaled(center.magnitude + radius);
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        internal override float Reach => Scaled(center.magnitude + size.magnitude * 0.5f);

        internal override Vector3 Core(Vector3 point)
        {
            Vector3 p = transform.InverseTransformPoint(point) - center;
            Vector3 h = size * 0.5f;
            var clamped = new Vector3(Mathf.Clamp(p.x, -h.x, h.x), Mathf.Clamp(p.y, -h.y, h.y), Mathf.Clamp(p.z, -h.z, h.z));
            return transform.TransformPoint(clamped + center);
        }
    }

    /// <summary>
    /// An upright capsule.
    /// </summary>
    public class CharacterController : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        public float height = 2f;

        internal override float Radius => radius;
        internal override float Reach => Scaled(center.magnitude + Mathf.Max(height * 0.5f, radius));

        internal override Vector3 Core(Vector3 point)
        {
            float half = Mathf.Max(0f, height * 0.5f - radius);
            Vector3 top = transform.TransformPoint(center + Vector3.up * half);
            Vector3 bottom = transform.TransformPoint(center - Vector3.up * half);
            Vector3 axis = top - bottom;
            float t = axis.sqrMagnitude > 0f ? Mathf.Clamp01(Vector3.Dot(point - bottom, axis) / axis.sqrMagnitude) : 0f;
            return bottom + axis * t;
        }

        public void Move(Vector3 motion)
        {
            transform.position += motion;
        }
    }

    public static class Physics
    {
        /// <summary>
        /// The pairs that touched in the last simulated frame.
        /// </summary>
        internal static readonly HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            return LiveColliders().Where(c =>
                (layerMask & (1 << c.gameObject.layer)) != 0 &&
                !(c.isTrigger && queryTriggerInteraction == QueryTriggerInteraction.Ignore) &&
                (c.Core(position) - position).magnitude <= radius + c.Radius).ToArray();
        }

        public static bool CheckSphere(Vector3 position, float radius, int layerMask, QueryTriggerInteraction queryTriggerInteraction) =>
            OverlapSphere(position, radius, layerMask, queryTriggerInteraction).Length > 0;

        static Collider[] LiveColliders() =>
            Object.FindObjectsOfType<Collider>().Where(c => c.Live).ToArray();

        /// <summary>
        /// Sends OnTriggerEnter when a pair with a trigger starts touching, OnTriggerStay every frame
        /// it touches, OnTriggerExit to the sides still there when it parts or one goes away.
        /// </summary>
        internal static void Simulate()
        {
            var live = LiveColliders();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < live.Length; i++)
                for (int j = i + 1; j < live.Length; j++)
                    if ((live[i].isTrigger || live[j].isTrigger) && live[i].Touches(live[j]))
                        now.Add((live[i], live[j]));

            foreach (var (a, b) in now)
            {
                if (!touching.Contains((a, b))) Send(a, b, "OnTriggerEnter");
                Send(a, b, "OnTriggerStay");
            }
            foreach (var (a, b) in touching.Where(p => !now.Contains(p)).ToArray())
                Send(a, b, "OnTriggerExit");

            touching.Clear();
            touching.UnionWith(now);
        }

        /// <summary>
        /// Every behaviour on each side hears it, disabled ones included.
        /// </summary>
        static void Send(Collider a, Collider b, string message)
        {
            if (a.Live)
                foreach (var mb in a.gameObject.components.OfType<MonoBehaviour>().ToArray()) Engine.Send(mb, message, b);
            if (b.Live)
                foreach (var mb in b.gameObject.components.OfType<MonoBehaviour>().ToArray()) Engine.Send(mb, message, a);
        }
    }
}
