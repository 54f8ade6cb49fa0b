using UnityEngine;

namespace QuaraVio.Core.Vehicles.VehicleEngine
{
    /// <summary>
    /// A simulated vehicle engine with an automatic gearbox. Each frame UpdateEngine takes the
    /// throttle (0..1), moves the RPM (a fraction of the top RPM, 0..1) towards the throttle,
    /// shifts gears by RPM and vehicle speed, and gives the torque of the engaged gear. After a
    /// shift the clutch is out for ClutchDelay seconds and the engine gives no torque.
    /// </summary>
    public class Engine
    {
        private float currentRPM;
        private float rpmVelocity;
        private float clutchReleaseTime;

        public Engine()
        {
            Gearbox = new Gearbox();
        }

        public Gearbox Gearbox { get; private set; }

        /// <summary>
        /// Seconds the clutch stays out after a gear shift.
        /// </summary>
        public float ClutchDelay { get; set; }

        /// <summary>
        /// The time the RPM takes to fall without throttle or with the clutch out.
        /// </summary>
        public float DeceleationRPMDamp { get; set; }

        /// <summary>
        /// The speed of the vehicle, which the gear shifts are decided on.
        /// </summary>
        public float VehicleSpeed { get; set; }

        /// <summary>
        /// Turbo: the RPM climbs twice as fast.
        /// </summary>
        public bool RPMBoost { get; set; }

        /// <summary>
        /// The vehicle goes faster than it may: the engine is held at the limiter, at full RPM and
        /// without torque.
        /// </summary>
        public bool RPMOverBoost { get; set; }

        public float CurrentRPM
        {
            get { return currentRPM; }
        }

        /// <summary>
        /// True while the clutch is out after a shift.
        /// </summary>
        private bool ClutchEngaged
        {
            get { return Time.time < clutchReleaseTime; }
        }

        /// <summary>
        /// Runs the engine for this frame and returns the torque it gives.
        /// </summary>
        public float UpdateEngine(float throttle)
        {
            throttle = Mathf.Clamp01(throttle);
            float torque = 0f;
            EngineGear gear = Gearbox.Gear;

            if (gear == null)
            {
                currentRPM = Mathf.SmoothDamp(currentRPM, 0f, ref rpmVelocity, DampTime(DeceleationRPMDamp));
                return torque;
            }

            if (RPMOverBoost && throttle > 0f)
            {
                currentRPM = 1f;
                rpmVelocity = 0f;
                return torque;
            }

            if (ClutchEngaged || throttle <= 0f)
            {
                currentRPM = Mathf.SmoothDamp(currentRPM, 0f, ref rpmVelocity, DampTime(DeceleationRPMDamp));
            }
            else
            {
                float rpmTime = RPMBoost ? gear.RpmTime * 0.5f : gear.RpmTime;
                currentRPM = Mathf.SmoothDamp(currentRPM, throttle, ref rpmVelocity, DampTime(rpmTime));
                torque = gear.Torque * throttle;
            }

            if (!ClutchEngaged)
            {
                ShiftGear(throttle);
            }

            return torque;
        }

        /// <summary>
        /// Stops the engine: no RPM, the first driving gear engaged and the clutch in.
        /// </summary>
        public void Reset()
        {
            currentRPM = 0f;
            rpmVelocity = 0f;
            clutchReleaseTime = 0f;
            Gearbox.CurrentGear = Gearbox.FirstDrivingGear;
        }

        /// <summary>
        /// Shifts up when the RPM reaches the gear's up shift RPM and the vehicle its up shift
        /// speed; shifts down when the vehicle is slower than the gear's down shift speed. The RPM
        /// continues from the new gear's down shift RPM after an up shift and from its up shift
        /// RPM after a down shift.
        /// </summary>
        private void ShiftGear(float throttle)
        {
            EngineGear gear = Gearbox.Gear;
            int lastGear = Gearbox.Gears.Length - 1;

            if (throttle > 0f && Gearbox.CurrentGear < lastGear && currentRPM >= gear.UpShiftRPM && VehicleSpeed >= gear.UpShiftSpeed)
            {
                Gearbox.CurrentGear++;
                currentRPM = Mathf.Min(currentRPM, Gearbox.Gear.DownShiftRPM);
                StartClutch();
            }
            else if (Gearbox.CurrentGear > Gearbox.FirstDrivingGear && VehicleSpeed < gear.DownShiftSpeed)
            {
                Gearbox.CurrentGear--;
                currentRPM = Mathf.Max(currentRPM, Gearbox.Gear.UpShiftRPM);
                StartClutch();
            }
        }

        private void StartClutch()
        {
            rpmVelocity = 0f;
            clutchReleaseTime = Time.time + ClutchDelay;
        }

        /// <summary>
        /// SmoothDamp needs a positive time; an unset one changes the RPM almost at once.
        /// </summary>
        private static float DampTime(float time)
        {
            return Mathf.Max(time, 0.0001f);
        }
    }
}
