// Stand-in for the Unity engine's physics: colliders and rigidbodies are plain holders of the
// values the code sets and reads. There is no simulation: nothing moves by forces, and
// collision/trigger messages are sent only when something calls them. Rays, sphere casts and
// sphere overlaps answer from the enabled colliders of active objects, each taken as its bounds,
// and a wheel is grounded where such a ray down from it meets the ground.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        /// <summary>The world box of the collider; a plain collider is a point at its transform.</summary>
        public virtual Bounds bounds
        {
            get { return new Bounds(transform.position, Vector3.zero); }
        }

        public Rigidbody attachedRigidbody
        {
            get { return GetComponentInParent<Rigidbody>(); }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        public override Bounds bounds
        {
            get
            {
                Vector3 worldSize = Vector3.Scale(size, transform.lossyScale);
                worldSize = new Vector3(Mathf.Abs(worldSize.x), Mathf.Abs(worldSize.y), Mathf.Abs(worldSize.z));
                return new Bounds(transform.TransformPoint(center), worldSize);
            }
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;

        public override Bounds bounds
        {
            get
            {
                Vector3 scale = transform.lossyScale;
                float worldRadius = radius * Mathf.Max(Mathf.Abs(scale.x), Mathf.Max(Mathf.Abs(scale.y), Mathf.Abs(scale.z)));
                return new Bounds(transform.TransformPoint(center), Vector3.one * (worldRadius * 2f));
            }
        }
    }

    public class MeshCollider : Collider
    {
    }

    /// <summary>A wheel: nothing is simulated, but it touches what its suspension reaches.</summary>
    public class WheelCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float suspensionDistance { get; set; } = 0.3f;
        public JointSpring suspensionSpring { get; set; }
        public WheelFrictionCurve forwardFriction { get; set; } = new WheelFrictionCurve { stiffness = 1f };
        public WheelFrictionCurve sidewaysFriction { get; set; } = new WheelFrictionCurve { stiffness = 1f };
        public float motorTorque { get; set; }
        public float brakeTorque { get; set; }

        /// <summary>
        /// While enabled, whether a ray straight down from the wheel's centre, of its radius plus
        /// its suspension travel, hits a solid collider of another body.
        /// </summary>
        public bool isGrounded
        {
            get
            {
                Rigidbody body = attachedRigidbody;
                RaycastHit hit;
                return enabled && Physics.Cast(transform.TransformPoint(center), 0f, Vector3.down, out hit, radius + suspensionDistance,
                    Physics.Colliders(Physics.DefaultRaycastLayers).Where(other => other != this && !other.isTrigger && (body == null || other.attachedRigidbody != body)));
            }
        }
    }

    public struct WheelFrictionCurve
    {
        public float stiffness { get; set; }
    }

    public enum ForceMode
    {
        Force = 0,
        VelocityChange = 2,
        Acceleration = 5
    }

    public enum RigidbodyInterpolation
    {
        None,
        Interpolate
    }

    public enum RigidbodyConstraints
    {
        None = 0
    }

    public enum CollisionDetectionMode
    {
        Discrete = 0,
        ContinuousDynamic = 2
    }

    /// <summary>Forces act only in the physics step, which does not run here: velocity is what the code sets.</summary>
    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public float mass { get; set; } = 1f;
        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;
        public float maxAngularVelocity { get; set; } = 7f;
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
        public bool freezeRotation { get; set; }
        public Vector3 centerOfMass { get; set; }
        public RigidbodyInterpolation interpolation { get; set; }
        public RigidbodyConstraints constraints { get; set; }
        public CollisionDetectionMode collisionDetectionMode { get; set; }

        public Vector3 worldCenterOfMass
        {
            get { return transform.TransformPoint(centerOfMass); }
        }

        public void AddForce(Vector3 force)
        {
        }

        public void AddForce(Vector3 force, ForceMode mode)
        {
        }

        public void AddRelativeForce(Vector3 force)
        {
        }

        public void AddRelativeForce(Vector3 force, ForceMode mode)
        {
        }

        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode)
        {
        }

        public void AddTorque(Vector3 torque, ForceMode mode)
        {
        }

        public void AddRelativeTorque(Vector3 torque)
        {
        }

        public void Sleep()
        {
        }

        /// <summary>Puts the body at the position (Unity does so in the next physics step).</summary>
        public void MovePosition(Vector3 position)
        {
            transform.position = position;
        }
    }

    public struct ContactPoint
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public Collider thisCollider { get; set; }
        public Collider otherCollider { get; set; }
    }

    /// <summary>What a test or the code hands to OnCollisionEnter: nothing collides by itself here.</summary>
    public class Collision
    {
        public ContactPoint[] contacts { get; set; } = new ContactPoint[0];
        public Collider collider { get; set; }
        public Vector3 relativeVelocity { get; set; }
        public Vector3 impulse { get; set; }

        public GameObject gameObject
        {
            get { return collider == null ? null : collider.gameObject; }
        }
    }

    public struct Ray
    {
        internal readonly Vector3 origin;
        internal readonly Vector3 direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction.normalized;
        }
    }

    public struct JointSpring
    {
        public float spring;
        public float damper;
    }

    public class HingeJoint : Component
    {
        public bool useSpring { get; set; }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; set; }

        public Transform transform
        {
            get { return collider == null ? null : collider.transform; }
        }
    }

    public struct LayerMask
    {
        static readonly string[] builtInLayers = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "", "Vehicle" };

        int maskValue;

        public int value
        {
            get { return maskValue; }
            set { maskValue = value; }
        }

        public static implicit operator int(LayerMask mask)
        {
            return mask.maskValue;
        }

        public static implicit operator LayerMask(int intVal)
        {
            return new LayerMask { maskValue = intVal };
        }

        /// <summary>
        /// The index of a built-in layer or of the game's vehicle layer (9, where Motorcycle.Reset
        /// puts the bikes); the game's other layers are not set up, so -1.
        /// </summary>
        public static int NameToLayer(string layerName)
        {
            return string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(builtInLayers, layerName);
        }
    }

    /// <summary>
    /// Queries over the enabled colliders of active objects on the mask's layers, each collider
    /// taken as its bounds box. Triggers are hit too, as Unity's queries do by default. A ray hits
    /// the nearest box it enters (slab test), not one it starts inside; a sphere cast is the ray
    /// against the boxes grown by the radius; an overlap takes the boxes within the radius.
    /// </summary>
    public static class Physics
    {
        /// <summary>Every layer but Ignore Raycast (2), as Unity's default ray mask.</summary>
        internal const int DefaultRaycastLayers = ~(1 << 2);

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo)
        {
            return SphereCast(origin, 0f, direction, out hitInfo, Mathf.Infinity, DefaultRaycastLayers);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            return SphereCast(origin, 0f, direction, out hitInfo, maxDistance, layerMask);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            return SphereCast(ray.origin, 0f, ray.direction, out hitInfo, maxDistance, layerMask);
        }

        /// <summary>The nearest hit within maxDistance; the point is where the sphere touches the box.</summary>
        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            return Cast(origin, radius, direction, out hitInfo, maxDistance, Colliders(layerMask));
        }

        internal static bool Cast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, IEnumerable<Collider> colliders)
        {
            hitInfo = default(RaycastHit);
            direction = direction.normalized;
            if (direction == Vector3.zero)
            {
                return false;
            }
            bool found = false;
            foreach (Collider collider in colliders)
            {
                Bounds box = collider.bounds;
                box.extents += Vector3.one * radius;
                float distance;
                Vector3 normal;
                if (Enters(box, origin, direction, out distance, out normal) && distance <= maxDistance && (!found || distance < hitInfo.distance))
                {
                    found = true;
                    hitInfo = new RaycastHit { point = origin + direction * distance - normal * radius, normal = normal, distance = distance, collider = collider };
                }
            }
            return found;
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
        {
            return Colliders(layerMask).Where(collider =>
            {
                Bounds box = collider.bounds;
                Vector3 closest = Vector3.Max(box.min, Vector3.Min(position, box.max));
                return (closest - position).sqrMagnitude <= radius * radius;
            }).ToArray();
        }

        /// <summary>Fills results with as many overlapping colliders as it holds and returns their count.</summary>
        public static int OverlapSphereNonAlloc(Vector3 position, float radius, Collider[] results, int layerMask)
        {
            Collider[] found = OverlapSphere(position, radius, layerMask);
            int count = Mathf.Min(found.Length, results.Length);
            Array.Copy(found, results, count);
            return count;
        }

        internal static IEnumerable<Collider> Colliders(int layerMask)
        {
            return Object.FindObjectsOfType<Collider>().Where(collider => collider.enabled && (layerMask & (1 << collider.gameObject.layer)) != 0);
        }

        /// <summary>
        /// Slab test: the distance along the ray where it enters the box and the face it enters by.
        /// False when it misses, or starts inside or past the box.
        /// </summary>
        static bool Enters(Bounds box, Vector3 origin, Vector3 direction, out float distance, out Vector3 normal)
        {
            distance = float.NegativeInfinity;
            normal = Vector3.zero;
            float exit = float.PositiveInfinity;
            Vector3 lo = box.min, hi = box.max;
            for (int axis = 0; axis < 3; axis++)
            {
                if (direction[axis] == 0f)
                {
                    if (origin[axis] < lo[axis] || origin[axis] > hi[axis])
                    {
                        return false;
                    }
                    continue;
                }
                float near = ((direction[axis] > 0f ? lo[axis] : hi[axis]) - origin[axis]) / direction[axis];
                float far = ((direction[axis] > 0f ? hi[axis] : lo[axis]) - origin[axis]) / direction[axis];
                if (near > distance)
                {
                    distance = near;
                    normal = Vector3.zero;
                    normal[axis] = direction[axis] > 0f ? -1f : 1f;
                }
                exit = Mathf.Min(exit, far);
            }
            return distance >= 0f && distance <= exit;
        }
    }
}
