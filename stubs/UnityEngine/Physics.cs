// Stand-in for the Unity engine's physics: colliders and rigidbodies are plain holders of the
// values the code sets and reads. There is no simulation: rays and overlaps hit nothing, and
// collision/trigger messages are sent only when something calls them.
using System;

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

    /// <summary>A wheel with no ground under it: nothing is simulated, so it is never grounded.</summary>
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

        public bool isGrounded
        {
            get { return false; }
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
        /// <summary>Nothing is hit by a ray here, so it keeps neither end.</summary>
        public Ray(Vector3 origin, Vector3 direction)
        {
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

    /// <summary>There are no physics shapes in the scene: every ray and overlap hits nothing.</summary>
    public static class Physics
    {
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo)
        {
            hitInfo = default(RaycastHit);
            return false;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default(RaycastHit);
            return false;
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default(RaycastHit);
            return false;
        }

        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default(RaycastHit);
            return false;
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
        {
            return new Collider[0];
        }

        public static int OverlapSphereNonAlloc(Vector3 position, float radius, Collider[] results, int layerMask)
        {
            return 0;
        }
    }
}
