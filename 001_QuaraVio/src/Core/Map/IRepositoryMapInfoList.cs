using QuaraVio.Contracts.Repository;

namespace QuaraVio.Core.Map
{
    /// <summary>
    /// Storage of the saved maps (one MapInfoList).
    /// </summary>
    public interface IRepositoryMapInfoList : IRepository
    {
    }
}
