/*
 * Repository of ExperienceRow entries that adds a read-only LevelCap.
 */
using QuaraVio.Contracts.Repository;
using QuaraVio.NitroChimpWTCore.Model;

namespace QuaraVio.NitroChimpWTCore.Interfaces.Repository
{
    public interface IRepositoryExperienceTables : IRepository<ExperienceRow>
    {
        int LevelCap { get; }
    }
}
