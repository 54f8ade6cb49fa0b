using System;
using System.Collections.Generic;
using QuaraVio.NitroChimpWTCore.Interfaces;
using UnityEngine;

namespace QuaraVio.NitroChimpWTCore.Model
{
    /// <summary>
    /// The stats of a vehicle: its four upgradable parameters (speed, acceleration, handling and
    /// turbo, in that order) and the totals its fitted parts add.
    /// </summary>
    [Serializable]
    public class VehiclePartsManager : IVehicleStat
    {
        private const int SPEED_INDEX = 0;
        private const int ACCELERATION_INDEX = 1;
        private const int HANDLING_INDEX = 2;
        private const int TURBO_INDEX = 3;

        [SerializeField]
        private VehicleParameter[] vehicleParameters;

        private List<VehiclePart> parts = new List<VehiclePart>();

        private float totalBoostSpeedIncreaseAdd;
        private float totalGripAdd;
        private float totalHandlingAdd;
        private float totalMaxSpeed;

        #region IVehicleStat

        /// <summary>
        /// The boost speed the parts add, as a fraction of the speed.
        /// </summary>
        public float TotalBoostSpeedIncreaseAdd
        {
            get { return totalBoostSpeedIncreaseAdd; }
            set { totalBoostSpeedIncreaseAdd = value; }
        }

        /// <summary>
        /// The boost speed add in whole percent, rounded: 0.125 gives 13.
        /// </summary>
        public float TotalBoostSpeedIncreaseAddPercent
        {
            get { return Mathf.Round(TotalBoostSpeedIncreaseAddPercentFloat); }
        }

        /// <summary>
        /// The boost speed add in percent: 0.125 gives 12.5.
        /// </summary>
        public float TotalBoostSpeedIncreaseAddPercentFloat
        {
            get { return totalBoostSpeedIncreaseAdd * 100f; }
        }

        public float TotalGripAdd
        {
            get { return totalGripAdd; }
        }

        public float TotalHandlingAdd
        {
            get { return totalHandlingAdd; }
        }

        /// <summary>
        /// The top speed the parts add: the top gear of each part's gear adds.
        /// </summary>
        public float TotalMaxSpeed
        {
            get { return totalMaxSpeed; }
        }

        public VehicleParameter[] VehicleParameters
        {
            get { return vehicleParameters; }
            set { vehicleParameters = value; }
        }

        public VehicleParameter SpeedParameter
        {
            get { return GetParameter(SPEED_INDEX); }
        }

        public VehicleParameter AccelerationParameter
        {
            get { return GetParameter(ACCELERATION_INDEX); }
        }

        public VehicleParameter HandlingParameter
        {
            get { return GetParameter(HANDLING_INDEX); }
        }

        public VehicleParameter TurboParameter
        {
            get { return GetParameter(TURBO_INDEX); }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Fits one more part and adds it to the totals.
        /// </summary>
        public void AddPart(VehiclePart part)
        {
            if (part != null)
            {
                parts.Add(part);
                RecalculateTotals();
            }
        }

        /// <summary>
        /// Takes the given parts as the fitted ones and computes the totals from them.
        /// </summary>
        public void RecalculateTotals(VehiclePart[] vehicleParts)
        {
            parts.Clear();

            if (vehicleParts != null)
            {
                for (int i = 0; i < vehicleParts.Length; i++)
                {
                    if (vehicleParts[i] != null)
                    {
                        parts.Add(vehicleParts[i]);
                    }
                }
            }

            RecalculateTotals();
        }

        /// <summary>
        /// Removes every part; all totals become 0. The parameters stay.
        /// </summary>
        public void Clear()
        {
            parts.Clear();
            RecalculateTotals();
        }

        #endregion

        #region Private methods

        private VehicleParameter GetParameter(int index)
        {
            VehicleParameter parameter = null;

            if (vehicleParameters != null && index < vehicleParameters.Length)
            {
                parameter = vehicleParameters[index];
            }

            return parameter;
        }

        private void RecalculateTotals()
        {
            totalBoostSpeedIncreaseAdd = 0f;
            totalGripAdd = 0f;
            totalHandlingAdd = 0f;
            totalMaxSpeed = 0f;

            for (int i = 0; i < parts.Count; i++)
            {
                VehiclePart part = parts[i];

                totalBoostSpeedIncreaseAdd += part.BoostSpeedIncrease;
                totalGripAdd += part.Grip;
                totalHandlingAdd += part.Handling;

                VehicleGear[] gearAdd = part.GearAdd;

                if (gearAdd != null && gearAdd.Length > 0 && gearAdd[gearAdd.Length - 1] != null)
                {
                    totalMaxSpeed += gearAdd[gearAdd.Length - 1].MaxSpeed;
                }
            }
        }

        #endregion
    }
}
