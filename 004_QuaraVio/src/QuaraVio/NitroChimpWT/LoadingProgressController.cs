/*
 * Drives a loading overlay. In Awake it subscribes to the scene-loading and scene-loaded events.
 * The first event activates the object and plays the intro effect; the second deactivates it and
 * stops the effect. While the object is active, Update shifts objectToMove from its starting local
 * position by the level loader's progress along x and the store loader's progress along y. Both
 * loaders are resolved lazily from C2gs. OnDestroy removes the event subscriptions.
 */
using UnityEngine;
using QuaraVio.NitroChimpWTCore.Interfaces;
using QuaraVio.NitroChimpWTCore;
using QuaraVio.Core;
using QuaraVio.Core.Effects;

namespace QuaraVio.NitroChimpWT
{
    /// <summary>
    /// Loading overlay Controller
    /// </summary>
    [AddComponentMenu("NitroChimpWT/Loading/Loading progress")]
    public class LoadingProgressController : MonoBehaviour
    {

        #region Inspector Fields

        [SerializeField]
        private Transform objectToMove;

        [SerializeField]
        private VisualEffectBase loadingEffect;

        #endregion


        #region Private Fields 

        /// <summary>
        /// Base position that the progress offsets are added to; it is captured once in Awake.
        /// </summary>
        private Vector3 originalLocalPosition = new Vector3();
        #endregion


        #region Dependency propierties

        private IStoreLoader storeLoader;

        /// <summary>
        /// Gets the store loader.
        /// </summary>
        /// <value>The store loader.</value>
        protected IStoreLoader StoreLoader
        {
            get
            {
                // Resolution is retried each frame while no store loader is available.
                if (storeLoader == null && C2gs.CanResolve<IStoreLoader>())
                {
                    storeLoader = C2gs.GetSingleton<IStoreLoader>();
                }
                return storeLoader;
            }
        }

        private ILevelLoader levelLoader;

        /// <summary>
        /// Gets the level loader.
        /// </summary>
        /// <value>The level loader.</value>
        protected ILevelLoader LevelLoader
        {
            get
            {
                // Resolution is retried each frame while no level loader is available.
                if (levelLoader == null && C2gs.CanResolve<ILevelLoader>())
                {
                    levelLoader = C2gs.GetSingleton<ILevelLoader>();
                }
                return levelLoader;
            }
        }

        #endregion

        #region Unity Members

        void Awake()
        {
            // Passing true includes inactive children, so cameras that start disabled are turned
            // on too.
            var cameras = this.gameObject.GetComponentsInChildren<Camera>(true);
            if(cameras != null)
            {
                for (int i = 0; i < cameras.Length; i++)
                {
                    cameras[i].gameObject.SetActive(true);
                }
            }

            if (objectToMove != null)
            {
                originalLocalPosition = objectToMove.localPosition;
            }

            // Subscriptions stay active while the object is inactive, so a later SceneLoading can
            // turn it back on.
            C2gs.EventAggregator.GetEvent<SceneLoadingEvent>().Subscribe(SceneLoading);
            C2gs.EventAggregator.GetEvent<SceneLoadedEvent>().Subscribe(SceneLoaded);
        }

        void Update()
        {
            //Levelloader loading
            if (LevelLoader != null)
            {
                // The offset equals the progress value in units; a progress of 0.5 moves the
                // object 0.5 units right of its original position.
                if (LevelLoader.Progress > 0f)
                {
                    objectToMove.localPosition = originalLocalPosition + Vector3.right * LevelLoader.Progress;
                    C2gs.Log(string.Format("Level loader {0}", LevelLoader.Progress));
                }

            }

            // This branch runs after the level-loader branch and rebuilds the position from the
            // original. When both values are positive, the y offset replaces the x one: level 0.3
            // with store 0.6 ends at original plus (0, 0.6, 0).
            if (StoreLoader != null && StoreLoader.Progress > 0f)
            {
                objectToMove.localPosition = originalLocalPosition + Vector3.up * StoreLoader.Progress;
                C2gs.Log(string.Format("Store loader {0}", StoreLoader.Progress));
            }

        }
        /// <summary>
        /// Unsubscribing here stops the aggregator from invoking handlers on a destroyed component.
        /// </summary>
        void OnDestroy()
        {
            C2gs.EventAggregator.GetEvent<SceneLoadingEvent>().Unsubscribe(SceneLoading);
            C2gs.EventAggregator.GetEvent<SceneLoadedEvent>().Unsubscribe(SceneLoaded);
            levelLoader = null;
            this.storeLoader = null;
        }
        #endregion

        #region Main Methods
        /// <summary>
        /// Scenes the loading.
        /// </summary>
        /// <param name="value">Value.</param>
        private void SceneLoading(int value)
        {
            this.gameObject.SetActive(true);

            if (loadingEffect != null)
            {
                loadingEffect.PlayIntro();
            }
        }

        /// <summary>
        /// Scenes loaded.
        /// </summary>
        /// <param name="value">Value.</param>
        private void SceneLoaded(int value)
        {
            // Deactivating the object also stops Update until the next SceneLoading event.
            this.gameObject.SetActive(false);

            if (loadingEffect != null)
            {
                loadingEffect.StopEffect();
            }
        }
        #endregion


    }

}
