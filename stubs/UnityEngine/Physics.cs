// Stand-in for Unity's physics, kept plain: bodies moved each fixed step with gravity and drag, a falling body resting
// on a static collider under it, and trigger/collision enter messages, a moving body tested along its path.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Unity's ForceMode has the same four modes.
    /// </summary>
    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

    public sealed class Rigidbody : Component
    {
        public Vector3 velocity, angularVelocity;
        public float mass = 1f, drag, maxAngularVelocity = 7f;
        public bool isKinematic, freezeRotation, useGravity = true;
        internal Vector3 acceleration, previousPosition;

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (this.isKinematic) return;
            if (mode == ForceMode.Force) this.acceleration += force / this.mass;
            else if (mode == ForceMode.Acceleration) this.acceleration += force;
            else if (mode == ForceMode.Impulse) this.velocity += force / this.mass;
            else this.velocity += force;
        }

        public void AddRelativeForce(Vector3 force, ForceMode mode = ForceMode.Force) { this.AddForce(this.transform.rotation * force, mode); }
    }

    public abstract class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public abstract Bounds bounds { get; }

        internal Rigidbody attachedRigidbody
        {
            get
            {
                for (var t = this.transform; t != null; t = t.parent)
                {
                    var body = t.gameObject.GetComponent<Rigidbody>();
                    if (body != null) return body;
                }
                return null;
            }
        }
    }

    public sealed class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        public override Bounds bounds
        {
            get
            {
                var result = new Bounds(this.transform.TransformPoint(this.center), Vector3.zero);
                for (int i = 0; i < 8; i++)
                {
                    var corner = this.center + Vector3.Scale(this.size * 0.5f, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1));
                    result.Encapsulate(this.transform.TransformPoint(corner));
                }
                return result;
            }
        }
    }

    public struct ContactPoint
    {
        public Vector3 point;
    }

    /// <summary>
    /// Only the other collider and a single contact point are filled in, while Unity's Collision
    /// also gives the other gameObject, rigidbody, transform and relativeVelocity.
    /// </summary>
    public sealed class Collision
    {
        public Collider collider;
        public ContactPoint[] contacts;
    }

    public static class Physics
    {
        /// <summary>
        /// Gravity is fixed and private here, while Unity exposes Physics.gravity as a settable
        /// property with this same default.
        /// </summary>
        private static readonly Vector3 gravity = new Vector3(0f, -9.81f, 0f);
        private static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
        private static HashSet<(int, int)> ignoredLayers = new HashSet<(int, int)>();

        internal static void Reset() { touching = new HashSet<(Collider, Collider)>(); ignoredLayers = new HashSet<(int, int)>(); }

        /// <summary>The project's layer collision matrix, which the host sets as the editor would.</summary>
        public static void IgnoreLayerCollision(int layer1, int layer2)
        {
            // Every call adds a pair that can never be removed, while Unity's IgnoreLayerCollision
            // takes a third argument that can turn collision back on for two layers.
            ignoredLayers.Add((layer1, layer2));
            ignoredLayers.Add((layer2, layer1));
        }

        internal static void Simulate(float dt)
        {
            var colliders = EngineHost.Active<Collider>().Where(c => c.enabled).ToList();
            var statics = colliders.Where(c => !c.isTrigger && c.attachedRigidbody == null).ToList();
            foreach (var body in EngineHost.Active<Rigidbody>())
            {
                body.previousPosition = body.transform.position;
                if (body.isKinematic) { body.acceleration = Vector3.zero; continue; }
                body.velocity += body.acceleration * dt;
                if (body.useGravity) body.velocity += gravity * dt;
                body.velocity *= Mathf.Max(0f, 1f - body.drag * dt);
                body.acceleration = Vector3.zero;
                if (body.angularVelocity.magnitude > body.maxAngularVelocity) body.angularVelocity = body.angularVelocity.normalized * body.maxAngularVelocity;
                if (!body.freezeRotation && body.angularVelocity != Vector3.zero)
                {
                    body.transform.rotation = Quaternion.Euler(body.angularVelocity * (dt * Mathf.Rad2Deg)) * body.transform.rotation;
                }
                body.transform.position += body.velocity * dt;
                // A body only comes to rest when it falls onto the top of a static collider. Unity
                // resolves contacts in every direction and between moving bodies, but here
                // overlapping bodies pass through each other.
                if (body.velocity.y < 0f) Rest(body, statics);
            }

            var now = new HashSet<(Collider, Collider)>();
            var messages = new List<(Collider, Collider, Vector3)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    Rigidbody bodyA = a.attachedRigidbody, bodyB = b.attachedRigidbody;
                    if (bodyA == null && bodyB == null || bodyA == bodyB || ignoredLayers.Contains((a.gameObject.layer, b.gameObject.layer))) continue;
                    bool trigger = a.isTrigger || b.isTrigger;
                    if (!trigger && (bodyA == null || bodyA.isKinematic) && (bodyB == null || bodyB.isKinematic)) continue;
                    if (!Overlap(a, bodyA, b, bodyB, out var point)) continue;
                    now.Add((a, b));
                    if (!touching.Contains((a, b))) messages.Add((a, b, point));
                }
            }
            touching = now;
            // Only enter messages are sent, while Unity also sends OnTriggerStay, OnTriggerExit,
            // OnCollisionStay and OnCollisionExit.
            foreach (var (a, b, point) in messages) { Notify(a, b, point); Notify(b, a, point); }
        }

        private static void Notify(Collider self, Collider other, Vector3 point)
        {
            var receivers = new List<GameObject> { self.gameObject };
            var body = self.attachedRigidbody;
            if (body != null && body.gameObject != self.gameObject) receivers.Add(body.gameObject);
            foreach (var go in receivers)
            {
                if (self.isTrigger || other.isTrigger) EngineHost.SendToObject(go, "OnTriggerEnter", other);
                else EngineHost.SendToObject(go, "OnCollisionEnter", new Collision { collider = other, contacts = new[] { new ContactPoint { point = point } } });
            }
        }

        private static void Rest(Rigidbody body, List<Collider> statics)
        {
            foreach (var own in body.gameObject.GetComponents<Collider>())
            {
                if (!own.enabled || own.isTrigger) continue;
                var box = own.bounds;
                float previousBottom = box.min.y + body.previousPosition.y - body.transform.position.y;
                foreach (var ground in statics)
                {
                    var top = ground.bounds;
                    if (box.max.x < top.min.x || box.min.x > top.max.x || box.max.z < top.min.z || box.min.z > top.max.z) continue;
                    if (box.min.y < top.max.y && previousBottom >= top.max.y - 0.001f)
                    {
                        body.transform.position += new Vector3(0f, top.max.y - box.min.y, 0f);
                        body.velocity = new Vector3(body.velocity.x, 0f, body.velocity.z);
                        return;
                    }
                }
            }
        }

        private static bool Overlap(Collider a, Rigidbody bodyA, Collider b, Rigidbody bodyB, out Vector3 point)
        {
            // Overlap is tested on world-aligned bounds. A rotated box therefore touches sooner
            // here than it would with Unity's actual box shape.
            Bounds boundsA = a.bounds, boundsB = b.bounds;
            Vector3 moveA = Path(bodyA), moveB = Path(bodyB);
            float smallest = Mathf.Max(0.01f, Mathf.Min(Smallest(boundsA), Smallest(boundsB)));
            int steps = Mathf.Min(200, Mathf.Max(1, Mathf.CeilToInt((moveA - moveB).magnitude / smallest)));
            for (int s = 1; s <= steps; s++)
            {
                float back = 1f - (float)s / steps;
                var sampleA = new Bounds(boundsA.center - moveA * back, boundsA.size);
                var sampleB = new Bounds(boundsB.center - moveB * back, boundsB.size);
                if (sampleA.Intersects(sampleB))
                {
                    point = (Vector3.Max(sampleA.min, sampleB.min) + Vector3.Min(sampleA.max, sampleB.max)) * 0.5f;
                    return true;
                }
            }
            point = Vector3.zero;
            return false;
        }

        private static Vector3 Path(Rigidbody body) { return body == null ? Vector3.zero : body.transform.position - body.previousPosition; }
        private static float Smallest(Bounds b) { return Mathf.Min(b.size.x, Mathf.Min(b.size.y, b.size.z)); }
    }
}
