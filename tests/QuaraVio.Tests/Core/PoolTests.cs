using QuaraVio.Core.PreAllocatedObjects;
using UnityEngine;
using Xunit;

namespace QuaraVio.Tests.Core
{
    /// <summary>C6: preallocated objects handed out, recycled and scatter-spawned.</summary>
    public class PoolTests
    {
        public PoolTests()
        {
            // xUnit builds a new instance for each test, so every test here starts from a freshly
            // started core scene.
            CoreScene.Start();
        }

        /// <summary>A prefab is an asset: inactive, so its scripts only run in its copies.</summary>
        internal static GameObject Prefab(string name)
        {
            var prefab = new GameObject(name);
            prefab.SetActive(false);
            return prefab;
        }

        /// <summary>
        /// Built inactive and switched on only once the pools are set, so the manager wakes with
        /// them as a loaded scene's would.
        /// </summary>
        internal static PreAllocatedObjectManager Pool(params ObjectPool[] pools)
        {
            var go = new GameObject("Pools");
            go.SetActive(false);
            var manager = go.AddComponent<PreAllocatedObjectManager>();
            manager.objectPools = pools;
            go.SetActive(true);
            return manager;
        }

        [Fact]
        public void C6_ObjectsAreHandedOutUntilThePoolIsEmptyAndComeBackWhenRecycled()
        {
            var spark = Prefab("Spark");
            var timed = spark.AddComponent<RecycleThisTimed>();
            timed.recycleTime = 0.5f;
            spark.AddComponent<PreAllocatedObject>().sendStateMessages = true;
            var manager = Pool(new ObjectPool { poolName = "sparks", prefab = spark, poolSize = 2 });

            var first = manager.GetPreallocatedObject("sparks");
            // Index 0 is the same pool as the name "sparks"; this second take empties a pool of
            // two.
            var second = manager.GetPreallocatedObject(0);

            Assert.True(first.IsActive && first.gameObject.activeSelf);
            Assert.NotSame(first, second);
            // An empty pool gives null rather than growing.
            Assert.Null(manager.GetPreallocatedObject("sparks"));
            Assert.Equal(2, manager.objectPools[0].ActiveObjectCount);

            first.RecycleObject();
            Assert.False(first.gameObject.activeSelf);
            Assert.Equal(1, manager.objectPools[0].InactiveObjectCount);

            // Thirty frames outlast the 0.5 s recycle time, so the second object returns on its
            // own.
            EngineLoop.Run(30);
            Assert.False(second.IsActive);
            Assert.Equal(2, manager.objectPools[0].InactiveObjectCount);
        }

        [Fact]
        public void AnUnknownPoolGivesNothing()
        {
            var manager = Pool(new ObjectPool { poolName = "sparks", prefab = Prefab("Spark"), poolSize = 1 });

            Assert.Null(manager.GetPreallocatedObject("smoke"));
            Assert.Equal(-1, manager.GetPoolIndex("smoke"));
        }

        [Fact]
        public void TheGeneratorScattersItsSpawnsOverTimeInsideItsBox()
        {
            var manager = Pool(new ObjectPool { poolName = "debris", prefab = Prefab("Debris"), poolSize = 5 });
            var generatorObject = new GameObject("Generator");
            generatorObject.SetActive(false);
            generatorObject.transform.position = new Vector3(10f, 0f, 0f);
            var generator = generatorObject.AddComponent<PreallocatedPrefabGenerator>();
            generator.pool = manager;
            generator.prefabObjectIndex = new[] { 0 };
            generator.thisManyTimes = 3;
            generator.overThisTime = 0.3f;
            generator.xWidth = 4f;
            generatorObject.SetActive(true);

            // The first of the three spawns comes on the very first frame.
            EngineLoop.Step();
            Assert.Equal(1, manager.objectPools[0].ActiveObjectCount);

            EngineLoop.Run(20);
            Assert.Equal(3, manager.objectPools[0].ActiveObjectCount);
            foreach (var debris in manager.objectPools[0].ActiveObjects)
            {
                // The box is xWidth wide around the generator: 10 ± 4 / 2 gives 8 to 12.
                Assert.InRange(debris.MyTransform.position.x, 8f, 12f);
            }
        }
    }
}
