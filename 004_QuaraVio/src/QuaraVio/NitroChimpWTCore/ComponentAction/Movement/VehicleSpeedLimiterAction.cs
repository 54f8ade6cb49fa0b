/*
 * Caps a vehicle's speed on every frame update. When the vehicle isn't flagged for unlimited speed
 * and at least one wheel is grounded, speed above MaxSpeed is eased back toward it over several
 * frames, with interpolateTimer carrying the progress from one frame to the next. A separate hard
 * cap at MAX_MAX_SPEED applies whether or not the vehicle is grounded or unlimited.
 */
using QuaraVio.ActionProcessing;
using QuaraVio.Core;
using QuaraVio.Core.Animations;
using QuaraVio.NitroChimpWTCore.Interfaces;
using UnityEngine;

namespace QuaraVio.NitroChimpWTCore.ComponentAction.Movement
{
  public class VehicleSpeedLimiterAction : EntityActionFrameTimeAction<IVehicleActionObject>
  {
    private const float MAX_MAX_SPEED = 100f;
    private const float EXTRA_ALLOWED_MAX_SPEED = 25f;
    private const float EXTRA_ALLOWED_MAX_SPEED_MULTIPLIER = 0.3f;

      private float interpolateTimer = 0f;
      private float interpolateStart = 0;
      private float interpolateSpeed = 2f;

    public VehicleSpeedLimiterAction()
    {
    }

    public override bool IsDisposable
    {
      get { return true; }
    }

    private float MaxSpeed
    {
      get
      {
            // Base maximum plus 30%: a MaxSpeed of 50 gives 50 + 15 = 65.
            return EntityTarget.MaxSpeed + EntityTarget.MaxSpeed * EXTRA_ALLOWED_MAX_SPEED_MULTIPLIER;
      }
    }

    public override void ExecuteFrameUpdate()
    {
      if (!EntityTarget.UnlimitedSpeed)
      {
        //Limit the speed
        if (EntityTarget.FrontWheelGrounded || EntityTarget.BackWheelGrounded) //Only speed limit Grounded cars...
          LimitSpeed();
      }

      if (EntityTarget.RealCurrentSpeed > MAX_MAX_SPEED)
      {
        // The check reads RealCurrentSpeed but the clamp writes CurrentSpeed, keeping it within
        // -100 to 100.
        EntityTarget.CurrentSpeed = Mathf.Clamp(EntityTarget.CurrentSpeed,-100,MAX_MAX_SPEED);
      }
    }

    private void LimitSpeed()
    {
      if (EntityTarget.RealCurrentSpeed > MaxSpeed)
      {
        // A finished ease starts a new one from the speed the vehicle has now.
        if (interpolateTimer >= 1f)
        {
          interpolateTimer = 0f;
          interpolateStart = EntityTarget.CurrentSpeed;
        }
        else
        {
          // With interpolateSpeed 2, the timer goes from 0 to 1 in about half a second.
          interpolateTimer += Time.deltaTime*interpolateSpeed;
          interpolateTimer = Mathf.Clamp(interpolateTimer, 0, 1);
        }

        // The speed is clamped to 0 to 110% of MaxSpeed and is never set below interpolateStart.
        EntityTarget.CurrentSpeed = Interpolation.EaseOutQuad(Mathf.Max(interpolateStart, Mathf.Clamp(EntityTarget.CurrentSpeed, 0, MaxSpeed * 1.1f)), MaxSpeed, interpolateTimer);

      }
      else
      {
          // Parking the timer at 1 makes the next overspeed frame begin a new ease from the
          // current speed.
          interpolateTimer = 1;
      }
    }

  }
}
