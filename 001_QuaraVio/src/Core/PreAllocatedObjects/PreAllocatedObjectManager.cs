using System;
using System.Collections.Generic;
using UnityEngine;

namespace QuaraVio.Core.PreAllocatedObjects {
    /// <summary>
    /// Builds one holder per pool and fills it with prefab instances; objects are handed out from
    /// Pool and returned by RecycleObject, moving between Pool and ActiveObjects.
    /// </summary>
    [AddComponentMenu("C2/PreAllocatedObjects/PreAllocatedObjectManager")]
    public class PreAllocatedObjectManager : MonoBehaviour {
		
		// the collections of pools and their options
		public ObjectPool[] objectPools;
		
		// internal
		private Dictionary<string, int> poolIndexDictionary;
		
		// when to allocate
		public bool allocateOnAwake = true;
		public bool allocateOnStart = false;
		
		// awake
		void Awake() {
			// create the index
			poolIndexDictionary = new Dictionary<string, int>(objectPools.Length);
			
			// preallocate all pools
			for(var pools = 0; pools < objectPools.Length; pools++) {
				// set inactive count based on the pool size
				objectPools[pools].InactiveObjectCount = objectPools[pools].poolSize;
				
				// create the next index value
				poolIndexDictionary.Add((objectPools[pools].poolName != "")? objectPools[pools].poolName : pools.ToString(), pools);
				
				// preallocate the size of the pools
				objectPools[pools].Pool = new List<PreAllocatedObject>(objectPools[pools].poolSize);
				// Pools are created in Awake even when allocation waits for Start, so the lists
				// and the name index exist before any getter runs.
				objectPools[pools].ActiveObjects = new List<PreAllocatedObject>(objectPools[pools].poolSize);
			}
			
			// allocate now?
			if (allocateOnAwake) {
				// With allocateOnAwake set, pools fill before any other component's Start can
				// request an object.
				AllocatePools();
			}
		}
		
		// start
		void Start() {
			// can't do both
			if (allocateOnAwake) {
				// Clearing allocateOnStart stops the pools from being filled a second time.
				allocateOnStart = false;
			} else {
				// Allocation is deferred until Start only when Awake did not already fill the
				// pools.
				if (allocateOnStart) AllocatePools();
			}
		}
        
		// allocate pools
		public void AllocatePools() {
			// Loop through each pool prefab to create their corresponding pool prefab holder and 
            // corresponding pooled game objects
            for(int pools = 0; pools < objectPools.Length; pools++) {
                // only do this if there is a prefab otherwise, we have no point
                // no point in preallocating a poolsize of 0
                if((objectPools[pools].prefab != null) && (objectPools[pools].poolSize > 0)) {
                    // set up the pool holder prefab for each pool
                    GameObject poolHolderPrefab = new GameObject(objectPools[pools].prefab.name + "_Pool");
                    // A new GameObject always carries a Transform, so this lookup is never null.
                    Transform poolHolderTransform = poolHolderPrefab.GetComponent<Transform>();
                    // set it up in the object pool data
                    objectPools[pools].PoolObject = poolHolderPrefab;
                    objectPools[pools].PoolTransform = poolHolderTransform;
                    // The holder is parented under this manager, so it moves with the manager and
                    // objects stay grouped under it.
                    poolHolderTransform.parent = this.transform;
                    poolHolderTransform.localPosition = Vector3.zero;
                    poolHolderTransform.localScale = Vector3.one;
                    // pool it
                    for(int buildSize = 0; buildSize < objectPools[pools].poolSize; buildSize++) {
                        // Each instance gets the build index appended to its name, e.g.
                        // "Bullet(Clone)_3", so instances are told apart in the hierarchy.
                        GameObject preAllocatedObject = GameObject.Instantiate(objectPools[pools].prefab) as GameObject;
                        preAllocatedObject.name += "_" + buildSize;
                        
                        PreAllocatedObject pao = preAllocatedObject.GetComponent(typeof(PreAllocatedObject)) as PreAllocatedObject;
                        if(!pao) {
                            // Prefabs without the component still work; it is added at runtime.
                            pao = preAllocatedObject.AddComponent<PreAllocatedObject>();
                        }
                        
                        // parent
                        pao.MyTransform.parent = objectPools[pools].PoolTransform;
                        pao.MyTransform.localPosition = Vector3.zero;
                        
                        // init the allocated object controller
                        pao.Init();
                        
                        // set its recycle manager
                        pao.SetOwnerPoolTransform(objectPools[pools].PoolTransform);
                        // The pool index is handed to the object so it can name its own pool when
                        // it recycles.
                        pao.SetManager(this, pools);
                        
                        // deactivate?
                        if(pao.deactivateOnRecycle) {
                            // Only objects set to deactivate on recycle start inactive; the rest
                            // stay active while they sit in the pool.
                            preAllocatedObject.SetActive(false);
                        }
                        // add to pool
                        objectPools[pools].Pool.Add(pao);
                    }
                }
            }
			// A full collection runs once after the instantiation burst.
			GC.Collect();
        }
		
		
		// get pool index by name
		public int GetPoolIndex(string poolName) {
			if(poolIndexDictionary.ContainsKey(poolName)) {
				return poolIndexDictionary[poolName];
			}
			else {
				Quavarel.LogError("Pool with name " + poolName + " does not exist in " + gameObject.name);
				// -1 signals a missing pool; GetPreallocatedObject treats any negative id as "no
				// object".
				return -1;
			}
		}
		
		// get preallocated object by pool name
		public PreAllocatedObject GetPreallocatedObject(string poolName) {
			// gets an index and calls the other getter
			return GetPreallocatedObject(GetPoolIndex(poolName));
		}
		
		// get a non active preallocatedobject from a pool
        public PreAllocatedObject GetPreallocatedObject(int poolID) {
        	// are objects available in the pool and we only allow you to call an object 
        	// from a valid pool
        	if ((poolID >= 0) && (objectPools[poolID].Pool.Count > 0)) {
        		// get the object at index 0
                PreAllocatedObject obj = objectPools[poolID].Pool[0];
                
                // And then move that pooled object to the active objects list
                objectPools[poolID].ActiveObjects.Add(obj);
                // and remove it from the inactive list
                objectPools[poolID].Pool.RemoveAt(0);
                
                // update counters
                objectPools[poolID].ActiveObjectCount = objectPools[poolID].ActiveObjects.Count;
                // The counters mirror the list sizes and are refreshed on every hand-out and
                // recycle.
                objectPools[poolID].InactiveObjectCount = objectPools[poolID].Pool.Count;
                
                // and then execute the activation code in the script
                obj.SpawnObject();
                
                return obj;
            }
            else {
                // Null is returned for an unknown pool or an empty one; the pool never grows on
                // demand.
                return null;
            }
        }
		
		// recycle an object back into the pool
		public void RecycleObject(PreAllocatedObject objectToRecycle, int poolID) {
			// move it back to the pool
			objectPools[poolID].Pool.Add(objectToRecycle);
			// remove it from the active list
			objectPools[poolID].ActiveObjects.Remove(objectToRecycle);
			
			// update counters
			objectPools[poolID].ActiveObjectCount = objectPools[poolID].ActiveObjects.Count;
			// Remove takes out only the first match, and Add does not check for duplicates, so
			// recycling the same object twice leaves it in Pool twice.
			objectPools[poolID].InactiveObjectCount = objectPools[poolID].Pool.Count;
		}
		
		// recall objects
		public void RecallObjects() {
			// recycle active pooled objects after delay
			// to make sure that everybody maintains existence for a little while longer!
			for(int pools = 0; pools < objectPools.Length; pools++) {
				for(int objects = 0; objects < objectPools[pools].ActiveObjects.Count; objects++) {
					// Recycling is only requested here; each object goes back later, so
					// ActiveObjects is not changed while this loop walks it.
					objectPools[pools].ActiveObjects[objects].RecycleObjectDelayed();
				}
			}
		}
    }
	
	// populate this in the inspector
	// each pool can have its own options
	[Serializable]
	public class ObjectPool {
		// when we come in we check all of this
		public string poolName;
		public GameObject prefab;
		/// <summary>
		/// A size of 0 or less, or a missing prefab, leaves the pool empty and without a holder.
		/// </summary>
		public int poolSize;
		
		// we don't need to see these as they are updated by the program
		private List<PreAllocatedObject> pool;
		private List<PreAllocatedObject> activeObjects;
		private GameObject poolObject;
		private Transform poolTransform;
		private int inactiveObjectCount;
		private int activeObjectCount;
		
		public List<PreAllocatedObject> Pool {
			get {
				return pool;
			}
			set {
				pool = value;
			}
		}
		
		public List<PreAllocatedObject> ActiveObjects {
			get {
				return activeObjects;
			}
			set {
				activeObjects = value;
			}
		}
		
		public GameObject PoolObject {
			get {
				return poolObject;
			}
			set {
				poolObject = value;
			}
		}
		
		public Transform PoolTransform {
			get {
				return poolTransform;
			}
			set {
				poolTransform = value;
			}
		}
		
		public int ActiveObjectCount {
			get {
				return activeObjectCount;
			}
			set {
				activeObjectCount = value;
			}
		}
		
		public int InactiveObjectCount {
			get {
				return inactiveObjectCount;
			}
			set {
				inactiveObjectCount = value;
			}
		}
	}
}
