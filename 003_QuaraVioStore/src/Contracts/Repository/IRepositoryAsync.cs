/*
 * Adds callback forms of the typed repository's reads, saves and deletes, each passing its result
 * to the given Action rather than returning it.
 */
using System;
using System.Collections.Generic;

namespace QuaraVio.Contracts.Repository
{
    /// <summary>
    /// A repository whose operations answer through callbacks.
    /// </summary>
    public interface IRepositoryAsync<T> : IRepository<T> where T : class, IRepositoryEntityBase
    {
        void GetAsync(Action<IList<T>> actionResult);
        /// <summary>
        /// Unlike GetAsync, this passes back entities typed only as the base entity interface, not
        /// as T.
        /// </summary>
        void GetCollectionAsync(Action<IList<IRepositoryEntityBase>> actionResult);
        void GetByIdAsync(string id, Action<IRepositoryEntityBase> actionResult);
        void SaveAsync(T element, Action<bool> actionResult);
        void DeleteAsync(T element, Action<bool> actionResult);
    }
}
