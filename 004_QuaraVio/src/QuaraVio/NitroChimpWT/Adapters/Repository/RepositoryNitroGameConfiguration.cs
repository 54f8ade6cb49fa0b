using System.Collections.Generic;
using QuaraVio.Contracts.Repository;
using QuaraVio.Core.GameConfiguration;
using QuaraVio.NitroChimpWTCore.Interfaces.Repository;
using QuaraVio.NitroChimpWTCore.Model;

namespace QuaraVio.NitroChimpWT.Adapters.Repository
{
    using QuaraVio.Core;


    /// <summary>
    /// Repository game configuration, it use the asset collection to fetch the information.
    /// </summary>
    public class RepositoryNitroGameConfiguration : IRepositoryGameConfiguration
    {
        public bool IsDisposed
        {
            get;
            set;
        }

        /// <summary>
        /// Cache object in the repository
        /// </summary>
        private NitroGameConfiguration gameConfiguration = null;

        /// <summary>
        /// Repository was save in GameObject as partition in resources.
        /// </summary>
        private ConfigurationAssetRepository configurationRepository = new ConfigurationAssetRepository();

        /// <summary>
        /// Gets the configuration.
        /// </summary>
        /// <value>The configuration.</value>
        public NitroGameConfiguration GameConfiguration
        {
            get
            {
                // A null result is not cached, so a missing configuration is looked up again on
                // every access.
                if (this.gameConfiguration == null)
                {
                    this.gameConfiguration = this.configurationRepository.GetConfigurationItem();
                }
                return this.gameConfiguration;
            }
        }

        /// <summary>
        /// Get the collection.
        /// </summary>
        /// <returns>The collection.</returns>
        public IList<GameConfigurationBase> Get()
        {
            throw new System.NotImplementedException("RepositoryNitroGameConfiguration.Get(): This repository does not implement this function");
        }

        /// <summary>
        /// Create an element.
        /// </summary>
        /// <returns>The create.</returns>
        public GameConfigurationBase Create()
        {
            throw new System.NotImplementedException("RepositoryNitroGameConfiguration.Create(): This repository does not implement this function");
        }

        /// <summary>
        /// Save the specified element.
        /// </summary>
        /// <param name="element">Element.</param>
        public bool Save(GameConfigurationBase element)
        {
            // Forwards to the overload that throws NotImplementedException.
            return this.Save((IRepositoryEntityBase)element);
        }

        /// <summary>
        /// Delete the specified element.
        /// </summary>
        /// <param name="element">Element.</param>
        public bool Delete(GameConfigurationBase element)
        {
            // Forwards to DeleteById, which throws NotImplementedException.
            return this.DeleteById(element.Id);
        }

        /// <summary>
        /// Gets element by it's identifier.
        /// </summary>
        /// <returns>The by identifier.</returns>
        /// <param name="id">Identifier.</param>
        public IRepositoryEntityBase GetById(string id)
        {
            // There is only one configuration, so the id is ignored.
            return this.GameConfiguration;
        }

        /// <summary>
        /// Gets the collection.
        /// </summary>
        /// <returns>The collection.</returns>
        public IList<IRepositoryEntityBase> GetCollection()
        {
            throw new System.NotImplementedException("RepositoryNitroGameConfiguration.GetCollection(): This repository does not implement this function");
        }

        /// <summary>
        /// Interface for use when there is no item to delete
        /// </summary>
        /// <returns>The by identifier.</returns>
        /// <param name="id">Identifier.</param>
        public bool DeleteById(string id)
        {
            throw new System.NotImplementedException("RepositoryNitroGameConfiguration.DeleteById(): This repository does not implement this function");
        }

        /// <summary>
        /// Save the specified element.
        /// </summary>
        /// <param name="element">Element.</param>
        public bool Save(IRepositoryEntityBase element)
        {
            throw new System.NotImplementedException("RepositoryNitroGameConfiguration.Save(): This repository does not implement this function");
        }

        public virtual void Dispose()
        {
            if (!this.IsDisposed)
            {
                // The repository field is kept; after Dispose the next GameConfiguration read
                // loads the configuration again.
                this.gameConfiguration = null;
                this.IsDisposed = true;
            }
        }
    }
}
