using System.Collections.Generic;
using QuaraVio.Contracts.Repository;
using QuaraVio.NitroChimpWTCore.Interfaces.Repository;
using QuaraVio.NitroChimpWTCore.Model;

namespace QuaraVio.NitroChimpWT.Adapters.Repository
{
    using QuaraVio.Core;


    /// <summary>
    /// Repository experience information, it use the asset collection to fetch the information.
    /// </summary>
    public class RepositoryExperienceTable : IRepositoryExperienceTables
    {
        public bool IsDisposed
        {
            get;
            set;
        }

        // Cache object in the repository
        private IList<ExperienceRow> experienceRowCache = null;

        // Repository was save in GameObject as partition in resources.
        private ExperienceRowAssetRepository expAssetRepository = new ExperienceRowAssetRepository();

        /// <summary>
        /// Gets the level cap.
        /// </summary>
        /// <value>The level cap.</value>
        public int LevelCap
        {
            get
            {
                // 100 is used only when the repository is null, after Dispose; otherwise the
                // asset's cap is returned, which is 0 until the collection is loaded.
                int levelCap = 100;

                if (this.expAssetRepository != null)
                {
                    levelCap = this.expAssetRepository.LevelCap;
                    Quavarel.LogWarning(string.Format("<color=magenta>Level cap '{0}'</color>", levelCap));
                }

                return levelCap;
            }
        }

        public virtual void Dispose()
        {
            if (!IsDisposed)
            {
                // After Dispose, ExperienceRowCache and GetCollection throw when the cache is
                // empty because the repository is gone.
                this.expAssetRepository = null;
                this.experienceRowCache = null;
                this.IsDisposed = true;
            }
        }

        /// <summary>
        /// Gets the experience row cache.
        /// </summary>
        /// <value>The experience row cache.</value>
        public IList<ExperienceRow> ExperienceRowCache
        {
            get
            {
                // Loaded once; the list from GetExperienceItems is never null, so an empty table
                // is cached as well.
                if (this.experienceRowCache == null)
                {
                    this.experienceRowCache = this.expAssetRepository.GetExperienceItems();
                }

                return this.experienceRowCache;
            }
        }

        /// <summary>
        /// Gets the collection.
        /// </summary>
        /// <returns>The collection.</returns>
        public IList<ExperienceRow> Get()
        {
            return this.ExperienceRowCache;
        }

        /// <summary>
        /// Creates the experience row item
        /// </summary>
        /// <returns>The create.</returns>
        public ExperienceRow Create()
        {
            // Create is not supported; the table is read-only.
            throw new System.NotImplementedException("RepositoryExperienceTable.DeleteById(): This repository does not implement this function");
        }

        /// <summary>
        /// Save the specified element.
        /// </summary>
        /// <param name="element">Element.</param>
        public bool Save(ExperienceRow element)
        {
            // Forwards to the overload that throws NotImplementedException.
            return this.Save((IRepositoryEntityBase)element);
        }

        /// <summary>
        /// Delete the specified element.
        /// </summary>
        /// <param name="element">Element.</param>
        public bool Delete(ExperienceRow element)
        {
            return this.DeleteById(element.Id);
        }

        /// <summary>
        /// Gets element by it's identifier.
        /// </summary>
        /// <returns>The by identifier.</returns>
        /// <param name="id">Identifier.</param>
        public IRepositoryEntityBase GetById(string id)
        {
            ExperienceRow repositoryElements = null;

            // Linear search for the first row whose Id matches; returns null when none does.
            for (int i = 0; i < this.ExperienceRowCache.Count; i++)
            {
                if (this.ExperienceRowCache[i].Id == id)
                {
                    repositoryElements = this.ExperienceRowCache[i];
                    break;
                }
            }

            return repositoryElements;
        }

        /// <summary>
        /// Gets the collection.
        /// </summary>
        /// <returns>The collection.</returns>
        public IList<IRepositoryEntityBase> GetCollection()
        {
            if (this.experienceRowCache == null)
            {
                this.experienceRowCache = this.expAssetRepository.GetExperienceItems();
            }

            // The cache is a List<ExperienceRow>, so its rows are copied into a new
            // IList<IRepositoryEntityBase>, because generic lists are not covariant.
            List<IRepositoryEntityBase> collection = new List<IRepositoryEntityBase>(this.experienceRowCache.Count);
            foreach (ExperienceRow row in this.experienceRowCache)
            {
                collection.Add(row);
            }

            return collection;
        }

        /// <summary>
        /// Interface for use when there is no item to delete
        /// </summary>
        /// <returns>The by identifier.</returns>
        /// <param name="id">Identifier.</param>
        public bool DeleteById(string id)
        {
            throw new System.NotImplementedException("RepositoryExperienceTable.DeleteById(): This repository does not implement this function");
        }

        /// <summary>
        /// Save the specified element.
        /// </summary>
        /// <param name="element">Element.</param>
        public bool Save(IRepositoryEntityBase element)
        {
            throw new System.NotImplementedException("RepositoryExperienceTable.Save(): This repository does not implement this function");
        }
    }
}
