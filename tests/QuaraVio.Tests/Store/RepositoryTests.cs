/*
 * Checks RepositoryBase's lookups with a Catalogue subclass that keeps its entities in an
 * in-memory list and counts every collection read.
 */
using System.Collections.Generic;
using QuaraVio.Contracts.Repository;
using QuaraVio.Store.Repository;
using QuaraVio.Store.StoreEntities;
using Xunit;

namespace QuaraVio.Tests.Store
{
    /// <summary>S3: a repository that reads its collection once and answers from its cache.</summary>
    public class RepositoryTests
    {
        /// <summary>Reads its entities from a catalogue, as the game's asset repositories do.</summary>
        class Catalogue : RepositoryBase<StoreItem>
        {
            /// <summary>
            /// Counts GetCollection calls, so the test can tell a fresh read from a cached answer.
            /// </summary>
            public int Reads;
            public readonly List<IRepositoryEntityBase> Stored = new List<IRepositoryEntityBase>();

            public override IList<IRepositoryEntityBase> GetCollection()
            {
                Reads++;
                // The cache gets a copy of Stored, so later saves or deletes do not change a
                // collection already returned.
                ResultCache = new List<IRepositoryEntityBase>(Stored);
                return ResultCache;
            }

            public override bool Save(IRepositoryEntityBase element)
            {
                Stored.Add(element);
                return true;
            }

            public override bool DeleteById(string id)
            {
                // Returns true only when at least one entity with that id was removed.
                return Stored.RemoveAll(entity => entity.Id == id) > 0;
            }
        }

        [Fact]
        public void S3_EntitiesAreReadOnceAndFoundByIdFromTheCache()
        {
            var catalogue = new Catalogue();
            var helmet = new StoreItem { Id = "helmet" };
            catalogue.Save(helmet);
            catalogue.Save(new StoreItem { Id = "gloves" });

            Assert.Same(helmet, catalogue.GetById("helmet"));
            Assert.Equal(2, catalogue.Get().Count);
            Assert.Null(catalogue.GetById(string.Empty));
            Assert.Null(catalogue.GetById("boots"));
            // Four lookups caused only two reads, so the rest were answered from ResultCache.
            Assert.Equal(2, catalogue.Reads);

            // Deleting the entity removes it from Stored, leaving only the gloves.
            Assert.True(catalogue.Delete(helmet));
            Assert.Single(catalogue.Stored);
        }
    }
}
