/*
 * Repeatedly fires a configured pickup sub-action on its vehicle while the vehicle is racing. The
 * pickup type starts as None and is changed through ChangePickupItemGeneratorEvent on the
 * vehicle's action aggregator. Each seconds-based update then publishes a SubActionFiredEvent
 * carrying the type's numeric value, the effect time and the auto-activate flag. For the track's
 * player vehicle only, it also publishes a surprise-box event for display.
 */
using QuaraVio.ActionProcessing;
using QuaraVio.Core;
using QuaraVio.Core.SubActions;
using QuaraVio.NitroChimpWTCore;
using QuaraVio.NitroChimpWTCore.Controllers;
using QuaraVio.NitroChimpWTCore.Events;
using QuaraVio.NitroChimpWTCore.Interfaces;
using UnityEngine;

namespace QuaraVio.NitroChimpWTCore
{
    /// <summary>
    /// Pickup item generator for the cross racing gama.
    /// </summary>
    public class PickupItemGeneratorAction : EntityActionSecondsTimeAction<IVehicleActionObject>
    {
        #region Constructors

        public PickupItemGeneratorAction()
        {
            // The defaults give a 0.5 second wait once loaded, a 5 second effect time and no
            // pickup type, so updates do nothing until a type is assigned.
            this.GenerationTime = 0.5f;
            this.EffectTime = 5f;
            this.PickupType = PickupEffectType.None;
        }

        #endregion

        #region Properties

        public bool AutoActivate { get; set; }
        public float EffectTime { get; set; }
        public float GenerationTime { get; set; }

        public override bool IsDisposable
        {
            get
            {
                return true;
            }
        }
        public PickupEffectType PickupType { get; set; }

        /// <summary>
        /// Get the current active track controller to be used by the action, or null if not valid.
        /// </summary>
        public TrackController TrackController
        {
            get
            {
                // The cached controller is resolved again whenever it is missing or has been
                // disposed.
                if (trackController == null
                    || (trackController != null && trackController.IsDisposed))
                {
                    if (Quavarel.CanResolve<TrackController>())
                    {
                        trackController = Quavarel.Resolve<TrackController>();
                        // A freshly resolved controller that is already disposed is discarded, so
                        // callers get null rather than a disposed instance.
                        if (trackController != null && trackController.IsDisposed)
                        {
                            trackController = null;
                        }
                    }
                    else
                    {
                        trackController = null;
                    }
                }

                return trackController;
            }
        }
        #endregion

        #region Fields

        private TrackController trackController;

        #endregion

        #region Methods

        /// <summary>
        /// Perform action clean up.
        /// </summary>
        public override void Dispose()
        {
            if (!this.Disposed)
            {
                // Unsubscribing once, behind the Disposed guard, pairs with the subscription made
                // in LoadElements.
                this.EntityTarget.ActionProcessor.ActionObjectEventAggregator.GetEvent<ChangePickupItemGeneratorEvent>().Unsubscribe(ChangePickupItemEvent);
                trackController = null;
            }

            base.Dispose();
        }

        /// <summary>
        /// Load the action elements.
        /// </summary>
        public override bool LoadElements()
        {
            // Base loading runs first, and WaitTime is then copied from GenerationTime.
            // GenerationTime must therefore be set before loading, and later changes to it are not
            // picked up.
            var onLoadFlag = base.LoadElements();
            
            // Set the generation time to be used by the action.
            this.WaitTime = this.GenerationTime;

            // The subscription is made whether or not base loading succeeded.
            this.EntityTarget.ActionProcessor.ActionObjectEventAggregator.GetEvent<ChangePickupItemGeneratorEvent>().Subscribe(ChangePickupItemEvent);

            return onLoadFlag;
        }

        #endregion

        #region Methods

        private void ChangePickupItemEvent(PickupEffectType newPickupItemType)
        {
            this.PickupType = newPickupItemType;
        }

        /// <summary>
        /// Perform second action update logic.
        /// </summary>
        protected override void ExecuteSecondUpdate()
        {
            // Nothing is fired while the vehicle is not racing or the type is None.
            if (this.EntityTarget.IsRacing)
            {
                if (this.PickupType != PickupEffectType.None)
                {
                    // Send event to display surprised box.
                    if (this.TrackController != null
                        && ReferenceEquals(this.EntityTarget, this.TrackController.PlayerVehicle))
                    {
                        // The ReferenceEquals check limits the display to the exact player vehicle
                        // instance, and the enum's integer value is reused as the item index, so a
                        // type with value 3 shows item 3.
                        var pickupBoxEventArgument = new PickupDetailArguments() { ItemIndex = (int)this.PickupType, ShowRoullette = false };
                        Quavarel.EventAggregator.GetEvent<SurpriseBoxPickedEvent>().Publish(pickupBoxEventArgument);
                    }

                    // The same integer becomes the sub-action id, and this fires again on every
                    // update for as long as the type stays set.
                    var eventArgument = new SubActionFiredArgument()
                                            {
                                                SubActionTime = EffectTime,
                                                SubActionId = (int)PickupType,
                                                AutoActivate = AutoActivate
                                            };

                    // Update effect on the action object.
                    this.EntityTarget.ActionProcessor.ActionObjectEventAggregator.GetEvent<SubActionFiredEvent>().Publish(eventArgument);
                }
            }
        }

        #endregion
    }
}
