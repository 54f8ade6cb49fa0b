/*
 * Debug view that stays active only while a GameRoot-tagged object exists after a scene load.
 * Awake caches the game object, runs BaseView.Awake, subscribes to SceneLoadedEvent and turns on
 * property-change publishing. Each scene load searches for the tag, sets IsMapLoaded and activates
 * or deactivates the object to match.
 */
using System;
using QuaraVio.Core;
using QuaraVio.NitroChimpWT.UI;
using QuaraVio.NitroChimpWTCore;
using UnityEngine;

namespace QuaraVio.NitroChimpWT.DebugMenu
{
    public class MapDebugView : BaseView
    {
        #region Fields

        [SerializeField]
        private UIPanel debugMapPanel = null;
        private GameObject myGameObject;
        private bool isMapLoaded = false;
        private string targetPropertyName = "ShowingDebugMenu";

        [SerializeField]
        private string targetTypeName = "StoreViewModel";

        #endregion Fields

        #region Properties

        public bool IsMapLoaded
        {
            get
            {
                return this.isMapLoaded;
            }

            set
            {
                this.isMapLoaded = value;
                // Published through BaseView.OnPropertyChanged, with TypeName "MapDebugView" as
                // the event's type name.
                this.OnPropertyChanged("IsRaceLoaded");
            }
        }

        #endregion Properties

        #region Methods

        protected override void Awake()
        {
            myGameObject = gameObject;

            base.Awake();

            Quavarel.EventAggregator.GetEvent<SceneLoadedEvent>().Subscribe(OnSceneLoaded);
            // From here on, setting IsMapLoaded publishes a PropertyChangedEvent.
            this.NotifyPropertyChanged();
        }

        protected override void OnDestroy()
        {
            if (!IsDisposed)
            {
                Quavarel.EventAggregator.GetEvent<SceneLoadedEvent>().Unsubscribe(OnSceneLoaded);
            }

            base.OnDestroy();
        }

        private void OnSceneLoaded(int obj)
        {
            GameObject gameRoot = GameObject.FindGameObjectWithTag("GameRoot");
            this.IsMapLoaded = gameRoot != null;
            // Deactivation does not call OnDestroy, so the subscription stays and a later load
            // that finds GameRoot reactivates the object.
            myGameObject.SetActive(isMapLoaded);
        }

        #endregion Methods
    }
}
