using System.Collections.Generic;

namespace QuaraVio.Contracts.Repository
{
    /// <summary>
    /// A repository whose entities are all of one type.
    /// </summary>
    public interface IRepository<T> : IRepository where T : class, IRepositoryEntityBase
    {
        IList<T> Get();
        T Create();
        bool Save(T element);
        bool Delete(T element);
    }
}
