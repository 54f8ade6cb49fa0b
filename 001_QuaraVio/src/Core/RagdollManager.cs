using UnityEngine;

namespace QuaraVio.Core
{
    /// <summary>
    /// Switches a character's body between its animation and physics. Renderers are indexed by
    /// RagdollRendererType (body, hands, head); the bones are the rigidbodies. Arrays left empty in
    /// the prefab are filled from the children.
    /// </summary>
    [AddComponentMenu("C2/Ragdoll/Ragdoll Manager")]
    public class RagdollManager : MonoBehaviour
    {
        [SerializeField]
        private Rigidbody[] ragdollRigidbodies;
        [SerializeField]
        private Renderer[] ragdollRenderes;
        [SerializeField]
        private SkinnedMeshRenderer skinnedMeshRenderer;

        private Transform myTransform;
        private Vector3[] cachedPositions;
        private Quaternion[] cachedRotations;

        public Rigidbody[] RagdollRigidbodies
        {
            get { return ragdollRigidbodies; }
        }

        public Renderer[] RagdollRenderes
        {
            get { return ragdollRenderes; }
        }

        public SkinnedMeshRenderer SkinnedMeshRenderer
        {
            get { return skinnedMeshRenderer; }
        }

        public Transform MyTransform
        {
            get
            {
                if (myTransform == null)
                {
                    myTransform = transform;
                }
                return myTransform;
            }
        }

        private void Awake()
        {
            if (ragdollRigidbodies == null || ragdollRigidbodies.Length == 0)
            {
                ragdollRigidbodies = GetComponentsInChildren<Rigidbody>(true);
            }
            if (ragdollRenderes == null || ragdollRenderes.Length == 0)
            {
                ragdollRenderes = GetComponentsInChildren<Renderer>(true);
            }
            if (skinnedMeshRenderer == null)
            {
                skinnedMeshRenderer = GetComponentInChildren<SkinnedMeshRenderer>(true);
            }
        }

        /// <summary>
        /// Active bones follow physics; inactive ones are kinematic and follow the animation.
        /// </summary>
        public void ActivateRagdoll(bool active)
        {
            for (int i = 0; i < ragdollRigidbodies.Length; i++)
            {
                ragdollRigidbodies[i].isKinematic = !active;
            }
        }

        /// <summary>
        /// Remembers each bone's local pose for RestoreChachedPosition.
        /// </summary>
        public void CachePosition()
        {
            cachedPositions = new Vector3[ragdollRigidbodies.Length];
            cachedRotations = new Quaternion[ragdollRigidbodies.Length];
            for (int i = 0; i < ragdollRigidbodies.Length; i++)
            {
                cachedPositions[i] = ragdollRigidbodies[i].transform.localPosition;
                cachedRotations[i] = ragdollRigidbodies[i].transform.localRotation;
            }
        }

        /// <summary>
        /// Puts the bones back in the cached pose; does nothing before a pose was cached.
        /// </summary>
        public void RestoreChachedPosition()
        {
            if (cachedPositions == null)
            {
                return;
            }
            for (int i = 0; i < ragdollRigidbodies.Length && i < cachedPositions.Length; i++)
            {
                ragdollRigidbodies[i].transform.localPosition = cachedPositions[i];
                ragdollRigidbodies[i].transform.localRotation = cachedRotations[i];
            }
        }

        public void SetMaterial(Material material)
        {
            for (int i = 0; i < ragdollRenderes.Length; i++)
            {
                ragdollRenderes[i].material = material;
            }
        }

        /// <summary>
        /// Sets the material of the renderer that the type names; None or a missing renderer
        /// changes nothing.
        /// </summary>
        public void SetMaterialToIndexedRenderer(Material material, RagdollRendererType rendererType)
        {
            int index = (int)rendererType;
            if (index >= 0 && index < ragdollRenderes.Length && ragdollRenderes[index] != null)
            {
                ragdollRenderes[index].material = material;
            }
        }
    }
}
