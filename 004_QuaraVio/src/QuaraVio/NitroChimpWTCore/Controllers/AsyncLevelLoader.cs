/*
 * Overrides the SyncLevelLoader coroutines with asynchronous loads that report progress. Both load
 * coroutines follow one order: announce the load, wait while the asset bundle manager is working,
 * destroy the added scene roots found by tag, clean GameRoot, then start the Unity load and
 * publish its progress until it is done. Operation holds the running load and is reset to null
 * afterwards. Unloading removes level roots, frees memory and reactivates GameRoot.
 */
namespace QuaraVio.NitroChimpWTCore.Controllers
{
	using System.Collections;

	using QuaraVio.Core;
	using QuaraVio.Core.EventAggregator.Events;

	using UnityEngine;

	public class AsyncLevelLoader : SyncLevelLoader
	{
		/// <summary>
		/// Loads by name with LoadLevelAsync, which replaces the open scenes instead of adding to
		/// them.
		/// </summary>
		protected override IEnumerator LoadLevelCoroutine(string sceneName)
		{
			Quavarel.EventAggregator.GetEvent<SceneLoadingEvent>().Publish(-1);
			Quavarel.EventAggregator.GetEvent<BackgroundProcessEvent>().Publish(new BackgroundProcessArguments("LoadEvent", BackgroundProcessPhase.Init));

			if (this.AssetBundleManager != null)
			{
				// Polls once per frame so the scene load never starts while the manager is busy;
				// with no manager the wait is skipped.
				while (this.AssetBundleManager.IsWorking)
				{
					Quavarel.Log("Wating asset bundle manager");
					yield return null;
				}
			}

			// Each cleanup is awaited before the next tag is searched, so every tagged root is
			// gone before GameRoot is handled and the load starts.
			yield return
				this.StartCoroutine(
					this.CleanAddedSceneRootRoutine(GameObject.FindGameObjectsWithTag("StorePanelRoot")));
			yield return
				this.StartCoroutine(
					this.CleanAddedSceneRootRoutine(GameObject.FindGameObjectsWithTag("StoreRoot")));
			yield return
				this.StartCoroutine(
					this.CleanAddedSceneRootRoutine(GameObject.FindGameObjectsWithTag("LevelRoot")));
			yield return this.StartCoroutine(this.CleanAddedSceneRootRoutine(GameObject.FindGameObjectsWithTag("GameRoot")));
			yield return
				this.StartCoroutine(
					this.CleanAddedSceneRootRoutine(GameObject.FindGameObjectsWithTag("StartRoot")));

			if (GameRoot != null)
			{
				// GameRoot goes through the same cleanup as a one-element array, and CleanGameRoot
				// runs only after that coroutine finishes.
				yield return this.StartCoroutine(this.CleanAddedSceneRootRoutine(new[] { GameRoot }));
				CleanGameRoot();
			}

			this.Operation = Application.LoadLevelAsync(sceneName);
			while (!this.Operation.isDone)
			{
				Quavarel.EventAggregator.GetEvent<BackgroundProcessEvent>().Publish(
					new BackgroundProcessArguments(
						"LoadEvent",
						BackgroundProcessPhase.Update,
						this.Operation.progress));

				yield return this.Operation;
			}

			this.Operation = null;
			yield return null;
		}

		protected override IEnumerator LoadLevelByIndexCoroutine(int sceneIndex)
		{
			Quavarel.EventAggregator.GetEvent<SceneLoadingEvent>().Publish(-1);
			Quavarel.EventAggregator.GetEvent<BackgroundProcessEvent>().Publish(new BackgroundProcessArguments("LoadEvent", BackgroundProcessPhase.Init));

			if (this.AssetBundleManager != null)
			{
				while (this.AssetBundleManager.IsWorking)
				{
					Quavarel.Log("Wating asset bundle manager");
					yield return null;
				}
			}

			yield return
				this.StartCoroutine(
					this.CleanAddedSceneRootRoutine(GameObject.FindGameObjectsWithTag("StorePanelRoot")));
			yield return
				this.StartCoroutine(
					this.CleanAddedSceneRootRoutine(GameObject.FindGameObjectsWithTag("StoreRoot")));
			yield return
				this.StartCoroutine(
					this.CleanAddedSceneRootRoutine(GameObject.FindGameObjectsWithTag("LevelRoot")));
			yield return this.StartCoroutine(this.CleanAddedSceneRootRoutine(GameObject.FindGameObjectsWithTag("GameRoot")));
			yield return
				this.StartCoroutine(
					this.CleanAddedSceneRootRoutine(GameObject.FindGameObjectsWithTag("StartRoot")));

			if (GameRoot != null)
			{
				yield return this.StartCoroutine(this.CleanAddedSceneRootRoutine(new[] { GameRoot }));
				CleanGameRoot();
			}

            Debug.Log("LoadLevelByIndexCoroutine, sceneIndex = " + sceneIndex);
            // Unlike the name-based load, this adds the scene to those still open.
            this.Operation = Application.LoadLevelAdditiveAsync(sceneIndex);
            while (!this.Operation.isDone)
            {
                Quavarel.EventAggregator.GetEvent<BackgroundProcessEvent>().Publish(
					new BackgroundProcessArguments(
						"LoadEvent",
						BackgroundProcessPhase.Update,
						this.Operation.progress));

				yield return this.Operation;
			}

			this.Operation = null;
			yield return null;
		}

		protected override IEnumerator UnloadLevelCoroutine(string sceneName)
		{
			yield return
				this.StartCoroutine(
					this.CleanAddedSceneRootRoutine(GameObject.FindGameObjectsWithTag("LevelRoot")));

			// The second collection runs after the finalizers have run, so it reclaims the objects
			// those finalizers released.
			System.GC.Collect();
			Resources.UnloadUnusedAssets();
			System.GC.WaitForPendingFinalizers();
			System.GC.Collect();

			if (GameRoot != null)
			{
				GameRoot.SetActive(true);
			}

			// Closes the "LoadEvent" process with a scene id of -1 and the Finalize phase.
			Quavarel.EventAggregator.GetEvent<SceneLoadedEvent>().Publish(-1);
			Quavarel.EventAggregator.GetEvent<BackgroundProcessEvent>().Publish(new BackgroundProcessArguments("LoadEvent", BackgroundProcessPhase.Finalize));

			yield return null;
		}
	}
}
