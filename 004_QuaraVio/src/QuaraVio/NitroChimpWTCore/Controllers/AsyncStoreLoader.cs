/*
 * Loads and unloads the store scene, its sections and the map scene as asynchronous coroutines,
 * and registers itself as the IStoreLoader singleton while alive. Each public call picks a path
 * from two facts. If an asset bundle manager resolves, the scene is preloaded from a bundle and
 * the coroutine runs as its callback. If GameRoot exists, GameRoot is hidden and the scene is
 * added to it instead of replacing it. Operation and OperationStoreSection block overlapping
 * loads, the shared progress field reports the active one, and the level loader does the cleanup
 * of tagged roots.
 */
namespace QuaraVio.NitroChimpWTCore.Controllers
{
	using System.Collections;

	using QuaraVio.Contracts.AssetBundle;
	using QuaraVio.Core;
	using QuaraVio.Core.EventAggregator.Events;
	using QuaraVio.NitroChimpWTCore.Interfaces;

	using UnityEngine;

	using Model;

	public class AsyncStoreLoader : MonoBehaviour, IStoreLoader
	{
		private IAssetBundleManager assetBundleManager;

		private RaceEvent currentRaceEvent;

		private ILevelLoader levelLoader;

		private ProfileManager profileManager;

		/// <summary>
		/// 0 when a load starts, the running operation's progress while it loads, and -1 once it
		/// has finished or when the load screen closes.
		/// </summary>
		private float progress;

		private GameObject storeRoot;

		public int ActiveSceneIndex { get; set; }

		public RaceEvent CurrentRaceEvent { 
			get { return this.currentRaceEvent; }
			set { this.currentRaceEvent = value; }
		}

		public GameObject GameRoot
		{
			get { return SyncLevelLoader.GameRoot; }
		}

		public bool IsDisposed { get; set; }

		/// <summary>
		/// True only while both operations exist and are finished; each load coroutine sets its
		/// operation to null once it is done.
		/// </summary>
		public bool IsDone { get { return this.Operation != null && this.Operation.isDone && this.OperationStoreSection != null && this.OperationStoreSection.isDone; } }

		public ILevelLoader LevelLoader
		{
			get
			{
				// Cached once resolved; while no ILevelLoader is registered it stays null and is
				// resolved again on each access.
				if (this.levelLoader == null && Quavarel.CanResolve<ILevelLoader>())
				{
					this.levelLoader = Quavarel.Resolve<ILevelLoader>();
				}

				return this.levelLoader;
			}
		}

		public float Progress { get { return this.progress; } }

		public GameObject StoreRoot
		{
			get
			{
				// Unity compares a destroyed object equal to null, so the tag search runs again
				// after the store scene is replaced.
				if (this.storeRoot == null)
				{
					this.storeRoot = GameObject.FindGameObjectWithTag("StoreRoot");
				}

				return this.storeRoot;
			}
		}

		protected IAssetBundleManager AssetBundleManager
		{
			get
			{
				// A cached manager that is disposed triggers a new resolve. A newly resolved one
				// that is already disposed is dropped, so callers get null and take the no-bundle
				// paths.
				if (this.assetBundleManager == null || (this.assetBundleManager != null && this.assetBundleManager.IsDisposed))
				{
					if (Quavarel.CanResolve<IAssetBundleManager>())
					{
						this.assetBundleManager = Quavarel.Resolve<IAssetBundleManager>();
						if (this.assetBundleManager != null && this.assetBundleManager.IsDisposed)
						{
							this.assetBundleManager = null;
						}
					}
					else
					{
						this.assetBundleManager = null;
					}
				}

                return this.assetBundleManager;
			}
		}

		protected AsyncOperation Operation { get; set; }

		protected AsyncOperation OperationStoreSection { get; set; }

		protected ProfileManager ProfileManager
		{
			get
			{
				if (this.profileManager == null && Quavarel.CanResolve<ProfileManager>())
				{
					this.profileManager = Quavarel.Resolve<ProfileManager>();
				}

				return this.profileManager;
			}
		}

		public void LoadMap()
		{
			// Does nothing while LoadScreenController reports it is loading; otherwise the store
			// is unloaded only once the load screen has faded in.
			if (!LoadScreenController.Instance.IsLoading)
			{
				LoadScreenController.Instance.OpenLoadscreen(null);
				LoadScreenController.onLoadscreenFadeInComplete += LoadScreenFadeInComplete;
			}
		}

		private void LoadScreenFadeInComplete()
		{
			// Unsubscribing first makes the handler run once per LoadMap call, not on every later
			// fade-in.
			LoadScreenController.onLoadscreenFadeInComplete -= LoadScreenFadeInComplete;
			this.UnloadStore();
		}

		public void LoadStore(RaceEvent currentEvent)
		{
            this.CurrentRaceEvent = currentEvent;

			// A non-null Operation means a store or map load is running, so the request is
			// ignored, although CurrentRaceEvent has already been replaced.
			if (this.Operation == null)
			{
				Quavarel.EventAggregator.GetEvent<SceneLoadingEvent>().Publish(-1);
				Quavarel.EventAggregator.GetEvent<BackgroundProcessEvent>().Publish(new BackgroundProcessArguments("LoadStore", BackgroundProcessPhase.Init));

				if (this.AssetBundleManager != null)
				{
					// Without GameRoot the store replaces the open scenes; otherwise GameRoot is
					// hidden and the store is added beside it, to be shown again on unload.
					if (this.GameRoot == null)
					{
						this.StartCoroutine(
							this.AssetBundleManager.PreloadSceneFromBundle(
								SyncLevelLoader.StoreSceneName,
								this.LoadStoreCoroutine));
					}
					else
					{
                        this.GameRoot.SetActive(false);
						this.StartCoroutine(
							this.AssetBundleManager.PreloadSceneFromBundle(
								SyncLevelLoader.StoreSceneName,
								this.LoadStoreAdditiveCoroutine));
					}
				}
				else
				{
				    // Without bundles the scene is loaded by its own name, after the bundle prefix.
				    string sceneName = SyncLevelLoader.StoreSceneName.Substring(SyncLevelLoader.StoreSceneName.IndexOf("@") + 1);
				    // For "pack@Store" IndexOf gives 4 and the scene is "Store"; without an "@"
				    // IndexOf gives -1, so the whole name is kept.
				    if (this.GameRoot == null)
				    {
                        this.StartCoroutine(this.LoadStoreCoroutine(sceneName));
				    }
				    else
				    {
                        this.GameRoot.SetActive(false);
                        this.StartCoroutine(this.LoadStoreAdditiveCoroutine(sceneName));
				    }
				}
			}
		}

        public virtual void LoadStore()
        {
            LoadStore(null);
        }

		public void LoadStoreSection(string sceneName)
		{
			if (this.OperationStoreSection == null)
			{
				// The -2 scene id and the "LoadStoreSection" name mark a section load; while
				// OperationStoreSection is set, new section requests are ignored.
				Quavarel.EventAggregator.GetEvent<SceneLoadingEvent>().Publish(-2);
				Quavarel.EventAggregator.GetEvent<BackgroundProcessEvent>().Publish(new BackgroundProcessArguments("LoadStoreSection", BackgroundProcessPhase.Init));

				if (this.AssetBundleManager != null)
				{
					this.StartCoroutine(this.AssetBundleManager.PreloadSceneFromBundle(sceneName, this.LoadStoreSectionCoroutine));
				}
				else
				{
					this.StartCoroutine(this.LoadStoreSectionCoroutine(sceneName));
				}
			}
		}

		public virtual void UnloadStore()
		{
			this.StartCoroutine(this.UnloadStoreRoutine());
		}

		public virtual void CleanStoreSection()
		{
			this.UnloadPreviousStoreSection();
		}

        /// <summary>
        /// Removes the store section and the store and level roots, clears the bundle cache, saves
        /// the profile and PlayerPrefs, and frees memory. Then it either loads the map or, when
        /// GameRoot exists, shows GameRoot again and closes the load screen.
        /// </summary>
        public virtual IEnumerator UnloadStoreRoutine()
        {
            this.progress = 0;
            Quavarel.EventAggregator.GetEvent<SceneLoadingEvent>().Publish(-1);
            Quavarel.EventAggregator.GetEvent<BackgroundProcessEvent>().Publish(new BackgroundProcessArguments("LoadStore", BackgroundProcessPhase.Init));

            // Without a level loader nothing is cleaned, but the saving and the scene change below
            // still run.
            if (this.LevelLoader == null)
            {
                Quavarel.LogError("Level loader not found");
            }
            else
            {
                // The section cleanup is only started, not awaited, while the two root cleanups
                // below are awaited one after the other.
                this.UnloadPreviousStoreSection();

                yield return
                    this.StartCoroutine(
                        this.LevelLoader.CleanAddedSceneRootRoutine(
                            GameObject.FindGameObjectsWithTag("StoreRoot")));
                yield return
                    this.StartCoroutine(
                        this.LevelLoader.CleanAddedSceneRootRoutine(
                            GameObject.FindGameObjectsWithTag("LevelRoot")));
            }

            if (this.AssetBundleManager != null)
            {
                this.AssetBundleManager.CleanCache();
            }

            if (this.ProfileManager != null)
            {
                this.ProfileManager.SaveCurrentPlayerProfile();
            }

            PlayerPrefs.Save();

            System.GC.Collect();
            Resources.UnloadUnusedAssets();

            // A null GameRoot matches the full store load path, so the map scene is loaded again.
            if (this.GameRoot == null)
            {
                if (this.AssetBundleManager != null)
                {
                    this.StartCoroutine(
                        this.AssetBundleManager.PreloadSceneFromBundle(SyncLevelLoader.MapSceneName, this.LoadMapCoroutine));
                }
                else
                {
                    this.StartCoroutine(this.LoadMapCoroutine(SyncLevelLoader.MapSceneName));
                }
            }
            else
			{
                this.GameRoot.SetActive(true);
                LoadScreenController.Instance.CloseLoadscreen();
				this.progress = -1;
            }

            this.ActiveSceneIndex = -1; // Reset to -1
            yield return 0;
        }

		/// <summary>
		/// Marks the loader disposed, drops the cached manager and both operations, and removes the
		/// IStoreLoader registration made in Awake.
		/// </summary>
		protected virtual void OnDestroy()
		{
			this.IsDisposed = true;
			this.StopCoroutine("LoadStoreCoroutine");
			this.StopCoroutine("LoadStoreSectionCoroutine");
			if (this.AssetBundleManager != null)
			{
				this.assetBundleManager = null;
			}

			this.Operation = null;
			this.OperationStoreSection = null;

			Quavarel.UnregisterSingleton<IStoreLoader>();
			Quavarel.Log("Unload Store");
		}

		private void Awake()
		{
			Quavarel.RegisterSingleton<IStoreLoader>(this);
		}

		/// <summary>
		/// The map load starts before the bundle cache is cleared and memory is freed. Its progress
		/// is published under "LoadStore", which Finalize closes after the scene loads.
		/// </summary>
		private IEnumerator LoadMapCoroutine(string sceneName)
		{
			Quavarel.EventAggregator.GetEvent<BackgroundProcessEvent>().Publish(new BackgroundProcessArguments("LoadMap", BackgroundProcessPhase.Init));
			Quavarel.Log("LoadMap");
			this.progress = 0;
			// Resumes after the current frame has finished rendering, before any root is cleaned.
			yield return new WaitForEndOfFrame();

			if (this.LevelLoader != null)
			{
				yield return
					this.StartCoroutine(
						this.LevelLoader.CleanAddedSceneRootRoutine(
							GameObject.FindGameObjectsWithTag("StartRoot")));
			}

			this.Operation = Application.LoadLevelAsync(sceneName);

			if (this.AssetBundleManager != null)
			{
				this.AssetBundleManager.CleanCache();
			}
			System.GC.Collect();
			Resources.UnloadUnusedAssets();
			while (!this.Operation.isDone)
			{
				this.progress = this.Operation.progress;
				Quavarel.EventAggregator.GetEvent<BackgroundProcessEvent>().Publish(
					new BackgroundProcessArguments("LoadStore", BackgroundProcessPhase.Update, this.progress));

				yield return this.Operation;
			}

			this.Operation = null;
			this.progress = -1;
			System.GC.Collect();
			System.GC.WaitForPendingFinalizers();
			System.GC.Collect();
			Quavarel.EventAggregator.GetEvent<BackgroundProcessEvent>().Publish(new BackgroundProcessArguments("LoadStore", BackgroundProcessPhase.Finalize));
		}

        /// <summary>
        /// Used when GameRoot exists: only LevelRoot objects are removed before the store is added,
        /// and the bundle cache is left as it is.
        /// </summary>
        private IEnumerator LoadStoreAdditiveCoroutine(string sceneName)
        {
            this.progress = 0;
            yield return new WaitForEndOfFrame();

            yield return
                this.StartCoroutine(
                    this.LevelLoader.CleanAddedSceneRootRoutine(
                        GameObject.FindGameObjectsWithTag("LevelRoot")));

            this.Operation = Application.LoadLevelAdditiveAsync(sceneName);
            System.GC.Collect();
            Resources.UnloadUnusedAssets();
            while (!this.Operation.isDone)
            {
                this.progress = this.Operation.progress;
                Quavarel.EventAggregator.GetEvent<BackgroundProcessEvent>().Publish(
                    new BackgroundProcessArguments("LoadStore", BackgroundProcessPhase.Update, this.progress));

                yield return this.Operation;
            }

            System.GC.Collect();
            System.GC.WaitForPendingFinalizers();
            System.GC.Collect();
            this.Operation = null;
            this.progress = -1;
        }

		/// <summary>
		/// Used when there is no GameRoot: the store replaces every open scene, and the bundle
		/// cache is cleared while it loads.
		/// </summary>
		private IEnumerator LoadStoreCoroutine(string sceneName)
		{
			this.progress = 0;

			yield return
				this.StartCoroutine(
					this.LevelLoader.CleanAddedSceneRootRoutine(
						GameObject.FindGameObjectsWithTag("LevelRoot")));

			this.Operation = Application.LoadLevelAsync(sceneName);
			if (this.AssetBundleManager != null)
			{
				this.AssetBundleManager.CleanCache();
			}
			System.GC.Collect();
			Resources.UnloadUnusedAssets();
			while (!this.Operation.isDone)
			{
				this.progress = this.Operation.progress;
				Quavarel.EventAggregator.GetEvent<BackgroundProcessEvent>().Publish(
					new BackgroundProcessArguments("LoadStore", BackgroundProcessPhase.Update, this.progress));

				yield return this.Operation;
			}

			System.GC.Collect();
			System.GC.WaitForPendingFinalizers();
			System.GC.Collect();

			this.Operation = null;
			this.progress = -1;
		}

		/// <summary>
		/// Section loads use OperationStoreSection instead of Operation, so a running store or map
		/// load does not block them; both still write the shared progress field.
		/// </summary>
		private IEnumerator LoadStoreSectionCoroutine(string sceneName)
		{
			Quavarel.Log(string.Format("<color=cyan>Omega: Load store section  '{0}'.</color>", sceneName));
			this.progress = 0;
			this.UnloadPreviousStoreSection();

			this.OperationStoreSection = Application.LoadLevelAdditiveAsync(sceneName);
			while (!this.OperationStoreSection.isDone)
			{
				this.progress = this.OperationStoreSection.progress;
				Quavarel.EventAggregator.GetEvent<BackgroundProcessEvent>().Publish(
					new BackgroundProcessArguments(
						"LoadStoreSection",
						BackgroundProcessPhase.Update,
						this.progress));

				yield return this.OperationStoreSection;
			}

			this.OperationStoreSection = null;
			this.progress = -1;
		}

		private void UnloadPreviousStoreSection()
		{
			// Finds the StorePanelRoot objects at call time and starts their cleanup without
			// waiting for it.
			this.StartCoroutine(
				this.LevelLoader.CleanAddedSceneRootRoutine(GameObject.FindGameObjectsWithTag("StorePanelRoot")));
		}
	}
}
