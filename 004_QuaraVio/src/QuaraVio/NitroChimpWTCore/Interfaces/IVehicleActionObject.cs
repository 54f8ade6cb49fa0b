/*
 * Contract for a racing vehicle, layered on movement and race-start powerup interfaces. It gathers
 * driving state (gear, RPM, angles, grounding), power state (turbo, chilli, shield, enhancements)
 * and race bookkeeping (distance, coins, lanes, rubber banding). It also exposes the Unity
 * rigidbody, collider and config behind the vehicle. The commands at the end drive acceleration,
 * braking, boosting, resets and enhancement toggles.
 */
using QuaraVio.ActionProcessing;
using QuaraVio.Core.Interfaces;
using QuaraVio.Core.SubActions;
using QuaraVio.NitroChimpWTCore.ComponentAction.Movement;
using QuaraVio.NitroChimpWTCore.Controllers;
using QuaraVio.NitroChimpWTCore.Model;
using UnityEngine;

namespace QuaraVio.NitroChimpWTCore.Interfaces
{
    public interface IVehicleActionObject : IActionObjectMovement, IActionObjectWithRaceStartPowerupManager
    {
        /// <summary>
        /// Index into the shared vehicle array, settable from outside.
        /// </summary>
        int IndexInVehicleArray { get; set; }
        int VehicleCylindersCategory { get; set; }
        float ParamModifier { get; set; }
        float Acceleration { get; set; }

        bool AlternateBoost { get; }

        /// <summary>
        /// Ground, body, mesh, steering and lean angles are exposed separately, and each one is
        /// writable.
        /// </summary>
        float AngleGround { get; set; }
        float AngleVehicle { get; set; }
        float AngleMotoMesh { get; set; }
        float SteerAngle { get; set; }
        float LeanAngle { get; set; }

        /// <summary>
        /// Wheel contact: the front and back flags are writable, while BothWheelsGrounded is
        /// read-only.
        /// </summary>
        bool BackWheelGrounded { get; set; }

        BikeParams BikeParams { get; }

        MotorcycleIKTargets MotoIKtargets { get; }

        bool BothWheelsGrounded { get; }

        IAnimationWithRagdollEntity Character { get; set; }

        ICharacterDefinition CharacterDefinition { get; set; }

        /// <summary>
        /// Chilli turbo has its own timer, separate from TurboTimer and MaxTurboTimer below.
        /// </summary>
        float ChilliTurboTimer { get; set; }
        float MaxSpeedTimer { get; }

        int CurrentGear { get; set; }
        float CurrentRPM { get; set; }

        float DistanceToGround { get; set; }

        RaycastHit GroundHitInfo { get; set; }

        bool EnableTurbo { get; set; }

        float BoostingTime { get; }

        float PickedUpCoinMultiplier { get; set; }

        bool FrontWheelGrounded { get; set; }

        float GravityMultiplier { get; }

        bool GroundDetected { get; set; }

        /// <summary>
        /// Power and hazard state flags; in this block only IsChilliTurboOn is read-only.
        /// </summary>
        bool IsChilliTurboOn { get; }
        bool IsSuperChillOn { get; set; }
        bool IsFalling { get; set; }
        bool IsFallingHard { get; set; }
        bool IsInvulnerable { get; set; }
        bool IsShielded { get; set; }
        bool IsLinked { get; set; }
        bool IsPlayer { get; set; }

        /// <summary>
        /// OnBumpCooldown is read-only, while the oil, drafting and missile-alert flags below are
        /// writable.
        /// </summary>
        bool OnBumpCooldown { get; }
        bool IsOiled { get; set; }
        bool IsDrafting { get; set; }
        bool AlertMissile { get; set; }

        bool IsDoingWheelie { get; set; }

        bool IsRacing { get; }

        bool IsHitSucces { get; set; }
        bool IsBatHit { get; set; }

        IVehicleActionObject CharacterTarget { get; set; }

        bool SmoothRotation { get; set; }
        float BumpWeakness { get; set; }

        /// <summary>
        /// Gutter-lane flags, one per side, both read-only.
        /// </summary>
        bool IsOnGutterLaneRight { get; }
        bool IsOnGutterLaneLeft { get; }

        bool IsTurboOn { get; }

        int Layer { get; }
        float MaxSpeed { get; }
        float MaxTurboTimer { get; }

        VehiclePartsManager MotoParts { get; }
        Rigidbody MyRigidbody { get; }

        /// <summary>
        /// TurboTimer is writable, but TurboTimerPercentage is read-only.
        /// </summary>
        float SpeedModifier { get; set; }
        float TurboTimer { get; set; }
        float TurboTimerPercentage { get; }

        int PickedUpCoins { get; set; }

        bool UnlimitedSpeed { get; set; }

        Collider VehicleCollider { get; }

        IVehicleConfig VehicleConfig { get; }

        bool RubberBandingFront { get; set; }
        bool RubberBandingBack { get; set; }

        float RunningDistance { get; set; }

        float DistanceToPlayer { get; set; }

        float PivotToGroundDistance { get; set; }

        int LaneChangeDirection { get; set; }

        ChangeLaneAction ChangeLaneComponent { get; set; }

        QuaraVio.NitroChimpWTCore.ComponentAction.PickupActions.ShieldAction ShieldComponent { get; set; }

        Vector3 MovementDelta { get; }

        Character DriverCharacter { get; }

        float StartPositionDistanceOffset { get; }

        bool UseCustomEngineConfig { get; set; }

        Vector3 LastGroundedPosition { get; set; }

        /// <summary>
        /// Four read-only modifiers, one for each VehicleParameterType member other than None.
        /// </summary>
        float SpeedParameterModifier { get; }

        float AccelerationParameterModifier { get; }

        float HandlingParameterModifier { get; }

        float TurboParameterModifier { get; }

        /// <summary>
        /// Read-only enhancement flags, matched by the two Toggle methods at the end.
        /// </summary>
        bool ShieldEnhancementActive { get; }
        bool SpeedEnhacementActive { get; }

        /// <summary>
        /// Driving commands; ApplyBrake takes a brake torque and AddRespawnForce a time value.
        /// </summary>
        void Accelerate();
        void AddRespawnForce(float time);
        void ApplyBrake(float brakeTorque);
        void CalculateCaps(TrackParametersCap caps);
        void Deaccelerate();
        void EnableBoost();
        /// <summary>
        /// Same signature as Unity's Object.GetInstanceID, so a MonoBehaviour implementer satisfies
        /// it without extra code.
        /// </summary>
        int GetInstanceID();
        void ResetVehicle();
        void RestoreVehicle();

        void ToggleShieldEnhancement(bool value);
        void ToggleSpeedEnhancement(bool value);
    }
}
