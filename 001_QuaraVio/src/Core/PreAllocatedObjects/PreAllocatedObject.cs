using UnityEngine;
using System.Collections;

/// <summary>
/// PreAllocatedObject
/// 
/// References a prefab to object pool index to
/// this object must exist as a prefab in the PreAllocatedObjectManager prefab list.
/// 
/// Also handles state, initalization and recycling. This class uses the SendMessage function to communicate with the GameObjet this is attatched to
/// so keep references to unity functions. (like checking if spawned GameObjecy exists.. will result in NULLREFERENCE because this class is destroyed upon recycle.
/// name them other names.
/// 
/// Other behaviours in the GameObjet that needs to interact with the "state system" should implement their on OnObjectInit, OnObjectSpawed, OnObjectRecycled handlers.
/// 
/// </summary>
namespace QuaraVio.Core.PreAllocatedObjects
{
    [AddComponentMenu("C2/PreAllocatedObjects/PreAllocatedObject")]
    public class PreAllocatedObject : MonoBehaviour
    {
        /// <summary>
        /// Optional payload to be passed in when spawning object
        /// Example could be a reference to a player version of a prefab object
        /// </summary>
        public Object dataPayload;
        public bool debug;

        public System.Action OnObjectInit { get; set; }
        public System.Action OnObjectSpawed { get; set; }
        public System.Action OnObjectRecycled { get; set; }

        public bool deactivateOnRecycle = true;
        public bool sendStateMessages = false;

        /// <summary>
        /// Starts true so an object counts as inactive until SpawnObject runs.
        /// </summary>
        private bool recycled = true;

        private PreAllocatedObjectManager preAllocatedObjectManager;
        private int objectPoolID;
        private GameObject myGameObject;
        private Transform myTransform;
        private Transform ownerPoolTransform;
        private bool pendingRecycle;
        private bool poolManaged;

        /// <summary>
        /// Looks up the Transform once and caches it for later calls.
        /// </summary>
        public Transform MyTransform
        {
            get
            {
                if (myTransform == null)
                {
                    myTransform = GetComponent<Transform>();
                }

                return myTransform;
            }
        }

        public GameObject MyGameObject
        {
            get
            {
                if (myGameObject == null)
                {
                    myGameObject = gameObject;
                }
                return myGameObject;
            }
            set
            {
                myGameObject = value;
            }
        }

        public bool IsActive
        {
            get
            {
                return !recycled;
            }
        }

        public bool PoolManaged
        {
            get
            {
                return poolManaged;
            }
        }

        public void SetOwnerPoolTransform(Transform ownerPool)
        {
            ownerPoolTransform = ownerPool;
        }

        /// <summary>
        /// Resets the object to recycled, so a newly pooled object reports IsActive false until it
        /// is spawned.
        /// </summary>
        public void SetManager(PreAllocatedObjectManager manager, int poolID)
        {
            preAllocatedObjectManager = manager;
            objectPoolID = poolID;
            recycled = true;
            poolManaged = true;
        }

        /// <summary>
        /// Fills the caches before ObjectInit runs, so overrides and handlers can use the cached
        /// GameObject and Transform. The order is always the virtual hook, then the delegate, then
        /// the broadcast.
        /// </summary>
        public void Init()
        {
            if (myGameObject == null)
            {
                myGameObject = gameObject;
            }

            if (myTransform == null)
            {
                myTransform = GetComponent<Transform>();
            }

            ObjectInit();

            if (OnObjectInit != null)
            {
                OnObjectInit();
            }

            if (sendStateMessages)
            {
                BroadcastMessage("ObjectInitMessage", SendMessageOptions.DontRequireReceiver);
            }
        }

        /// <summary>
        /// Init must run first, because this reads the myGameObject field directly rather than
        /// through MyGameObject.
        /// </summary>
        public void SpawnObject()
        {
            // Cleared before any handler runs, so handlers already see IsActive as true.
            recycled = false;

            if (deactivateOnRecycle)
            {
                myGameObject.SetActive(true);
            }

            ObjectSpawned();

            if (OnObjectSpawed != null)
            {
                OnObjectSpawed();
            }

            if (sendStateMessages)
            {
                BroadcastMessage("ObjectSpawnMessage", SendMessageOptions.DontRequireReceiver);
            }
        }

        /// <summary>
        /// Does nothing if SetManager was never called or the object is already recycled, so a
        /// second call is harmless.
        /// </summary>
        public void RecycleObject()
        {
            if (preAllocatedObjectManager != null && !recycled)
            {
                // The hook runs while the object is still active, before it is deactivated and
                // handed back.
                ObjecyRecycle();

                if (sendStateMessages)
                {
                    BroadcastMessage("ObjectRecycleMessage", SendMessageOptions.DontRequireReceiver);
                }

                if (deactivateOnRecycle)
                {
                    myGameObject.SetActive(false);
                }

                preAllocatedObjectManager.RecycleObject(this, objectPoolID);

                // Set only after the manager has taken the object back.
                recycled = true;
                pendingRecycle = false;

                // Needs SetOwnerPoolTransform to have been called, since its position is read on
                // the next line.
                myTransform.parent = ownerPoolTransform; // ownerPoolTransform
                myTransform.position = ownerPoolTransform.position; // ownerPoolTransform.position

                if (OnObjectRecycled != null)
                {
                    OnObjectRecycled();
                }
            }
        }

        /// <summary>
        /// Only one delayed recycle can be pending at a time. Further calls are dropped until it
        /// finishes.
        /// </summary>
        public void RecycleObjectDelayed()
        {
            if (pendingRecycle)
            {
                // Don't call again if already doing so
                return;
            }

            StartCoroutine(RecycleObjectDelayedCR());
        }

        private IEnumerator RecycleObjectDelayedCR()
        {
            pendingRecycle = true;

            // Waits one frame before recycling.
            yield return null;

            RecycleObject();

            pendingRecycle = false;
        }

        // Called to release this prefab instance.
        private void Destroy()
        {
            preAllocatedObjectManager = null;
            myGameObject = null;
            myTransform = null;
            dataPayload = null;
        }

        // override this to take care of indivitual prefab & script states on object spawn
        // Called once after initial load
        protected virtual void ObjectInit()
        {
            if (debug && Debug.isDebugBuild)
            {
                Quavarel.Log("ObjectInit");
            }
        }

        // override this to take care of indivitual prefab states on object spawn
        // Called on object spawn
        protected virtual void ObjectSpawned()
        {
            if (debug && Debug.isDebugBuild)
            {
                Quavarel.Log("ObjectSpawned");
            }
        }

        // override this to take care of indivitual prefab & script states on object recycle
        // Called on object recycle (wait for sound.. delayed recycle etc.)
        protected virtual void ObjecyRecycle()
        {
            if (debug && Debug.isDebugBuild)
            {
                Quavarel.Log("ObjecyRecycle");
            }
        }

    }
}
