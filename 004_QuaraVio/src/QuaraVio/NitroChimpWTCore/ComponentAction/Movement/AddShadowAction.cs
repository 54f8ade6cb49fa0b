/*
 * Gives the vehicle a shadow projector loaded from Resources, attached as a child of the vehicle
 * and hidden while the vehicle is crashed. LoadElements loads the prefab and subscribes crash and
 * restore handlers on the vehicle's own aggregator. Execute instantiates the prefab and copies its
 * local pose, and Dispose unsubscribes and clears both references.
 */
using System;
using QuaraVio.ActionProcessing;
using QuaraVio.Core;
using QuaraVio.NitroChimpWTCore.Events;
using QuaraVio.NitroChimpWTCore.Interfaces;
using QuaraVio.NitroChimpWTCore.Model;
using UnityEngine;

namespace QuaraVio.NitroChimpWTCore.ComponentAction.Movement
{
    public class AddShadowAction : EntityActionFixedTimeAction<IVehicleActionObject>
    {
        #region Fields

        private GameObject shadowPrefab;
        private GameObject shadowPrefabInstance;

        #endregion
        #region Constructors

        public AddShadowAction() : base()
        {
            // Default path. It can be changed after construction, because it is read only in
            // LoadElements.
            PrefabPath = "Bikes/ShadowProjector_Bike_v1_PREF";
        }

        #endregion
        #region Properties

        public override bool IsDisposable
        {
            get
            {
                return true;
            }
        }

        public string PrefabPath { get; set; }

        #endregion

        #region Public Methods

        /*Any action that implements IDisposable should clean up
         * managed resources here. Destructors should also be in place
         * to clean up unmanaged resources.
         */
        public override void Dispose()
        {
            if (!Disposed)
            {
                EntityTarget.ActionProcessor.ActionObjectEventAggregator.GetEvent<VehicleCrashedEvent>().Unsubscribe(DestroyVehicle);
                EntityTarget.ActionProcessor.ActionObjectEventAggregator.GetEvent<VehicleRestoreCrashEvent>().Unsubscribe(RestoreVehicle);

                shadowPrefab = null;
                shadowPrefabInstance = null;
            }
            base.Dispose();
        }

        public override void Execute()
        {
            if (shadowPrefab != null)
            {
                shadowPrefabInstance = MonoBehaviour.Instantiate<GameObject>(shadowPrefab);
                // Parented to the vehicle itself, so the shadow follows the vehicle's position and
                // rotation, offset by the prefab root's local pose.
                shadowPrefabInstance.transform.parent = EntityTarget.MyTransform;
                shadowPrefabInstance.transform.localPosition = shadowPrefab.transform.localPosition;
                shadowPrefabInstance.transform.localRotation = shadowPrefab.transform.localRotation;                
            }
            base.Execute();
        }

        public override void ExecuteFixedTimeUpdate()
        {

        }

        public override bool LoadElements()
        {
            bool canLoad = false;
            if (string.IsNullOrEmpty(PrefabPath))
            {
                Quavarel.LogError("Prefab for the shadow is empty");
            }
            else
            {
                shadowPrefab = (GameObject)Resources.Load(PrefabPath);
                canLoad = (shadowPrefab != null);

                // These subscriptions are made whenever the path is non-empty, even when the load
                // itself returns null.
                EntityTarget.ActionProcessor.ActionObjectEventAggregator.GetEvent<VehicleCrashedEvent>().Subscribe(DestroyVehicle);
                EntityTarget.ActionProcessor.ActionObjectEventAggregator.GetEvent<VehicleRestoreCrashEvent>().Subscribe(RestoreVehicle);
            }

            if (!canLoad)
            {
                Quavarel.LogError(string.Format("No prefab found at {0}", PrefabPath));
            }

            return canLoad && base.LoadElements();
        }
        #endregion
        #region Private Methods

        /// <summary>
        /// On a crash the shadow is hidden but kept, so RestoreVehicle can show it again.
        /// </summary>
        private void DestroyVehicle(CrashDetail crashDetail)
        {
            if (shadowPrefabInstance != null)
            {
                shadowPrefabInstance.SetActive(false);                
            }
        }

        /// <summary>
        /// The invincibility flag is ignored; any restore shows the shadow again.
        /// </summary>
        private void RestoreVehicle(bool isInvincible)
        {
            if (shadowPrefabInstance != null)
            {
                shadowPrefabInstance.SetActive(true);
            }
        }
        #endregion
    }
}
