using QuaraVio.Core;
using UnityEngine;

namespace QuaraVio.NitroChimpWTCore.Model
{
    /// <summary>
    /// A piece of an object that can be blown apart (a hazard, a bike part). It keeps its collider
    /// and renderer, and the place it had in its parent, so a destroyed piece flying free can be
    /// put back where it was.
    /// </summary>
    [AddComponentMenu("NitroChimpWT/Logic/Destructable part cache")]
    public class DestructablePartCache : BaseBehaviour
    {
        [SerializeField]
        private Collider myCollider;

        [SerializeField]
        private Renderer myRenderer;

        private bool positionCached;
        private Transform cachedParent;
        private Vector3 cachedLocalPosition;
        private Quaternion cachedLocalRotation;
        private Vector3 cachedLocalScale;

        /// <summary>
        /// The collider of the piece; looked up on the piece when not set.
        /// </summary>
        public Collider MyCollider
        {
            get
            {
                if (myCollider == null)
                {
                    myCollider = GetComponent<Collider>();
                }

                return myCollider;
            }
        }

        public bool HasCollider
        {
            get { return MyCollider != null; }
        }

        /// <summary>
        /// The renderer of the piece; looked up on the piece when not set.
        /// </summary>
        public Renderer MyRenderer
        {
            get
            {
                if (myRenderer == null)
                {
                    myRenderer = GetComponent<Renderer>();
                }

                return myRenderer;
            }
        }

        public bool HasRenderer
        {
            get { return MyRenderer != null; }
        }

        /// <summary>
        /// Remembers the parent and the local position, rotation and scale of the piece.
        /// </summary>
        public void CachePosition()
        {
            cachedParent = MyTransform.parent;
            cachedLocalPosition = MyTransform.localPosition;
            cachedLocalRotation = MyTransform.localRotation;
            cachedLocalScale = MyTransform.localScale;
            positionCached = true;
        }

        /// <summary>
        /// Puts the piece back under its parent where CachePosition found it and stops it moving.
        /// Nothing happens before CachePosition has run.
        /// </summary>
        public void RestoreChachedPosition()
        {
            if (positionCached)
            {
                MyTransform.parent = cachedParent;
                MyTransform.localPosition = cachedLocalPosition;
                MyTransform.localRotation = cachedLocalRotation;
                MyTransform.localScale = cachedLocalScale;

                if (MyRigidbody != null)
                {
                    MyRigidbody.velocity = Vector3.zero;
                    MyRigidbody.angularVelocity = Vector3.zero;
                }
            }
        }

        /// <summary>
        /// Takes the collider and renderer of the piece when the component is added or reset in
        /// the editor.
        /// </summary>
        protected virtual void Reset()
        {
            myCollider = GetComponent<Collider>();
            myRenderer = GetComponent<Renderer>();
        }
    }
}
