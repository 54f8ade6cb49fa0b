/*
 * Contract for entity storage keyed by id; RepositoryMapInfoList, for one, ignores the id and
 * keeps a single entry.
 */
using System;
using System.Collections.Generic;

namespace QuaraVio.Contracts.Repository
{
    /// <summary>
    /// Storage of entities by id.
    /// </summary>
    public interface IRepository : IDisposable
    {
        bool IsDisposed { get; }
        IRepositoryEntityBase GetById(string id);
        IList<IRepositoryEntityBase> GetCollection();
        bool DeleteById(string id);
        bool Save(IRepositoryEntityBase element);
    }
}
