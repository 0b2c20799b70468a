// Stand-in for the Unity engine: plain physics. Every collider is an axis-aligned box of a size
// around its transform's position; rotation is ignored. Rigidbodies integrate their linear
// velocity under gravity and their forces; rotation is not simulated, so torque and the lever arm
// of AddForceAtPosition have no effect.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Component
    {
        public Vector3 size = Vector3.one;
        public bool isTrigger;

        public Bounds bounds => new Bounds(transform.position, size);

        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody body = t.gameObject.GetComponent<Rigidbody>();
                    if (body != null) return body;
                }
                return null;
            }
        }

        public Vector3 ClosestPoint(Vector3 position)
        {
            Bounds b = bounds;
            return new Vector3(System.Math.Clamp(position.x, b.min.x, b.max.x),
                System.Math.Clamp(position.y, b.min.y, b.max.y), System.Math.Clamp(position.z, b.min.z, b.max.z));
        }

        internal bool Live => !destroyed && gameObject.activeInHierarchy;
    }

    public class MeshCollider : Collider
    {
    }

    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

    /// <summary>
    /// This stub has no isKinematic, useGravity or drag, so every live body here falls under
    /// gravity, unlike Unity, where a body can be kinematic or ignore gravity.
    /// </summary>
    public class Rigidbody : Component
    {
        /// <summary>
        /// Unlike Unity's public Rigidbody.mass, this is internal. While it stays 1, Force and
        /// Impulse act exactly like Acceleration and VelocityChange: a force of (0, 10, 0) adds 10
        /// / 1 = 10 to the acceleration.
        /// </summary>
        internal float mass = 1f;
        public Vector3 linearVelocity;
        internal Vector3 acceleration;
        internal Vector3 velocityChange;

        public Vector3 position
        {
            get => transform.position;
            set => transform.position = value;
        }

        public Vector3 worldCenterOfMass => transform.position;

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (mode == ForceMode.Force) acceleration += force / mass;
            else if (mode == ForceMode.Acceleration) acceleration += force;
            else if (mode == ForceMode.Impulse) velocityChange += force / mass;
            else velocityChange += force;
        }

        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force) => AddForce(force, mode);

        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force) { }
    }

    public struct ContactPoint
    {
        public Vector3 point;
    }

    public class Collision
    {
        public GameObject gameObject { get; internal set; }
        public ContactPoint[] contacts { get; internal set; }

        public ContactPoint GetContact(int index) => contacts[index];
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
        // The pairs touching after the last step, and whether each is a trigger pair.
        internal static Dictionary<(Collider, Collider), bool> contacts = new Dictionary<(Collider, Collider), bool>();
        const float TriggerTolerance = 1e-4f;

        /// <summary>The overlap of two boxes along their shortest axis, with the direction that moves a out of b.</summary>
        static bool Overlap(Vector3 centerA, Vector3 sizeA, Vector3 centerB, Vector3 sizeB, float tolerance, out Vector3 direction, out float depth)
        {
            direction = Vector3.zero;
            depth = float.MaxValue;
            float[] a = { centerA.x, centerA.y, centerA.z }, b = { centerB.x, centerB.y, centerB.z };
            float[] sa = { sizeA.x, sizeA.y, sizeA.z }, sb = { sizeB.x, sizeB.y, sizeB.z };
            for (int axis = 0; axis < 3; axis++)
            {
                float overlap = (sa[axis] + sb[axis]) / 2f - System.Math.Abs(a[axis] - b[axis]);
                if (overlap <= tolerance) return false;
                if (overlap < depth)
                {
                    depth = overlap;
                    float sign = a[axis] >= b[axis] ? 1f : -1f;
                    direction = new Vector3(axis == 0 ? sign : 0, axis == 1 ? sign : 0, axis == 2 ? sign : 0);
                }
            }
            return true;
        }

        public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents, Quaternion orientation)
        {
            var found = new List<Collider>();
            foreach (Collider c in Live<Collider>())
            {
                if (Overlap(center, halfExtents * 2f, c.transform.position, c.size, 0f, out _, out _)) found.Add(c);
            }
            return found.ToArray();
        }

        public static bool ComputePenetration(Collider colliderA, Vector3 positionA, Quaternion rotationA,
            Collider colliderB, Vector3 positionB, Quaternion rotationB, out Vector3 direction, out float distance)
        {
            return Overlap(positionA, colliderA.size, positionB, colliderB.size, 0f, out direction, out distance);
        }

        /// <summary>Transforms are the only state here, so there is nothing to sync.</summary>
        public static void SyncTransforms() { }

        static List<T> Live<T>() where T : Component
        {
            var found = new List<T>();
            foreach (GameObject go in EngineLoop.objects)
            {
                if (!go.activeInHierarchy) continue;
                foreach (Component c in go.components)
                {
                    if (c is T match && !c.destroyed) found.Add(match);
                }
            }
            return found;
        }

        /// <summary>
        /// Moves each rigidbody, pushes its solid colliders out of other solid ones along the axis
        /// of least overlap (zeroing the velocity into the surface), then sends the trigger and
        /// collision messages of the pairs that began, go on or ended.
        /// </summary>
        internal static void Step(float dt)
        {
            List<Collider> colliders = Live<Collider>();
            var touching = new Dictionary<(Collider, Collider), bool>();
            foreach (Rigidbody body in Live<Rigidbody>())
            {
                body.linearVelocity += body.velocityChange + (body.acceleration + gravity) * dt;
                body.acceleration = body.velocityChange = Vector3.zero;
                body.position += body.linearVelocity * dt;

                var bodyColliders = colliders.FindAll(c => c.attachedRigidbody == body);
                foreach (bool triggers in new[] { false, true })
                {
                    foreach (Collider mine in bodyColliders)
                    {
                        foreach (Collider other in colliders)
                        {
                            if (other.attachedRigidbody == body || (mine.isTrigger || other.isTrigger) != triggers) continue;
                            if (!Overlap(mine.transform.position, mine.size, other.transform.position, other.size,
                                triggers ? TriggerTolerance : 0f, out Vector3 normal, out float depth)) continue;
                            touching[(mine, other)] = triggers;
                            if (triggers) continue;
                            body.position += normal * depth;
                            float into = Vector3.Dot(body.linearVelocity, normal);
                            if (into < 0) body.linearVelocity -= normal * into;
                        }
                    }
                }
            }

            var previous = contacts;
            contacts = touching;
            foreach (var pair in touching)
            {
                Send(pair.Key, pair.Value, previous.ContainsKey(pair.Key) ? "Stay" : "Enter");
            }
            foreach (var pair in previous)
            {
                if (!touching.ContainsKey(pair.Key) && pair.Key.Item1.Live && pair.Key.Item2.Live) Send(pair.Key, pair.Value, "Exit");
            }
        }

        static void Send((Collider mine, Collider other) pair, bool trigger, string phase)
        {
            if (pair.mine.destroyed || pair.other.destroyed) return;
            GameObject bodyObject = pair.mine.attachedRigidbody.gameObject;
            if (trigger)
            {
                EngineLoop.SendToObject(bodyObject, "OnTrigger" + phase, pair.other);
                EngineLoop.SendToObject(pair.other.gameObject, "OnTrigger" + phase, pair.mine);
                return;
            }
            Vector3 point = pair.other.ClosestPoint(pair.mine.transform.position);
            // A single point stands for the whole contact: the closest point on the other box to
            // this collider's center. Unity reports the points where the shapes actually touch.
            var contact = new[] { new ContactPoint { point = point } };
            EngineLoop.SendToObject(bodyObject, "OnCollision" + phase, new Collision { gameObject = pair.other.gameObject, contacts = contact });
            EngineLoop.SendToObject(pair.other.gameObject, "OnCollision" + phase, new Collision { gameObject = bodyObject, contacts = contact });
        }
    }
}
