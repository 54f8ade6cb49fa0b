/*
 * Loads one partition of store item assets, named by each subclass, and filters them by the
 * player's control group. GetCollectionAsync takes the partition's StoreItemAssetCollection from
 * the "Store" asset bundle when a bundle manager resolves, otherwise from Resources, and keeps
 * matching definitions in ResultCache. GetAsync narrows that untyped list to StoreItemAsset
 * entries, clears their purchase data and caches them in ResultCacheGeneric; GetStoreItemsAsync
 * then extracts each asset's StoreItem. Both caches are reused unless UseCache is false or they
 * are null.
 */
using System.Collections.Generic;
using QuaraVio.Contracts.Repository;
using QuaraVio.Store.Repository;
using QuaraVio.Store.StoreEntities;
using System;
using QuaraVio.Contracts.AssetBundle;
using QuaraVio.Core;
using QuaraVio.Core.Util;
using UnityEngine;

namespace QuaraVio.NitroChimpWT.Adapters.Repository
{
	/// <summary>
	/// The repository is already built on top of the asset bundle
	/// so we cant reuse this logic, we only need to override a couple of methods
	/// </summary>
	public abstract class StoreItemAssetRepository : RepositoryBaseAsync<StoreItemAsset>
	{
		private const string STORE_BUNDLE_KEY = "Store";
		private IAssetBundleManager assetBundleManager;

		#region implemented abstract members of StorePartitionRepository

		protected abstract string RepositoryPartitionName{get;}
		/// <summary>
		/// Resolved lazily from the Quavarel container and again whenever the held instance is null
		/// or disposed; it is null when nothing resolves or the resolved instance is already
		/// disposed, which sends GetCollectionAsync to the Resources fallback.
		/// </summary>
		public IAssetBundleManager AssetBundleManager
		{
			get
			{
				if(assetBundleManager == null
					||
					(assetBundleManager != null && assetBundleManager.IsDisposed))
				{
					if(Quavarel.CanResolve<IAssetBundleManager>())
					{
						assetBundleManager = Quavarel.Resolve<IAssetBundleManager>();
						if(assetBundleManager != null && assetBundleManager.IsDisposed)
						{
							assetBundleManager = null;
						}
					}
					else
					{
						assetBundleManager = null;
					}
				}
				return assetBundleManager;
			}
		}

		/// <summary>
		/// Read from PlayerPrefs key "ControlGroup", 0 when unset, and cast to the ControlGroup
		/// enum by every filter below; it is read anew on each access, though cached results keep
		/// the filter they were built with.
		/// </summary>
		public int ControlGroup
		{
			get
			{
				int result = 0;
				if(PlayerPrefs.HasKey("ControlGroup"))
				{
					result = PlayerPrefs.GetInt("ControlGroup");
				}
				return result;
			}
		}

		#endregion

		public override void Dispose()
		{
			// Clears the untyped cache so the loaded definitions are no longer held here.
			ResultCache = null;
			base.Dispose();
		}
		#region implemented abstract members of RepositoryBase

		public override void GetAsync(Action<IList<StoreItemAsset>> actionResult)
		{
			// Results arrive already filtered by GetCollectionAsync; this pass keeps only
			// StoreItemAsset entries with an Item in the current group.
			if(ResultCacheGeneric == null || !UseCache)
			{
				GetCollectionAsync(results =>
				{
					if(results != null)
					{
						// The cache is replaced only when results arrive; on null the previous
						// ResultCacheGeneric, possibly null, is passed on.
						ResultCacheGeneric = new List<StoreItemAsset>();

						StoreItemAsset asset;
						for(int i = 0; i < results.Count; i++)
						{
							asset = results[ i ] as StoreItemAsset;
							if(asset != null
								&& asset.Item != null
								&& asset.Item.ControlGroup.IncludesControlGroup((ControlGroup)ControlGroup))
							{
								// Purchased and delivered times of each kept asset are reset to
								// DateTime.MinValue before it is handed out.
								asset.ResetPurchaseData();
								ResultCacheGeneric.Add(asset);
							}
						}
					}

					if(actionResult != null)
					{
						actionResult(ResultCacheGeneric);
					}
				});
			}
			else if(actionResult != null)
			{
				actionResult(ResultCacheGeneric);
			}
		}

		/// <summary>
		/// Marked obsolete as an error, so code calling it does not compile; it returns the cache
		/// filled by the async path and throws while that is null.
		/// </summary>
		[Obsolete("Use async version", true)]
		public override System.Collections.Generic.IList<IRepositoryEntityBase> GetCollection()
		{
			if(ResultCache == null)
			{
				throw new NotImplementedException();
			}
			return ResultCache;
		}

		public override void GetCollectionAsync(Action<System.Collections.Generic.IList<IRepositoryEntityBase>> actionResult)
		{
			if(ResultCache == null || !UseCache)
			{
				// With no partition name only an error is logged and actionResult is never called.
				if(string.IsNullOrEmpty(RepositoryPartitionName))
				{
					Quavarel.LogError("In the repository there is no partition name");
				}
				else if(AssetBundleManager != null)
				{
					// Requests the asset named by the partition, e.g. "Vehicles", inside the
					// "Store" bundle.
					AssetBundleManager.InstanceIndexedAssetAsync(STORE_BUNDLE_KEY, RepositoryPartitionName,
						(instanceResult) =>
						{
							// A result without the partition's collection logs a warning and calls
							// back with the previous ResultCache, which may be null, as the local
							// resource path does.
							if (instanceResult != null)
							{
								StoreItemAssetCollection packsAssetCollection = instanceResult.Instance as StoreItemAssetCollection;
								if (packsAssetCollection == null)
								{
									Quavarel.LogWarning(string.Format("In the repository the partition '{0}' was not found", RepositoryPartitionName));
									if (actionResult != null)
									{
										actionResult(ResultCache);
									}
								}
								else
								{
									// Definitions with a null Item are skipped.
									if (packsAssetCollection.Definition != null)
									{
										// A fresh list replaces the cache only when the collection
										// has definitions; otherwise the old ResultCache is passed
										// on unchanged.
										ResultCache = new List<IRepositoryEntityBase> ();
										for(int i = 0; i < packsAssetCollection.Definition.Length; i++)
										{
											if(packsAssetCollection.Definition[i] !=  null
												&& packsAssetCollection.Definition[i].Item != null
												&& packsAssetCollection.Definition[i].Item.ControlGroup.IncludesControlGroup((ControlGroup)ControlGroup))
											{
												ResultCache.Add(packsAssetCollection.Definition[i]);
											}
										}
									}

									if (actionResult != null)
									{
										actionResult(ResultCache);
									}
								}
							}
							else
							{
								// Unlike the Resources path, a null bundle result only logs;
								// actionResult is not called.
								Quavarel.LogWarning(string.Format("In the repository the partition '{0}' was not found in the bundle", RepositoryPartitionName));
							}
						}
					);
				}
				else
				{
					Quavarel.LogWarning(string.Format("Asset bundle manager not loaded"));

					//Load the local resource if we don;t have access to store collection
					string itemLocalPath = string.Format("AssetCollections/{0}", RepositoryPartitionName);
					itemLocalPath.LoadLocalCollectionFromResourcePathAsync(
						(instanceResult) =>
						{
							if (instanceResult != null)
							{
								StoreItemAssetCollection packsAssetCollection = instanceResult as StoreItemAssetCollection;
								if (packsAssetCollection == null)
								{
									Quavarel.LogWarning(string.Format("In the repository the partition '{0}' was not found", RepositoryPartitionName));
									if (actionResult != null)
									{
										actionResult(ResultCache);
									}
								}
								else
								{
									if (packsAssetCollection.Definition != null)
									{
										ResultCache = new List<IRepositoryEntityBase> ();
										for(int i = 0; i < packsAssetCollection.Definition.Length; i++)
										{
											if(packsAssetCollection.Definition[i] !=  null
												&& packsAssetCollection.Definition[i].Item != null
												&& packsAssetCollection.Definition[i].Item.ControlGroup.IncludesControlGroup((ControlGroup)ControlGroup))
											{
												ResultCache.Add(packsAssetCollection.Definition[i]);
											}
										}
									}

									if (actionResult != null)
									{
										actionResult(ResultCache);
									}
								}
							}
							else
							{
								Quavarel.LogWarning(string.Format("In the repository the partition '{0}' was not found in the bundle", RepositoryPartitionName));
								if (actionResult != null)
								{
									actionResult(ResultCache);
								}
							}
						}
					);
				}
			}
			else if(actionResult != null)
			{
				actionResult(ResultCache);
			}
		}

		/// <summary>
		/// Obsolete as a warning only; it uses the synchronous Get and applies the same filter as
		/// GetStoreItemsAsync.
		/// </summary>
		[Obsolete("Use async method.")]
		public virtual IList<StoreItem> GetStoreItems()
		{
			IList<StoreItem> result = new List<StoreItem>();

			//retrieve asset definitions
			IList<StoreItemAsset> storeItemAssets = Get();
			
			//retrieve store item.
			//iterate every asset definition to retrieve the instance, its a datamanager over the definition
			if(storeItemAssets != null && storeItemAssets.Count > 0)
			{
				for(int i = 0; i < storeItemAssets.Count; i++)
				{
					if(storeItemAssets[i] != null
						&& storeItemAssets[i].Item != null
						&& storeItemAssets[i].Item.ControlGroup.IncludesControlGroup((ControlGroup)ControlGroup)
						&& storeItemAssets[i].Item.ContainedItems != null
						&& storeItemAssets[i].Item.ContainedItems.Length > 0)
					{
						result.Add(storeItemAssets[i].Item);
					}
				}
			}
			return result;
		}

		public virtual void GetStoreItemsAsync(Action<IList<StoreItem>> actionResult)
		{
			// Keeps assets whose Item is in the current control group and has at least one
			// contained item; the callback gets a new list, empty when none pass, each time
			// GetAsync answers.
			GetAsync((storeItemAssets) =>
			{
				IList<StoreItem> result = new List<StoreItem>();

				//retrieve store item.
				//iterate every asset definition to retrieve the instance, its a datamanager over the definition
				if(storeItemAssets != null && storeItemAssets.Count > 0)
				{
					for(int i = 0; i < storeItemAssets.Count; i++)
					{
						if(storeItemAssets[i] != null
							&& storeItemAssets[i].Item != null
							&& storeItemAssets[i].Item.ControlGroup.IncludesControlGroup((ControlGroup)ControlGroup)
							&& storeItemAssets[i].Item.ContainedItems != null
							&& storeItemAssets[i].Item.ContainedItems.Length > 0)
						{
							result.Add(storeItemAssets[i].Item);
						}
					}
				}

				if(actionResult != null)
				{
					actionResult(result);
				}
			});
		}

		#endregion
	}
}
