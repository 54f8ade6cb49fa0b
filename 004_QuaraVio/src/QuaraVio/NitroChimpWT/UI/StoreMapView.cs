/*
 * Rebinds the store map view each time any scene is loaded, as long as its game object is active
 * in the hierarchy. The SceneLoadedEvent subscription is held from Awake until OnDestroy.
 */
#region Imports

using QuaraVio.Core;
using QuaraVio.Core.Binding;
using QuaraVio.NitroChimpWTCore;
using QuaraVio.NitroChimpWTCore.Events;
using UnityEngine;

#endregion

namespace QuaraVio.NitroChimpWT.UI
{
    public class StoreMapView : BaseView
    {
        #region Fields

        /// <summary>
        /// Scene name set in the Inspector and exposed read-only through ResourcesSceneName.
        /// Nothing in this class reads it.
        /// </summary>
        [SerializeField]
        private string resourcesSceneName;

        #endregion

        #region Properties

        public string ResourcesSceneName
        {
            get
            {
                return resourcesSceneName;
            }
        }

        #endregion

        #region Methods

        protected override void Awake()
        {
            base.Awake();

            Quavarel.EventAggregator.GetEvent<SceneLoadedEvent>().Subscribe(OnSceneLoadedEvent);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            Quavarel.EventAggregator.GetEvent<SceneLoadedEvent>().Unsubscribe(OnSceneLoadedEvent);
        }

        /// <summary>
        /// sceneNumber is not used, so every loaded scene triggers the rebind. Inactive views skip
        /// it.
        /// </summary>
        private void OnSceneLoadedEvent(int sceneNumber)
        {
            if (gameObject.activeInHierarchy)
            {
                Bind();
            }

        }

        #endregion
    }
}
