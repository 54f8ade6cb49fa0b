using System.Collections.Generic;
using QuaraVio.Contracts.Trace;
using QuaraVio.Core.EventAggregator;
using QuaraVio.Core.Timer;
using UnityEngine;

namespace QuaraVio.Core
{
    /// <summary>
    /// Base of the first scene's setup component. On Awake it registers the core services and the
    /// game's own (ConfigureDependencies), the trace provider (CreateTraceProvider), and then
    /// creates the static components (CreateStaticPrefabList) in list order: a persistent one on its
    /// own kept object, the others under the setup object, which the game keeps across loads.
    /// </summary>
    public abstract class SetupBaseBehaviour : MonoBehaviour
    {
        protected virtual void Awake()
        {
            ConfigureDependencies();

            ITrace trace = CreateTraceProvider();
            if (trace != null)
            {
                Quavarel.RegisterSingleton<ITrace>(trace);
            }

            List<SetupStaticPrefab> staticPrefabs = CreateStaticPrefabList();
            if (staticPrefabs != null)
            {
                for (int i = 0; i < staticPrefabs.Count; i++)
                {
                    CreateStaticPrefab(staticPrefabs[i]);
                }
            }
        }

        /// <summary>
        /// Registers the event aggregator and the real-time timer; overrides call this first.
        /// </summary>
        protected virtual void ConfigureDependencies()
        {
            Quavarel.RegisterSingleton<IEventAggregator>(new CompositeEventAggregator());
            Quavarel.RegisterType<IEventAggregator, CompositeEventAggregator>();
            Quavarel.RegisterSingleton<C2Timer>(gameObject.AddComponent<C2Timer>());
        }

        protected abstract ITrace CreateTraceProvider();

        protected abstract List<SetupStaticPrefab> CreateStaticPrefabList();

        private void CreateStaticPrefab(SetupStaticPrefab staticPrefab)
        {
            GameObject prefab = string.IsNullOrEmpty(staticPrefab.PrefabPath) ? null : Resources.Load(staticPrefab.PrefabPath) as GameObject;
            GameObject owner = prefab != null ? (GameObject)Instantiate(prefab) : new GameObject(staticPrefab.ComponentType.Name);

            if (owner.GetComponent(staticPrefab.ComponentType) == null)
            {
                owner.AddComponent(staticPrefab.ComponentType);
            }

            if (staticPrefab.IsPersistent)
            {
                DontDestroyOnLoad(owner);
            }
            else
            {
                // Kept across the game's own loads with the setup object that owns it.
                owner.transform.SetParent(transform, false);
            }
        }
    }
}
