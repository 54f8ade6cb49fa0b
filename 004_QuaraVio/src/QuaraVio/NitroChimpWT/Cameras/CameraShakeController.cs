/*
 * Shakes the camera object's rotation when a global camera-shake event arrives, then puts it back.
 * Awake records the starting local rotation and subscribes to the event. Each accepted event
 * starts a ShakeRotation animation and schedules StopShake on the shared timer for the end of the
 * event's duration. StopShake ends the animation and restores the saved rotation. Events whose
 * data is an integer apply only when it equals the player vehicle's instance id, and events with
 * null data apply unconditionally.
 */
using System;
using QuaraVio.Core.EventAggregator.Events;
using QuaraVio.Core;
using UnityEngine;
using QuaraVio.Core.EventAggregator;
using QuaraVio.NitroChimpWTCore.Controllers;

namespace QuaraVio.NitroChimpWT.Cameras
{
    [AddComponentMenu("NitroChimpWT/Camera/Shake controller")]
    public class CameraShakeController : BaseBehaviour
    {
        [SerializeField]
        private float shakeOscilations = 8f;

        /// <summary>
        /// Filled lazily by TrackController. A disposed instance is dropped and resolved again on
        /// the next access, and the property returns null when nothing can be resolved.
        /// </summary>
        private TrackController trackController;
        public TrackController TrackController
        {
            get
            {
                if (trackController == null || trackController != null && trackController.IsDisposed)
                {
                    if (Quavarel.CanResolve<TrackController>())
                    {
                        trackController = Quavarel.Resolve<TrackController>();
                        if (trackController == null || trackController.IsDisposed)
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

        private ShakeRotation shakeAnimation;

        /// <summary>
        /// Captured once in Awake. StopShake writes it back, so any other change made to the local
        /// rotation is replaced when a shake ends.
        /// </summary>
        private Quaternion savedRotation;

        private TimeEvent stopShakeTimeEvent;

        protected override void Awake() 
        {
            savedRotation = MyTransform.localRotation;
            Quavarel.EventAggregator.GetEvent<GameCameraShakeEvent>().Subscribe(CameraShakeEvent);
            base.Awake();
        }

        protected override void OnDestroy() 
        {
            // Skipped when already disposed. Otherwise it unsubscribes, drops the animation and
            // cancels any pending stop on the timer.
            if (!IsDisposed)
            {
                Quavarel.EventAggregator.GetEvent<GameCameraShakeEvent>().Unsubscribe(CameraShakeEvent);
                shakeAnimation = null;
                if (stopShakeTimeEvent != null)
                {
                    Quavarel.Timer.StopTimeEvent(stopShakeTimeEvent);
                    stopShakeTimeEvent = null;
                }
            }
            base.OnDestroy();
        }

        private void CameraShakeEvent(GameCameraShakeArguments arguments)
        {
            if (arguments != null)
            {
                // Data filter: an Int32 must match the player vehicle's instance id, any other
                // non-null value is ignored, and null shakes regardless of vehicle.
                if ((arguments.Data is Int32 && (Int32)arguments.Data == TrackController.PlayerVehicle.GetInstanceID()) ||
                    arguments.Data == null)
                {
                    // Abs keeps the scheduled stop delay non-negative. For EffectTime -0.5,
                    // StopShake is scheduled 0.5 later.
                    var shakeTime = Math.Abs(arguments.EffectTime);
                    shakeAnimation = ShakeRotation.Do(MyGameObject, arguments.EffectMagnitude, shakeOscilations, -shakeTime);
                    stopShakeTimeEvent = Quavarel.Timer.ScheduleTimeEvent(StopShake, shakeTime);
                }
            }
        }

        private void StopShake()
        {
            // Returns early for a disposed component, so a late timer callback leaves its
            // transform alone.
            if (IsDisposed)
                return;

            if (stopShakeTimeEvent != null)
            {
                stopShakeTimeEvent = null;
            }

            if (shakeAnimation != null)
            {
                shakeAnimation.Stop();
                shakeAnimation.End();
                shakeAnimation = null;
            }

            // Restores the rotation captured in Awake, which undoes whatever offset the shake left
            // behind.
            if (MyTransform != null)
            {
                MyTransform.localRotation = savedRotation;
            }
        }

        [ContextMenu("Small Shake")]
        private void TestSmallShake() 
        {
            // Editor context-menu helper that passes the soft-shake constants straight to the
            // handler, bypassing the event aggregator and leaving Data as constructed.
            var data = new GameCameraShakeArguments();
            data.EffectTime = GameCameraShakeEvent.SOFT_SHAKE_TIME;
            data.EffectMagnitude = GameCameraShakeEvent.SOFT_MAGNITUDE;
            CameraShakeEvent(data);
        }

        [ContextMenu("Hard Shake")]
        private void TestHardShake() 
        {
            // Same as TestSmallShake, but with the hard-shake constants.
            var data = new GameCameraShakeArguments();
            data.EffectTime = GameCameraShakeEvent.HARD_SHAKE_TIME;
            data.EffectMagnitude = GameCameraShakeEvent.HARD_MAGNITUDE;
            CameraShakeEvent(data);
        }

        
    }
}
