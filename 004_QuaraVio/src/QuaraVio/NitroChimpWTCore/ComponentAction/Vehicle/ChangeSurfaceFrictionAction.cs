using QuaraVio.ActionProcessing;
using QuaraVio.Core;
using QuaraVio.NitroChimpWTCore.Events;
using QuaraVio.NitroChimpWTCore.Model;
using QuaraVio.NitroChimpWTCore.Controllers;
using System;
using UnityEngine;

namespace QuaraVio.NitroChimpWTCore.ComponentAction.Vehicle
{
    /// <summary>
    /// Change surface friction action.
    /// </summary>
    public class ChangeSurfaceFrictionAction : GroundDetectorAction
    {
        public bool UpdateLiveFriction { get; set; }

        public float ForwardFriction { get; set; }

        public float SidewaysFriction { get; set; }

        public SurfaceType CurrentSurface { get; set; }

        public SurfaceType PreviousSurface { get; set; }
        
        public SurfaceType SurfaceCrashed { get; set; }

        public SurfaceType DefaultSurface { get; set; }

        public SwitchSurfaceArguments CurrentSurfaceArguments { get; set; }

        /// <summary>
        /// Runs every frame. Live friction is pushed only while UpdateLiveFriction is set; surface
        /// braking runs only after at least one surface switch has stored its arguments.
        /// </summary>
        public override void ExecuteFrameUpdate()
        {
            if (this.UpdateLiveFriction)
            {
                this.UpdateFriction(this.ForwardFriction, this.SidewaysFriction);
            }
            
            if (this.CurrentSurfaceArguments != null)
            {
                // Surface braking needs all three: a speed-capped vehicle, braking enabled on the
                // last surface arguments, and speed above that surface's target. In every other
                // case the brake is released to 0 each frame so no torque from an earlier frame is
                // left on.
                if (!this.EntityTarget.UnlimitedSpeed
                    && this.CurrentSurfaceArguments.EnableSurfaceBreaking
                    && this.EntityTarget.CurrentSpeed > this.CurrentSurfaceArguments.TargetSpeed)
                {
                    // Braking grows with speed. Example: at speed 15 of max 30 the ratio is 0.5,
                    // giving the midpoint of BreakTorqueMin and BreakTorqueMax before the
                    // multiplier. Mathf.Lerp clamps the ratio to 0..1, so speeds above MaxSpeed
                    // brake at BreakTorqueMax.
                    float speedRatio = this.EntityTarget.CurrentSpeed / this.EntityTarget.MaxSpeed;
                    float breakTorqueValue = Mathf.Lerp(this.CurrentSurfaceArguments.BreakTorqueMin, this.CurrentSurfaceArguments.BreakTorqueMax, speedRatio);                
                    this.EntityTarget.ApplyBrake(breakTorqueValue * this.CurrentSurfaceArguments.BreakTorqueMultiplier);
                }
                else
                {
                    this.EntityTarget.ApplyBrake(0f);
                }
            }
        }

        /// <summary>
        /// These starting stiffness values apply only until the first surface event adjusts the
        /// wheels.
        /// </summary>
        public override bool LoadElements()
        {
            
            // Start out with the CONFIG DEFAULT vehicle friction, later on when a vehicle moves on top a track surface, we re-adjust the friction
            this.ForwardFriction = 0.3f;
            this.SidewaysFriction = 0.022f;

            // These three subscriptions are paired with the unsubscriptions in Dispose; add or
            // remove them together.
            this.EntityTarget.ActionProcessor.ActionObjectEventAggregator
                .GetEvent<VehicleCrashedEvent>().Subscribe(this.DestroyVehicle);

            this.EntityTarget.ActionProcessor.ActionObjectEventAggregator
                .GetEvent<VehicleRestoreCrashEvent>().Subscribe(this.RestoreVehicle);
            
            this.EntityTarget.ActionProcessor.ActionObjectEventAggregator
                .GetEvent<SwitchSurface>().Subscribe(this.SurfaceSwitch);

            return base.LoadElements();
        }

        public override void Dispose()
        {
            // The Disposed guard stops a second Dispose from unsubscribing twice.
            if (!this.Disposed)
            {
                this.EntityTarget.ActionProcessor.ActionObjectEventAggregator
                    .GetEvent<VehicleCrashedEvent>().Unsubscribe(this.DestroyVehicle);

                this.EntityTarget.ActionProcessor.ActionObjectEventAggregator
                    .GetEvent<VehicleRestoreCrashEvent>().Unsubscribe(this.RestoreVehicle);

                this.EntityTarget.ActionProcessor.ActionObjectEventAggregator
                    .GetEvent<SwitchSurface>().Unsubscribe(this.SurfaceSwitch);
            }

            base.Dispose();
        }
        
        /// <summary>
        /// Remembers the crash surface so it can be restored later. CurrentSurface becomes None,
        /// which matches no switch case and so takes the default friction values.
        /// </summary>
        private void DestroyVehicle(CrashDetail crashDetail)
        {
            this.SurfaceCrashed = this.CurrentSurface;
            this.CurrentSurface = SurfaceType.None;
            this.AdjustFriction(this.CurrentSurface);
        }

        /// <summary>
        /// Restores Vehicle after Crashes.
        /// </summary>
        /// <param name="isInvincible">TRUE the vehicle is back to normal if FALSE, the vehicle crashes.</param>
        private void RestoreVehicle(bool isInvincible)
        {
            // Only the surface is restored; wheel friction is not reapplied here and stays as set
            // until the next surface switch.
            this.CurrentSurface = this.SurfaceCrashed;
        }
        
        /// <summary>
        /// Switch the vehicle friction for different surfaces.
        /// </summary>
        /// <param name="e">Switch surface arguments.</param>
        private void SurfaceSwitch(SwitchSurfaceArguments e)
        {
            // A null argument still reapplies friction for the current surface, without changing
            // any stored state.
            if (e != null)
            {
                SurfaceType surface = e.Surface;
                this.CurrentSurfaceArguments = e;
                
                if (e.IsDefaultSurface)
                {
                    this.DefaultSurface = surface;
                }
                
                // Leaving a surface always returns the vehicle to the default surface, not to the
                // one it came from.
                if (e.IsOnExit)
                {
                    this.PreviousSurface = this.CurrentSurface;
                    
                    // When a vehicle enters a surface and crashes before dropping live to the ground, we have to set the restore surface for that one as well
                    this.SurfaceCrashed = this.DefaultSurface;
                    
                    // Reset current surface to default
                    this.CurrentSurface = this.DefaultSurface;
                }
                else
                {
                    this.PreviousSurface = this.CurrentSurface;

                    // When a vehicle enters a surface and crashes before dropping live to the ground, we have to set the restore surface for that one as well
                    this.SurfaceCrashed = surface;
                    
                    // Set new surface to current
                    this.CurrentSurface = surface;
                }
            }
            
            this.AdjustFriction(this.CurrentSurface);
        }
        
        /// <summary>
        /// Adjust vehicle friction based on the SurfaceType.
        /// </summary>
        /// <param name="surface">The surface CurrentSurface to change the wheel friction.</param>
        private void AdjustFriction(SurfaceType surface)
        {
            // Both wheel colliders are required. Without them nothing changes, including the
            // braking flag below.
            if (this.BackWheelCollider != null && this.FrontWheelCollider != null)
            {
                float newForwardFriction = 0.3f;
                float newSidewaysFriction = 0.04f;
                if (this.CurrentSurfaceArguments != null)
                {
                    // Every adjustment turns braking off on the stored arguments object. That is
                    // the same instance the last switch event passed in, so the change is seen by
                    // ExecuteFrameUpdate.
                    this.CurrentSurfaceArguments.EnableSurfaceBreaking = false;
                }
                
                // None and any surface not listed keep the asphalt-like defaults set above.
                switch (surface)
                {
                    case SurfaceType.Asphalt:
                        newForwardFriction = 0.3f;
                        newSidewaysFriction = 0.04f;           
                        break;
                    case SurfaceType.Dirt:
                        newForwardFriction = 0.25f;
                        newSidewaysFriction = 0.022f;
                        break;
                    case SurfaceType.Mud:
                        newForwardFriction = 1e-05f;
                        newSidewaysFriction = 0.1f;
                        break;
                    case SurfaceType.Snow:
                        newForwardFriction = 0.18f;
                        newSidewaysFriction = 0.018f;
                        break;
                }
                
                this.UpdateFriction(newForwardFriction, newSidewaysFriction);
            }
        }

        /// <summary>
        /// Updates the friction for the front and back wheels.
        /// </summary>
        /// <param name="forwardFriction">Forward friction.</param>
        /// <param name="sidewaysFriction">Sideways friction.</param>
        private void UpdateFriction(float forwardFriction, float sidewaysFriction)
        {
            // Set new front friction
            WheelFrictionCurve temporaryFrontForwardFriction = this.FrontWheelCollider.forwardFriction;
            // WheelFrictionCurve is a struct, so the curve is copied, edited and assigned back.
            // Editing the collider's property directly would not reach the wheel.
            temporaryFrontForwardFriction.stiffness = forwardFriction;
            WheelFrictionCurve temporaryFrontSidewaysFriction = this.FrontWheelCollider.sidewaysFriction;
            temporaryFrontSidewaysFriction.stiffness = sidewaysFriction;
            this.FrontWheelCollider.forwardFriction = temporaryFrontForwardFriction;
            this.FrontWheelCollider.sidewaysFriction = temporaryFrontSidewaysFriction;

            // Set new back friction
            WheelFrictionCurve temporaryBackForwardFriction = this.BackWheelCollider.forwardFriction;
            // The back wheel gets the same stiffness as the front, so both axles always match.
            temporaryBackForwardFriction.stiffness = forwardFriction;
            WheelFrictionCurve temporaryBackSidewaysFriction = this.BackWheelCollider.sidewaysFriction;
            temporaryBackSidewaysFriction.stiffness = sidewaysFriction;
            this.BackWheelCollider.forwardFriction = temporaryBackForwardFriction;
            this.BackWheelCollider.sidewaysFriction = temporaryBackSidewaysFriction;
        }
    }
}
