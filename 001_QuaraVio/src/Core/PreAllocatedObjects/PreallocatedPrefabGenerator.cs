/*
 * Spawns a burst of pooled prefabs around this object: Start, or the ObjectSpawnMessage broadcast
 * that PreAllocatedObject.SpawnObject sends when sendStateMessages is set, calls Spawn, which
 * resets the counters and runs SpawnCR. SpawnCR places one random pool instance per interval
 * inside a box centered on this transform, with random rotation, until thisManyTimes instances
 * have been obtained.
 */
using UnityEngine;
using System.Collections;
using QuaraVio.Core.PreAllocatedObjects;

namespace QuaraVio.Core.PreAllocatedObjects
{
    //attach to object. Will generate an "effect" like "seed of fire" with spawnboundarys
    [AddComponentMenu("C2/PreAllocatedObjects/PreAllocatedPrefabGenerator")]
    public class PreallocatedPrefabGenerator : MonoBehaviour
    {

        /// <summary>
        /// Pool prefab indices; one is picked uniformly per instance, since the integer
        /// Random.Range excludes its upper bound.
        /// </summary>
        public int[] prefabObjectIndex;
        public PreAllocatedObjectManager pool;
        private int rndNr;
        public int thisManyTimes = 3;
        public float xWidth, yWidth, zWidth; //spawnbounds centered
        public float overThisTime = 1.0f;
        public float xRotMax, yRotMax = 180f, zRotMax;
        public bool allUseSameRotation = false;

        public bool detachToWorld = true;

        public bool spawnOnStart = true;

        //local stuff..
        private float x_cur, y_cur, z_cur;
        private float xRotCur, yRotCur, zRotCur; //on top of parent
        private float timeCounter;
        private int effectCounter;
        private float trigger;
        private Transform myTransform;
        private bool allRotationDecided = false;

        // Use this for initialization
        private void Awake()
        {
            myTransform = GetComponent<Transform>();
        }

        void Start()
        {
            // Seconds between instances, e.g. 1.0 / 3 gives about 0.333 s.
            trigger = overThisTime / thisManyTimes;
            if (spawnOnStart) Spawn();
        }

        //... prefabPool callback:
        void ObjectSpawnMessage()
        {
            Spawn();
        }

        //recursive layer setting:
        void ChangeLayerRecursively(int layer, Transform parent)
        {
            //loop some RECURSION
            if (parent == null) return;
            parent.gameObject.layer = layer;
            // Iterating a Transform visits its direct children, so the recursion reaches every
            // descendant depth-first.
            foreach (Transform thisTransf in parent)
            {
                ChangeLayerRecursively(layer, thisTransf);
            }
        }

        public void Spawn()
        {
            trigger = overThisTime / thisManyTimes;
            // Cleared on each burst so, with allUseSameRotation, every burst picks its own shared
            // rotation.
            allRotationDecided = false;
            timeCounter = 0;
            effectCounter = 0;
            StartCoroutine(SpawnCR());
        }

        IEnumerator SpawnCR()
        {
            //spawn
            Debug.Log("Spawn start = " + trigger);

            // effectCounter only grows when the pool returns an object, so failed requests are
            // retried each interval instead of counting toward the total.
            while (effectCounter < thisManyTimes)
            {
                SpawnInstance();
                yield return new WaitForSeconds(trigger);
            }
        }

        void SpawnInstance()
        {
            rndNr = Random.Range(0, prefabObjectIndex.Length);

            // Offset lies in [-width/2, width/2), e.g. xWidth 4 and Random.value 0.25 give 1 - 2 =
            // -1.
            x_cur = myTransform.position.x + Random.value * xWidth - (xWidth * 0.5f);
            y_cur = myTransform.position.y + Random.value * yWidth - (yWidth * 0.5f);
            z_cur = myTransform.position.z + Random.value * zWidth - (zWidth * 0.5f);

            if (!allUseSameRotation || !allRotationDecided)
            {
                // Random angle in [-max, max], e.g. yRotMax 180 and Random.value 0.75 give 270 -
                // 180 = 90.
                xRotCur = myTransform.rotation.x + Random.value * (xRotMax * 2) - xRotMax;
                yRotCur = myTransform.rotation.y + Random.value * (yRotMax * 2) - yRotMax;
                zRotCur = myTransform.rotation.z + Random.value * (zRotMax * 2) - zRotMax;
                allRotationDecided = true;
            }

            PreAllocatedObject preallocatedObject = pool.GetPreallocatedObject(prefabObjectIndex[rndNr]);

            if (preallocatedObject)
            {

                preallocatedObject.MyTransform.position = new Vector3(x_cur, y_cur, z_cur);
                preallocatedObject.MyTransform.rotation = myTransform.rotation;
                // Applies the random angles as Euler degrees on top of the copied generator
                // rotation.
                preallocatedObject.MyTransform.Rotate(xRotCur, yRotCur, zRotCur);
                timeCounter -= trigger;
                effectCounter++;

                // Reaches every component in the spawned hierarchy; no receiver is required.
                preallocatedObject.BroadcastMessage("EnableEmission", SendMessageOptions.DontRequireReceiver);
            }
            else Debug.Log("GetPreallocatedObject failed");
        }

    }

}
