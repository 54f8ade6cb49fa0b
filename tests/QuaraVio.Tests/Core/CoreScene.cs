using System.Collections.Generic;
using QuaraVio.Contracts;
using QuaraVio.Contracts.Trace;
using QuaraVio.Core;
using QuaraVio.Core.Trace;
using UnityEngine;

namespace QuaraVio.Tests.Core
{
    /// <summary>
    /// Starts an empty scene whose one object carries a setup component, as the game's first scene
    /// does, so the core services are composed by SetupBaseBehaviour (with the game's localisation
    /// and a plain trace provider).
    /// </summary>
    internal static class CoreScene
    {
        internal class TestSetup : SetupBaseBehaviour
        {
            protected override void ConfigureDependencies()
            {
                base.ConfigureDependencies();
                Quavarel.RegisterSingleton<ILocalizationManager>(new LocalizationPackageAdapter());
            }

            protected override ITrace CreateTraceProvider()
            {
                return new C2Trace();
            }

            protected override List<SetupStaticPrefab> CreateStaticPrefabList()
            {
                return new List<SetupStaticPrefab>();
            }
        }

        public static GameObject Start()
        {
            EngineLoop.Reset();
            var setup = new GameObject("Setup");
            setup.AddComponent<TestSetup>();
            return setup;
        }
    }
}
