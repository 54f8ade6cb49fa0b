using QuaraVio.Contracts.Repository;
using QuaraVio.NitroChimpWTCore.Model;

namespace QuaraVio.NitroChimpWTCore.Interfaces.Repository
{
    /// <summary>
    /// Storage of the player profiles.
    /// </summary>
    public interface IRepositoryPlayerProfiles : IRepository<PlayerProfile>
    {
    }
}
