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

    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public float mass { get; set; } = 1f;
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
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
        static readonly string[] builtInLayers = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };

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

        /// <summary>The index of a built-in layer; the game's own layers are not set up, so -1.</summary>
        public static int NameToLayer(string layerName)
        {
            return string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(builtInLayers, layerName);
        }
    }

    public static class Physics
    {
        public static bool Raycast(Vector3 origin, Vector3 direction)
        {
            return false;
        }
    }
}
