using QuaraVio.Contracts.Repository;
using QuaraVio.NitroChimpWTCore.Model;

namespace QuaraVio.NitroChimpWTCore.Interfaces.Repository
{
    /// <summary>
    /// Storage of the tournament profiles.
    /// </summary>
    public interface IRepositoryTournamentProfiles : IRepository<TournamentProfile>
    {
    }
}
