/*
 * Scene loader registered as the ILevelLoader singleton. LoadLevel, LoadLevelByIndex and
 * UnloadLevel each start a coroutine that closes the analytics session, loads a scene
 * asynchronously, then reopens the session. When an IAssetBundleManager can be resolved, named
 * loads first go through its scene preload, and the load coroutines wait while it is working;
 * otherwise names are used directly. Progress is read from the shared Operation, which is cleared
 * after each load. A separate coroutine destroys level objects one per frame, handling
 * async-destructible components children first.
 */
using QuaraVio.Contracts.AssetBundle;
using QuaraVio.Core;
using QuaraVio.Core.EventAggregator;
using QuaraVio.Core.Util;
using QuaraVio.NitroChimpWTCore.Interfaces;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace QuaraVio.NitroChimpWTCore.Controllers
{
  public class SyncLevelLoader : MonoBehaviour, ILevelLoader
  {
    private const string MAP_SCENE_NAME = "Map_v1_SCN";
    /// <summary>
    /// LoadLevel without a bundle manager keeps only the part after '@' of names like this one.
    /// </summary>
    private const string STORE_SCENE_NAME = "bundle://StoreScene_Main@Store_v2_SCN";
    private IAssetBundleManager assetBundleManager;

    public static string MapSceneName
    {
      get { return MAP_SCENE_NAME; }
    }

    public static string StoreSceneName
    {
      get { return STORE_SCENE_NAME; }
    }

    private static GameObject gameRoot;
    /// <summary>
    /// Found by tag on first read and cached; CleanGameRoot clears the cache so the next read
    /// searches again.
    /// </summary>
    public static GameObject GameRoot
    {
      get
      {
        if (gameRoot == null)
        {
          gameRoot = GameObject.FindGameObjectWithTag("GameRoot");
        }

        return gameRoot;
      }
      private set { gameRoot = value; }
    }

    public bool IsDisposed { get; set; }

    public bool IsDone
    {
      get { return Operation != null && Operation.isDone; }
    }

    public float Progress
    {
      // -1 means no load is running, including after a load finishes and Operation is reset.
      get { return Operation == null ? -1 : Operation.progress; }
    }

    /// <summary>
    /// Re-resolves whenever the cached manager is missing or disposed, and yields null when it
    /// cannot be resolved or the resolved one is already disposed, so callers fall back to plain
    /// scene loading.
    /// </summary>
    protected IAssetBundleManager AssetBundleManager
    {
      get
      {
        if (assetBundleManager == null || (assetBundleManager != null && assetBundleManager.IsDisposed))
        {
          if (Quavarel.CanResolve<IAssetBundleManager>())
          {
            assetBundleManager = Quavarel.Resolve<IAssetBundleManager>();

            if (assetBundleManager != null && assetBundleManager.IsDisposed)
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

    protected AsyncOperation Operation { get; set; }

    public static void CleanGameRoot()
    {
      Destroy(GameRoot);
      GameRoot = null;
    }

    /// <summary>
    /// Objects with no DestructableAsyncComponent anywhere below them, inactive ones included, are
    /// destroyed directly; the others have their components collected and handled afterwards. Every
    /// destroy is followed by waiting for the end of the frame, spreading the work across frames. A
    /// null array skips straight to the final yield.
    /// </summary>
    public IEnumerator CleanAddedSceneRootRoutine(GameObject[] levelObjects)
    {
      if(levelObjects != null)
      {
        DestructableAsyncComponent[] destructableObjectChilds;

        List<GameObject> normalList = new List<GameObject>();
        List<DestructableAsyncComponent> destructableList = new List<DestructableAsyncComponent>();

        for (int i = 0; i < levelObjects.Length; i++)
        {
          destructableObjectChilds = levelObjects[i].GetComponentsInChildren<DestructableAsyncComponent>(true);

          if (destructableObjectChilds == null || (destructableObjectChilds != null && destructableObjectChilds.Length == 0))
          {
            Quavarel.Log("Normal list added " + levelObjects[i]);
            normalList.Add(levelObjects[i]);
          }
          else
          {
            for (int a = 0; a < destructableObjectChilds.Length; a++)
            {
              // Inserting at the front reverses the collection order, so components found last are
              // disposed first.
              destructableList.Insert(0, destructableObjectChilds[a]);
            }
          }

          yield return new WaitForEndOfFrame();
        }

        yield return new WaitForEndOfFrame();

        //dispose las normales:
        for (int i = 0; i < normalList.Count; i++)
        {
          Quavarel.Log("regular dispose " + normalList[i].name);
          Destroy(normalList[i]);
          yield return new WaitForEndOfFrame(); 
        }

        //Dispose los especiales:

        for (int i = 0; i < destructableList.Count; i++)
        {
          // Already disposed components are skipped, and a container's listed children are
          // destroyed before its own object.
          if (!destructableList[i].IsDisposed)
          {
            //primero hijos:

            if (destructableList[i].HasChildContainers)
            {
              for (int j = 0; j < destructableList[i].Childs.Count; j++)
              {
                if (!destructableList[i].Childs[j].IsDisposed)
                {
                  Quavarel.Log("destructableObject dispose " + (destructableList[i].Childs[j].MyGameObject).name);
                  Destroy(destructableList[i].Childs[j].MyGameObject);
                  yield return new WaitForEndOfFrame();
                }
              }
            }

            //despues el padre.
            Quavarel.Log("destructableObject dispose " + destructableList[i].MyGameObject.name);
            Destroy(destructableList[i].MyGameObject);
            yield return new WaitForEndOfFrame();
          }
        }

        yield return new WaitForEndOfFrame();
      }

      yield return 0;
    }

    void Awake()
    {
      Quavarel.RegisterSingleton<ILevelLoader>(this);
    }

    // LOADERES
    public void LoadLevel(string sceneName)
    {

      Quavarel.Log(string.Format("Omega: Level loader received sceneName to load: {0}", sceneName));

      Quavarel.EventAggregator.GetEvent<SceneLoadingEvent>().Publish(-1);

      if (AssetBundleManager != null)
      {
        // The load coroutine is passed to the manager's preload routine instead of being started
        // here.
        StartCoroutine(AssetBundleManager.PreloadSceneFromBundle(sceneName, LoadLevelCoroutine));
      }
      else
      {
        // For example, "pack@Level" is loaded as "Level"; names without '@' pass unchanged.
        if(sceneName.Contains("@"))
        {
          string trimmedSceneName = sceneName.Substring(sceneName.IndexOf("@") + 1);
          Quavarel.Log(string.Format("Omega: Level loader received trimmed sceneName to load: {0}", trimmedSceneName));
          StartCoroutine(LoadLevelCoroutine(trimmedSceneName));
        }
        else
        {
          StartCoroutine(LoadLevelCoroutine(sceneName));
        }
       
      }
    }

    public void LoadLevelByIndex(int sceneIndex)
    {
      Quavarel.EventAggregator.GetEvent<SceneLoadingEvent>().Publish(-1);
      StartCoroutine(LoadLevelByIndexCoroutine(sceneIndex));
    }

    public void UnloadLevel()
    {
      if (AssetBundleManager != null)
      {
        // Unloading means replacing the current scene with the map scene, through the same bundle
        // path when one is available.
        StartCoroutine(AssetBundleManager.PreloadSceneFromBundle(MapSceneName, UnloadLevelCoroutine));
      }
      else
      {
        StartCoroutine(UnloadLevelCoroutine(MapSceneName)); 
      }
    }

    protected virtual IEnumerator LoadLevelCoroutine(string sceneName)
    {
      Quavarel.Trace.CloseAnalyticSession();

      if (AssetBundleManager != null)
      {
        // Waiting here keeps the scene load from starting while the bundle manager is still busy.
        while (AssetBundleManager.IsWorking)
        {
          yield return null;
        }
      }

      Operation = Application.LoadLevelAsync(sceneName);

      while (!Operation.isDone)
      {
        yield return Operation;
      }

      // Clearing Operation makes IsDone false and Progress -1 until the next load.
      Operation = null;

      Quavarel.Trace.OpenAnalyticSession();

      yield return null;
    }

    protected virtual IEnumerator LoadLevelByIndexCoroutine(int sceneIndex)
    {
      Quavarel.Trace.CloseAnalyticSession();

      if (AssetBundleManager != null)
      {
        while (AssetBundleManager.IsWorking)
        {
          yield return null;
        }
      }


      Operation = Application.LoadLevelAsync(sceneIndex);

      while (!Operation.isDone)
      {
        yield return Operation;
      }

      Operation = null;

      Quavarel.Trace.OpenAnalyticSession();

      yield return null;
    }

    /// <summary>
    /// IsDisposed makes the unregistration run at most once.
    /// </summary>
    protected virtual void OnDestroy()
    {
      if (!IsDisposed)
      {
        Operation = null;
        Quavarel.UnregisterSingleton<ILevelLoader>();
      }

      IsDisposed = true;
    }

    //Descargar escenas
    protected virtual IEnumerator UnloadLevelCoroutine(string sceneName)
    {
      Quavarel.Trace.CloseAnalyticSession();

      Operation = Application.LoadLevelAsync(sceneName);

      // Garbage collection and unused-asset unloading run right after the map load is started,
      // before waiting for it to finish.
      System.GC.Collect();
      Resources.UnloadUnusedAssets();
      System.GC.WaitForPendingFinalizers();
      System.GC.Collect();

      while (!Operation.isDone)
      {
        yield return Operation;
      }

      Operation = null;

      Quavarel.Trace.OpenAnalyticSession();

      yield return null;
    }
  }
}
