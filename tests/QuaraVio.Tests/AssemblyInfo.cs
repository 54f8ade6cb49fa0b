using System;
using System.IO;
using System.Runtime.CompilerServices;
using Xunit;

// The engine stand-in keeps one scene and one clock, as Unity does, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace QuaraVio.Tests
{
    static class TestData
    {
        /// <summary>Saved preferences and files go to a fresh folder of this run, not the machine's own.</summary>
        [ModuleInitializer]
        internal static void UseTemporaryDataFolder()
        {
            Environment.SetEnvironmentVariable("QUARAVIO_DATA_PATH", Path.Combine(Path.GetTempPath(), "QuaraVio.Tests." + Guid.NewGuid().ToString("N")));
        }
    }
}
