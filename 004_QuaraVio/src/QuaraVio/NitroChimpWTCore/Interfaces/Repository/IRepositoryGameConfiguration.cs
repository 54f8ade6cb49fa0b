using QuaraVio.Contracts.Repository;
using QuaraVio.Core.GameConfiguration;
using QuaraVio.NitroChimpWTCore.Model;

namespace QuaraVio.NitroChimpWTCore.Interfaces.Repository
{
    /// <summary>
    /// Storage of the game configuration.
    /// </summary>
    public interface IRepositoryGameConfiguration : IRepository<GameConfigurationBase>
    {
        /// <summary>
        /// The game's configuration; null when none is stored.
        /// </summary>
        NitroGameConfiguration GameConfiguration { get; }
    }
}
