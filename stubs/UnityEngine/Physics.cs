// Stand-in for the Unity engine, not the engine itself: a plain physics enough for the game's scripts
// (axis-aligned boxes, rays, bodies moved by velocity or MovePosition, contacts, breakable joints) and
// the camera's screen rays.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool isTrigger;
    }

    /// <summary>Axis-aligned in world space at the transform's position.</summary>
    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        /// <summary>
        /// The size is not multiplied by the transform's scale, and the box never turns with its
        /// rotation, unlike Unity's BoxCollider.
        /// </summary>
        internal Vector3 Min { get { return transform.position + center - size / 2; } }
        internal Vector3 Max { get { return transform.position + center + size / 2; } }
    }

    public struct RaycastHit
    {
        public Collider collider;
        public Vector3 point;
        public float distance;
    }

    public struct ContactPoint
    {
        public Vector3 normal;
    }

    public class Collision
    {
        public Collider collider;
        public ContactPoint[] contacts;
    }

    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public Vector3 angularVelocity;
        public Vector3 centerOfMass;
        public float angularDrag = 0.05f;
        public float mass = 1;
        public bool useGravity = true;
        public bool isKinematic;
        Vector3? targetPosition;
        Quaternion? targetRotation;

        public Vector3 position { get { return transform.position; } set { transform.position = value; } }
        public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }
        public void MovePosition(Vector3 position) { targetPosition = position; }
        public void MoveRotation(Quaternion rotation) { targetRotation = rotation; }

        /// <summary>
        /// Velocity changes at once, even on a kinematic body, where Unity applies the force during
        /// the next physics step and ignores it on kinematic bodies.
        /// </summary>
        public void AddForce(Vector3 force, ForceMode mode)
        {
            float dt = Time.fixedDeltaTime;
            velocity += mode == ForceMode.Force ? force * dt / mass
                : mode == ForceMode.Acceleration ? force * dt
                : mode == ForceMode.Impulse ? force / mass : force;
        }

        /// <summary>
        /// angularVelocity, angularDrag and centerOfMass play no part here, so bodies never spin on
        /// their own, unlike in Unity.
        /// </summary>
        internal void Move(float dt)
        {
            if (targetRotation.HasValue) rotation = targetRotation.Value;
            if (targetPosition.HasValue) position = targetPosition.Value;
            else if (!isKinematic)
            {
                if (useGravity) velocity += Physics.gravity * dt;
                position += velocity * dt;
            }
            targetPosition = null;
            targetRotation = null;
        }
    }

    /// <summary>Destroyed when a collision begins on its body with mass × speed into the surface above breakForce.</summary>
    public class FixedJoint : Component
    {
        public float breakForce = float.PositiveInfinity;
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
        const float Touch = 1e-3f;
        static HashSet<(BoxCollider, BoxCollider)> contacts = new HashSet<(BoxCollider, BoxCollider)>();

        static List<T> All<T>() where T : Component
        {
            return EngineHost.Components<T>().Where(c => !c.destroying).ToList();
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Raycast(ray, out hitInfo, float.PositiveInfinity); }

        /// <summary>The nearest hit, triggers included.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = RaycastAll(ray, maxDistance).OrderBy(h => h.distance).FirstOrDefault();
            return hitInfo.collider != null;
        }

        /// <summary>Every box the ray meets within the distance; one that holds the origin is met at distance 0.</summary>
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance)
        {
            var hits = new List<RaycastHit>();
            foreach (var box in All<BoxCollider>())
            {
                // With near starting at 0, a box holding the origin is hit at distance 0, while
                // Unity's raycasts do not detect colliders that the ray starts inside.
                float near = 0, far = maxDistance;
                Vector3 min = box.Min, max = box.Max;
                bool miss = false;
                for (int axis = 0; axis < 3 && !miss; axis++)
                {
                    float o = Get(ray.origin, axis), d = Get(ray.direction, axis);
                    if (Math.Abs(d) < 1e-9f) { miss = o < Get(min, axis) || o > Get(max, axis); continue; }
                    float t1 = (Get(min, axis) - o) / d, t2 = (Get(max, axis) - o) / d;
                    near = Math.Max(near, Math.Min(t1, t2));
                    far = Math.Min(far, Math.Max(t1, t2));
                    miss = near > far;
                }
                if (!miss) hits.Add(new RaycastHit { collider = box, point = ray.GetPoint(near), distance = near });
            }
            return hits.ToArray();
        }

        static float Get(Vector3 v, int axis) { return axis == 0 ? v.x : axis == 1 ? v.y : v.z; }

        static Vector3 Axis(int axis, float sign) { return new Vector3(axis == 0 ? sign : 0, axis == 1 ? sign : 0, axis == 2 ? sign : 0); }

        /// <summary>One step: bodies move, then contacts begin, last or end, and bodies are pushed out.</summary>
        internal static void Step(float dt)
        {
            var found = new HashSet<(BoxCollider, BoxCollider)>();
            var boxes = All<BoxCollider>().Where(b => !b.isTrigger).ToList();
            foreach (var body in All<Rigidbody>())
            {
                Vector3 before = body.position;
                body.Move(dt);
                Vector3 speed = (body.position - before) / dt;
                var own = body.GetComponent<BoxCollider>();
                // Trigger boxes are skipped and get no OnTriggerEnter, Stay or Exit messages here,
                // unlike Unity.
                if (own == null || own.isTrigger) continue;
                foreach (var other in boxes)
                {
                    if (other.gameObject == body.gameObject || !Overlap(own, other, body.position - before, out Vector3 normal, out float depth)) continue;
                    found.Add((own, other));
                    // A kinematic body is not pushed out but still sends collision messages, even
                    // against a box with no body, which Unity does not do.
                    if (!body.isKinematic)
                    {
                        body.position += normal * depth;
                        body.velocity -= normal * Math.Min(0, Vector3.Dot(body.velocity, normal));
                    }
                    bool begins = !contacts.Contains((own, other));
                    if (begins)
                        foreach (var joint in body.gameObject.components.OfType<FixedJoint>().ToList())
                            if (body.mass * -Vector3.Dot(speed, normal) > joint.breakForce) Object.Destroy(joint);
                    Tell(begins ? "OnCollisionEnter" : "OnCollisionStay", own, other, normal);
                }
            }
            foreach (var (own, other) in contacts.Except(found))
                if (own && other && !own.destroying && !other.destroying) Tell("OnCollisionExit", own, other, null);
            contacts = found;
        }

        // The message to the scripts of both objects, each told of the other collider; an ended contact has no points.
        static void Tell(string message, BoxCollider body, BoxCollider other, Vector3? normal)
        {
            ContactPoint[] Points(float sign) { return normal.HasValue ? new[] { new ContactPoint { normal = normal.Value * sign } } : new ContactPoint[0]; }
            EngineHost.SendTo(body.gameObject, message, new Collision { collider = other, contacts = Points(1) });
            EngineHost.SendTo(other.gameObject, message, new Collision { collider = body, contacts = Points(-1) });
        }

        // Boxes that overlap or touch; normal points from other toward body along the axis of least overlap among
        // those on which body was clear of other before it moved, from the side it was on; if none, among all.
        static bool Overlap(BoxCollider body, BoxCollider other, Vector3 moved, out Vector3 normal, out float depth)
        {
            normal = Vector3.zero;
            depth = float.MaxValue;
            bool anyClear = false;
            for (int axis = 0; axis < 3; axis++)
            {
                float intoMin = Get(body.Max, axis) - Get(other.Min, axis), intoMax = Get(other.Max, axis) - Get(body.Min, axis);
                if (intoMin < -Touch || intoMax < -Touch) return false;
                float m = Get(moved, axis);
                bool clear = intoMin - m < 0 || intoMax + m < 0, below = clear ? intoMin - m < 0 : intoMin < intoMax;
                float d = below ? intoMin : intoMax;
                if (clear && !anyClear || clear == anyClear && d < depth) { depth = d; normal = Axis(axis, below ? -1 : 1); anyClear |= clear; }
            }
            depth = Math.Max(0, depth);
            return true;
        }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60;
        public float aspect { get { return (float)Screen.width / Screen.height; } }

        /// <summary>The active camera tagged MainCamera.</summary>
        public static Camera main
        {
            // The Camera's enabled flag is not checked, unlike Unity, which takes only an enabled
            // camera.
            get { return EngineHost.ActiveObjects().Where(go => go.tag == "MainCamera").Select(go => go.GetComponent<Camera>()).FirstOrDefault(c => c != null); }
        }

        public Ray ScreenPointToRay(Vector3 p)
        {
            float tan = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            float nx = 2 * p.x / Screen.width - 1, ny = 2 * p.y / Screen.height - 1;
            // The ray starts at the camera's position, not on the near clip plane as in Unity.
            return new Ray(transform.position, transform.rotation * new Vector3(nx * tan * aspect, ny * tan, 1));
        }
    }
}
