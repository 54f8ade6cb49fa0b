/*
 * Provides repository base classes that cache entity lists loaded through GetCollection and look
 * entries up by id. The non-generic base keeps untyped entities in ResultCache, the generic layer
 * builds a second, typed cache from GetCollection's result, and the async layer answers id lookups
 * through a callback. Most load and write operations throw NotImplementedException here, so
 * subclasses must override the ones they rely on before lookups can work.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuaraVio.Contracts.Repository;

namespace QuaraVio.Store.Repository {
	public class RepositoryBase : IRepository {
		private IList<IRepositoryEntityBase> resultCache;


		public RepositoryBase() {
		}

		protected IList<IRepositoryEntityBase> ResultCache {
			get { return resultCache; }
			set { resultCache = value; }
		}

		public bool IsDisposed { get; set; }

		/// <summary>
		/// Dispose can be called repeatedly; it clears the cache once and sets IsDisposed.
		/// </summary>
		public virtual void Dispose() {
			if (IsDisposed) {
				return;
			}
			
			resultCache = null;
			IsDisposed = true;
		}

		public virtual IRepositoryEntityBase GetById(string id) {
			IRepositoryEntityBase result = null;

			if (!string.IsNullOrEmpty(id)) {
				// The return value of GetCollection is discarded, so the lazy load only helps if
				// the override assigns ResultCache itself.
				if (ResultCache == null) {
					GetCollection();
				}

				if (ResultCache != null) {
					result = ResultCache.Where(repositoryEntity => string.Compare(repositoryEntity.Id, id) == 0).FirstOrDefault();
				}
			}

			return result;
		}

		public virtual IList<IRepositoryEntityBase> GetCollection() {
			throw new NotImplementedException();
		}

		public virtual bool DeleteById(string id) {
			throw new NotImplementedException();
		}

		public virtual bool Save(IRepositoryEntityBase element) {
			throw new NotImplementedException();
		}
	}

	public class RepositoryBase<T> : RepositoryBase, IRepository<T>
		where T : class, IRepositoryEntityBase {
		private IList<T> resultCacheGeneric;

		public RepositoryBase() {
		}

		protected IList<T> ResultCacheGeneric {
			get { return resultCacheGeneric; }
			set { resultCacheGeneric = value; }
		}

		/// <summary>
		/// The typed cache is built once from GetCollection and silently drops entries that are not
		/// T. If GetCollection returns null, nothing is cached and null is returned, so the next
		/// call tries again.
		/// </summary>
		public virtual IList<T> Get() {
			if (ResultCacheGeneric == null) {
				var getCollectionResult = GetCollection();

				if (getCollectionResult != null) {
					ResultCacheGeneric = new List<T>();

					T typedItem = null;

					for (var i = 0; i < getCollectionResult.Count; i++) {
						typedItem = getCollectionResult[i] as T;

						if (typedItem != null) {
							ResultCacheGeneric.Add(typedItem);
						}
					}
				}
			}

			return ResultCacheGeneric;
		}

		public virtual T Create() {
			throw new NotImplementedException();
		}

		public virtual bool Save(T element) {
			var result = false;

			if (element != null) {
				// The cast selects the non-generic Save overload instead of recursing into this
				// one.
				result = Save((IRepositoryEntityBase) element);
			}

			return result;
		}

		public virtual bool Delete(T element) {
			var result = false;

			if (element != null) {
				result = DeleteById(element.Id);
			}


			return result;
		}

		/// <summary>
		/// Clears the typed cache before the base sets IsDisposed, because this check is skipped
		/// once that flag is set.
		/// </summary>
		public override void Dispose() {
			if (!IsDisposed) {
				resultCacheGeneric = null;
			}

			base.Dispose();
		}
	}

	public abstract class RepositoryBaseAsync<T> : RepositoryBase<T>, IRepositoryAsync<T>
		where T : class, IRepositoryEntityBase {
		public virtual bool UseCache {
			get { return true; }
		}

		public abstract void GetAsync(Action<IList<T>> actionResult);

		public virtual void CreateAsync(Action<IList<T>> actionResult) {
			throw new NotImplementedException();
		}

		public virtual void SaveAsync(T element, Action<bool> actionResult) {
			throw new NotImplementedException();
		}

		public virtual void DeleteAsync(T element, Action<bool> actionResult) {
			throw new NotImplementedException();
		}

		public abstract void GetCollectionAsync(Action<IList<IRepositoryEntityBase>> actionResult);

		public virtual void GetByIdAsync(string id,
			Action<IRepositoryEntityBase> actionResult) {
			IRepositoryEntityBase item = null;

			// A null or empty id never invokes actionResult.
			if (!string.IsNullOrEmpty(id)) {
				if (ResultCache == null) {
					// The asynchronously loaded collection is searched but not stored in
					// ResultCache, so every call made while the cache is empty requests it again.
					GetCollectionAsync(getCollectionResult => {
						item =
							getCollectionResult.Where(repositoryEntity => string.Compare(repositoryEntity.Id, id) == 0).
							                    FirstOrDefault();

						if (actionResult != null) {
							actionResult(item);
						}
					});
				} else {
					item = ResultCache.Where(repositoryEntity => string.Compare(repositoryEntity.Id, id) == 0).FirstOrDefault();

					if (actionResult != null) {
						actionResult(item);
					}
				}
			}
		}

		public virtual void DeleteByIdAsync(string id,
			Action<bool> actionResult) {
			throw new NotImplementedException();
		}
	}
}
