/*
 * Checks the Resources path helper, the async prefab loader on a path with no prefab, and how
 * PrefabAssetCollection orders its items when they are added, inserted, moved and removed.
 */
using QuaraVio.Core;
using QuaraVio.Core.AssetCollections;
using UnityEngine;
using Xunit;

namespace QuaraVio.Tests.Core
{
    /// <summary>C16: loading from Resources and editing asset collections.</summary>
    public class ResourceTests
    {
        public ResourceTests()
        {
            CoreScene.Start();
        }

        [Fact]
        public void C16_ResourcePathsAndCollectionsOfPrefabEntries()
        {
            // The helper keeps only the part after "Resources/" and drops the extension, so
            // ".../Resources/Fx/Spark.prefab" gives "Fx/Spark".
            Assert.Equal("Fx/Spark", "Assets/GameAssets/Resources/Fx/Spark.prefab".GetResourcesRelativePath());

            Object loaded = new Object();
            // loaded starts as a non-null object, so the null assertion can pass only once the
            // callback has set it to null.
            GameObjectExtensions.LoadFromResourcePathAsync("StaticPrefabs/NoSuchPrefab", result => loaded = result);
            Assert.Null(loaded);

            var collection = ScriptableObject.CreateInstance<PrefabAssetCollection>();
            var first = collection.AddItem();
            first.Key = "Spark";
            var second = collection.AddItem();
            second.Key = "Smoke";
            var inserted = collection.InsertItem(0);
            inserted.Key = "Dust";
            // The expected order holds only if InsertItem(0) puts Dust just after index 0, giving
            // [Spark, Dust, Smoke]; moving Smoke to 0 then gives [Smoke, Spark, Dust].
            collection.RepositionItem(second, 0);

            Assert.Equal(new[] { "Smoke", "Spark", "Dust" }, System.Array.ConvertAll(collection.Definition, item => item.Key));
            collection.RemoveItem(first);
            // Removing Spark leaves [Smoke, Dust], so Dust is at index 1.
            Assert.Equal(1, collection.GetItemIndex(inserted));
        }
    }
}
