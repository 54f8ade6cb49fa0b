/*
 * Debug HUD view that is active only while a LevelRoot-tagged object exists after a scene load.
 * Awake subscribes to SceneLoadedEvent and turns on property-change publishing. Each load sets
 * IsRaceLoaded, switches the object's activation and, when a level is present, rebinds the child
 * bindings with forced path parsing.
 */
using System;
using QuaraVio.Core;
using QuaraVio.NitroChimpWT.UI;
using QuaraVio.NitroChimpWTCore;
using UnityEngine;

namespace QuaraVio.NitroChimpWT.DebugMenu
{
    public class RaceHudDebugView : BaseView
    {
        #region Fields

        private GameObject myGameObject;

        private bool isRaceLoaded = false;

        #endregion Fields

        #region Properties

        public bool IsRaceLoaded
        {
            get
            {
                return this.isRaceLoaded;
            }

            set
            {
                this.isRaceLoaded = value;
                // Published as ("RaceHudDebugView", "IsRaceLoaded"), because BaseView's TypeName
                // defaults to the class name.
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

        private void OnSceneLoaded(int sceneNumber)
        {
            GameObject root = GameObject.FindGameObjectWithTag("LevelRoot");
            this.IsRaceLoaded = root != null;

            myGameObject.SetActive(IsRaceLoaded);

            // Binding happens only after the object is activated. Bind(true) calls Bind(true) on
            // each cached binding and then repositions the stack panels.
            if (IsRaceLoaded)
            {
                Bind(true);
            }
        }

        #endregion Methods
    }
}
