/*
 * Hands out pooled pickup objects by type and registers itself as the IPickupItemFactory singleton
 * in Awake. The pickup actions resolve it, and resolve it again once IsDisposed turns true after
 * OnDestroy.
 */
using QuaraVio.Core;
using QuaraVio.Core.PreAllocatedObjects;
using QuaraVio.NitroChimpWTCore.Interfaces;
using UnityEngine;

namespace QuaraVio.NitroChimpWTCore.ComponentAction.PickupActions
{
    [AddComponentMenu("NitroChimpWT/Logic/Pickup pool factory")]
    public class PickupItemFactory : MonoBehaviour, IPickupItemFactory
    {
        [SerializeField]
        private PreAllocatedObjectManager pickupPool;

        public bool IsDisposed { get; private set; }

        /// <summary>
        /// The pool key is the enum member's name. A found object is parented under parent with
        /// zero local position and rotation; null is returned when the pool gives none.
        /// </summary>
        public PreAllocatedObject CreateItem(PickupEffectType pickupType, Transform parent)
        {
            PreAllocatedObject prealocatedObject = pickupPool.GetPreallocatedObject(pickupType.ToString());

            if(prealocatedObject != null)
            {
                Transform preallocatedTransform = prealocatedObject.GetComponent<Transform>();
                if(preallocatedTransform != null)
                {
                    preallocatedTransform.parent = parent;
                    preallocatedTransform.localPosition = Vector3.zero;
                    preallocatedTransform.localRotation = Quaternion.identity;
                }
            }

            return prealocatedObject;
        }

        private void Awake()
        {
            Quavarel.RegisterSingleton<IPickupItemFactory>(this);
        }

        /// <summary>
        /// Unregisters only once, then marks itself disposed so that cached references get
        /// replaced.
        /// </summary>
        private void OnDestroy()
        {
            if (!IsDisposed)
            {
                Quavarel.UnregisterSingleton<IPickupItemFactory>();
            }

            IsDisposed = true;
        }

        /// <summary>
        /// Unity calls Reset in the editor when the component is added or reset; it takes the pool
        /// from the same GameObject.
        /// </summary>
        private void Reset()
        {
            pickupPool = GetComponent<PreAllocatedObjectManager>();
        }
    }
}
