/*
 * Places a guide projector next to the vehicle and hides it while the vehicle is crashed.
 * LoadElements loads the prefab from Resources at PrefabPath and subscribes crash and restore
 * handlers on the vehicle's own aggregator. Execute instantiates the prefab under the vehicle's
 * parent, copies the prefab's local pose and hands the vehicle object to any
 * FollowVehicleTrackComponent on the instance. Dispose unsubscribes, then deactivates and destroys
 * the instance.
 */
using System;
using QuaraVio.ActionProcessing;
using QuaraVio.Core;
using QuaraVio.NitroChimpWTCore.Controllers;
using QuaraVio.NitroChimpWTCore.Events;
using QuaraVio.NitroChimpWTCore.Interfaces;
using QuaraVio.NitroChimpWTCore.Model;
using UnityEngine;

namespace QuaraVio.NitroChimpWTCore.ComponentAction.Movement
{
    public class AddPlayerGuide : EntityActionFixedTimeAction<IActionObjectMovement>
    {
        #region Fields

        /// <summary>
        /// Asset loaded from Resources. It serves only as the template for Instantiate and is never
        /// placed in the scene itself.
        /// </summary>
        private GameObject shadowPrefab;
        private GameObject guidePrefabInstance;               
        #endregion
        #region Constructors

        public AddPlayerGuide()
        {
            // Default path. It can be changed after construction, because it is read only in
            // LoadElements.
            PrefabPath = "Bikes/PlayerGuideProjector_Bike_v1_PREF";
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
                if (guidePrefabInstance != null)
                {
                    // Deactivating first hides the guide at once, since Unity's Destroy takes
                    // effect only at the end of the frame.
                    guidePrefabInstance.gameObject.SetActive(false);
                    MonoBehaviour.Destroy(guidePrefabInstance.gameObject);
                    guidePrefabInstance = null;
                }
            }
            base.Dispose();
        }

        public override bool LoadElements()
        {
            bool canLoad = false;
            if (string.IsNullOrEmpty(PrefabPath))
            {
                Quavarel.LogError("Prefab for the guide is empty");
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

        public override void ExecuteFixedTimeUpdate()
        {

        }

        public override void Execute()
        {
            if (shadowPrefab != null)
            {
                guidePrefabInstance = MonoBehaviour.Instantiate(shadowPrefab);

                Transform shadowPrefabTransform = shadowPrefab.GetComponent<Transform>();
                Transform guideInstanceTransform = guidePrefabInstance.GetComponent<Transform>();

                if (shadowPrefabTransform != null && guideInstanceTransform != null)
                {
                    // Parenting to the vehicle's parent, not the vehicle, means the guide does not
                    // take on the vehicle's own position and rotation. The vehicle is instead
                    // passed to FollowVehicleTrackComponent below.
                    guideInstanceTransform.parent = EntityTarget.MyTransform.parent;
                    // The prefab root's local position and rotation become the instance's offsets
                    // under its new parent.
                    guideInstanceTransform.localPosition = shadowPrefabTransform.localPosition;
                    guideInstanceTransform.localRotation = shadowPrefabTransform.localRotation;
                }

                FollowVehicleTrackComponent vehicleTracking = guidePrefabInstance.GetComponent<FollowVehicleTrackComponent>();
                if (vehicleTracking != null)
                {
                    vehicleTracking.VehicleGameObject = EntityTarget.MyTransform.gameObject;
                }
            }
            
            base.Execute();
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// On a crash the instance is hidden but kept, so RestoreVehicle can show it again. The
        /// crash detail is not used.
        /// </summary>
        private void DestroyVehicle(CrashDetail crashDetail)
        {
            if (guidePrefabInstance != null)
            {               
                guidePrefabInstance.SetActive(false);
            }
        }

        /// <summary>
        /// The invincibility flag is ignored; any restore shows the guide again.
        /// </summary>
        private void RestoreVehicle(bool isInvincible)
        {          
            if (guidePrefabInstance != null)
            {
                guidePrefabInstance.SetActive(true);
            }
        }
        #endregion
    }
}
