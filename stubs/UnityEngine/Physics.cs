// Stand-in for the Unity engine's physics, in plain form: bodies integrate forces, gravity and
// drag once a frame; colliders are boxes in world space with rotation ignored. Triggers send
// OnTriggerEnter/OnTriggerExit; solid colliders push bodies out and send OnCollisionEnter once.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Component
    {
        [SerializeField] private bool m_Enabled = true;
        public bool isTrigger;
        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

        internal virtual Vector3 HalfExtents => Vector3.zero;
        internal Vector3 Min => transform.position - HalfExtents;
        internal Vector3 Max => transform.position + HalfExtents;
    }

    public sealed class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;
        internal override Vector3 HalfExtents => Vector3.Scale(transform.lossyScale, size) * 0.5f;
    }

    public sealed class Rigidbody : Component
    {
        public Vector3 velocity;
        public float mass = 1f;
        public float drag;
        private Vector3 m_Force;

        public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }

        public void AddForce(Vector3 force) { m_Force += force / mass; }

        /// <summary>
        /// Every body here gets gravity and moves; Unity's Rigidbody can opt out through useGravity
        /// or isKinematic.
        /// </summary>
        internal void Integrate(float dt)
        {
            var acceleration = m_Force + Physics.gravity;
            m_Force = Vector3.zero;
            velocity = (velocity + acceleration * dt) * Math.Max(0f, 1f - drag * dt);
            transform.position += velocity * dt;
        }
    }

    public class Collision
    {
        public Vector3 relativeVelocity { get; internal set; }
    }

    public static class Physics
    {
        const float CONTACT_SLOP = 0.02f;
        /// <summary>
        /// Gravity is fixed here; Unity's Physics.gravity is public and can be set.
        /// </summary>
        internal static readonly Vector3 gravity = new Vector3(0f, -9.81f, 0f);
        static readonly HashSet<(Collider, Collider)> s_Touching = new HashSet<(Collider, Collider)>();

        internal static void Reset() { s_Touching.Clear(); }

        internal static void Simulate(float dt)
        {
            if (dt <= 0f)
                return;
            var colliders = Object.FindObjectsOfType<Collider>().Where(c => c.enabled).ToList();
            var bodies = Object.FindObjectsOfType<Rigidbody>();
            foreach (var body in bodies)
                body.Integrate(dt);
            var touching = new HashSet<(Collider, Collider)>();
            foreach (var body in bodies)
            {
                foreach (var own in body.GetComponents<Collider>().Where(c => c.enabled))
                {
                    foreach (var other in colliders.Where(c => c.gameObject != body.gameObject))
                    {
                        var pair = (own, other);
                        bool trigger = own.isTrigger || other.isTrigger;
                        if (!Overlap(own, other, trigger ? 0f : CONTACT_SLOP))
                            continue;
                        touching.Add(pair);
                        bool started = !s_Touching.Contains(pair);
                        if (trigger)
                        {
                            if (started)
                                Send(own, other, "OnTriggerEnter");
                            continue;
                        }
                        var relative = body.velocity - (other.GetComponent<Rigidbody>()?.velocity ?? Vector3.zero);
                        if (Overlap(own, other, 0f))
                            PushOut(body, own, other);
                        if (started)
                            Send(own, other, "OnCollisionEnter", new Collision { relativeVelocity = relative });
                    }
                }
            }
            // Only trigger exits are sent; unlike Unity, there are no OnCollisionExit,
            // OnCollisionStay or OnTriggerStay messages.
            foreach (var pair in s_Touching.Where(p => !touching.Contains(p) && p.Item1 && p.Item2 && p.Item1.enabled && p.Item2.enabled && (p.Item1.isTrigger || p.Item2.isTrigger)))
                Send(pair.Item1, pair.Item2, "OnTriggerExit");
            s_Touching.Clear();
            s_Touching.UnionWith(touching);
        }

        static bool Overlap(Collider a, Collider b, float slop)
        {
            Vector3 aMin = a.Min, aMax = a.Max, bMin = b.Min, bMax = b.Max;
            return aMin.x < bMax.x + slop && bMin.x < aMax.x + slop && aMin.y < bMax.y + slop && bMin.y < aMax.y + slop
                && aMin.z < bMax.z + slop && bMin.z < aMax.z + slop;
        }

        /// <summary>
        /// Moves the body out along the axis of least overlap and removes its velocity into the
        /// surface.
        /// </summary>
        static void PushOut(Rigidbody body, Collider own, Collider other)
        {
            Vector3 aMin = own.Min, aMax = own.Max, bMin = other.Min, bMax = other.Max;
            var pushes = new[]
            {
                new Vector3(bMax.x - aMin.x, 0f, 0f), new Vector3(bMin.x - aMax.x, 0f, 0f),
                new Vector3(0f, bMax.y - aMin.y, 0f), new Vector3(0f, bMin.y - aMax.y, 0f),
                new Vector3(0f, 0f, bMax.z - aMin.z), new Vector3(0f, 0f, bMin.z - aMax.z),
            };
            var push = pushes.OrderBy(p => p.magnitude).First();
            var normal = push.normalized;
            body.transform.position += push;
            float into = Vector3.Dot(body.velocity, normal);
            if (into < 0f)
                body.velocity -= normal * into;
        }

        static void Send(Collider own, Collider other, string message, object collision = null)
        {
            Engine.SendTo(own.gameObject, message, collision ?? other);
            Engine.SendTo(other.gameObject, message, collision ?? own);
        }
    }
}
