using QuaraVio.Core;
using QuaraVio.NitroChimpWTCore.Interfaces.Repository;
using QuaraVio.NitroChimpWTCore.Model;

namespace QuaraVio.NitroChimpWTCore.Controllers
{
    /// <summary>
    /// Gives the game's configuration (energy refill time, tournament reward cap time, server time
    /// address) from the configuration repository, or the default configuration when the
    /// repository has none.
    /// </summary>
    public class GameConfigurationManager
    {
        private IRepositoryGameConfiguration configurationRepository;
        private NitroGameConfiguration currentConfigurationFile;

        #region Properties

        protected IRepositoryGameConfiguration ConfigurationRepository
        {
            get
            {
                // Resolved lazily and kept once found.
                if (configurationRepository == null && Quavarel.CanResolve<IRepositoryGameConfiguration>())
                {
                    configurationRepository = Quavarel.Resolve<IRepositoryGameConfiguration>();
                }

                return configurationRepository;
            }
        }

        /// <summary>
        /// The configuration in use; read from the repository on first use. When the repository
        /// is missing or holds no configuration, the default configuration is used and kept.
        /// </summary>
        public NitroGameConfiguration CurrentConfigurationFile
        {
            get
            {
                if (currentConfigurationFile == null)
                {
                    if (ConfigurationRepository != null)
                    {
                        currentConfigurationFile = ConfigurationRepository.GameConfiguration;
                    }

                    if (currentConfigurationFile == null)
                    {
                        Quavarel.LogWarning("GameConfigurationManager: no stored game configuration, the default one is used");
                        currentConfigurationFile = NitroGameConfiguration.CreateDefaultConfiguration();
                    }
                }

                return currentConfigurationFile;
            }
        }

        #endregion
    }
}
