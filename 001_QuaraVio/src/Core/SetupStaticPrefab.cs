using System;

namespace QuaraVio.Core
{
    /// <summary>
    /// A component the setup creates at start: from the prefab at PrefabPath when Resources has
    /// one, else on a new object; kept across scene loads when IsPersistent.
    /// </summary>
    public class SetupStaticPrefab
    {
        public Type ComponentType { get; set; }
        public string PrefabPath { get; set; }
        public bool IsPersistent { get; set; }
    }
}
