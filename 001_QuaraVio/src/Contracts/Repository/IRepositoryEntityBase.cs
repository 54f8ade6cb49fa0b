using System;

namespace QuaraVio.Contracts.Repository
{
    /// <summary>
    /// An entity a repository stores, found by its id.
    /// </summary>
    public interface IRepositoryEntityBase
    {
        string Id { get; }
        int ItemVersion { get; }
        DateTime ModifiedDate { get; }
        string ModifiedDateString { get; }
    }
}
