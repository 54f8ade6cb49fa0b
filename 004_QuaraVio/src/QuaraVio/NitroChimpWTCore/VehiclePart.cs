/*
 * Serializable data for one vehicle part: a boost speed increase kept in 0–1, per-gear VehicleGear
 * additions, grip, handling, a vehicle id and composite upgrades. Six parameter curves are reached
 * through named accessors over fixed indexes 0–5. The constructor creates an empty gear array and
 * a six-slot curve array, which every curve accessor relies on. VehicleStats builds a
 * VehiclePartsManager from this single part on first read and keeps it.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;
using QuaraVio.NitroChimpWTCore.Model;
using QuaraVio.NitroChimpWTCore.Interfaces;
using QuaraVio.Core.Util;

namespace QuaraVio.NitroChimpWTCore
{
    [Serializable]
    public class VehiclePart : BasePart
    {
        /**
         * Data fields
         * */
        [SerializeField]
        private float boostSpeedIncrease;
        [SerializeField]
        private VehicleGear[] gearAdd;
        [SerializeField]
        private SerializableAnimationCurve[] parameterCurveData;

        [SerializeField]
        private float grip;
        [SerializeField]
        private float handling;
        [SerializeField]
        private string vehicleId;

        [SerializeField]
        private VehicleCompositePartUpgrade[] partUpgrades;

        /// <summary>
        /// Private and without [SerializeField], so Unity does not serialize it; VehicleStats
        /// builds it on demand.
        /// </summary>
        private VehiclePartsManager vehicleStats;


        /**
         * Getters & setters
         * */
        public float BoostSpeedIncrease
        {
            get
            {
                return boostSpeedIncrease;
            }
            set
            {
                // Clamped, so 1.5 becomes 1 and -0.2 becomes 0.
                boostSpeedIncrease = Mathf.Clamp(value, 0, 1f);
            }
        }

        public VehicleGear[] GearAdd
        {
            get
            {
                return gearAdd;
            }
            set
            {
                gearAdd = value;
            }
        }

        public float Grip
        {
            get
            {
                return grip;
            }
            set
            {
                // Stored unclamped, unlike BoostSpeedIncrease.
                grip = value;
            }
        }

        public float Handling
        {
            get
            {
                return handling;
            }
            set
            {
                handling = value;
            }
        }

        public string VehicleId
        {
            get
            {
                return vehicleId;
            }
            set
            {
                vehicleId = value;
            }
        }

        /// <summary>
        /// 0 - MaxSpeed
        /// 1 - MinSpeed
        /// 2 - Torque
        /// 3 - RPMTime
        /// 4 - UpShiftRPM
        /// 5 - DownShiftRPM
        /// </summary>
        /// <value>The parameter curve data.</value>
        [XmlIgnore]
        public SerializableAnimationCurve[] ParameterCurveData
        {
            // [XmlIgnore] keeps this out of XML output, while Unity still serializes the backing
            // field through [SerializeField].
            get
            {
                return parameterCurveData;
            }
            set
            {
                parameterCurveData = value;
            }
        }

        public SerializableAnimationCurve MaxSpeedCurveData
        {
            get
            {
                // Slot 0 in the index list above; an assigned ParameterCurveData array shorter
                // than six makes this and the accessors below throw IndexOutOfRangeException.
                return ParameterCurveData[0];
            }
            set
            {
                if(ParameterCurveData[0] == null)
                {
                    ParameterCurveData[0] = new SerializableAnimationCurve();
                }

                ParameterCurveData[0] = value;
            }
        }

		public SerializableAnimationCurve MinSpeedCurveData
		{
			get
			{
                return ParameterCurveData[1];
			}
			set
			{
				

                if (ParameterCurveData[1] == null)
				{
                    ParameterCurveData[1] = new SerializableAnimationCurve();
				}

				ParameterCurveData[1] = value;
			}
		}

		public SerializableAnimationCurve TorqueCurveData
		{
			get
			{
                return ParameterCurveData[2];
			}
			set
			{
                if (ParameterCurveData[2] == null)
				{
                    ParameterCurveData[2] = new SerializableAnimationCurve();
				}

                ParameterCurveData[2] = value;
			}
		}

		public SerializableAnimationCurve RPMTimeCurveData
		{
			get
			{
                return ParameterCurveData[3];
			}
			set
			{
                if (ParameterCurveData[3] == null)
				{
                    ParameterCurveData[3] = new SerializableAnimationCurve();
				}

                ParameterCurveData[3] = value;
			}
		}

		public SerializableAnimationCurve UpShiftRPMCurveData
		{
			get
			{
                return ParameterCurveData[4];
			}
			set
			{
                if (ParameterCurveData[4] == null)
				{
                    ParameterCurveData[4] = new SerializableAnimationCurve();
				}

                ParameterCurveData[4] = value;
			}
		}

		public SerializableAnimationCurve DownShiftRPMCurveData
		{
			get
			{
                return ParameterCurveData[5];
			}
			set
			{
                if (ParameterCurveData[5] == null)
				{
                    ParameterCurveData[5] = new SerializableAnimationCurve();
				}

                ParameterCurveData[5] = value;
			}
		}

        public VehicleCompositePartUpgrade[] PartUpgrades
        {
            get
            {
                // Never returns null: a missing array is replaced by an empty one, which is
                // stored.
                if(partUpgrades == null)
                {
                    partUpgrades = new VehicleCompositePartUpgrade[0];
                }

                return partUpgrades;
            }
            set
            {
                partUpgrades = value;
            }
        }

        public IVehicleStat VehicleStats
        {
            get
            {
                // The totals are computed once, from this part alone, and the cached manager is
                // returned on every later read.
                if(vehicleStats == null)
                {
                    vehicleStats = new VehiclePartsManager();
                    vehicleStats.RecalculateTotals(new VehiclePart[] { this});
                }

                return vehicleStats;
            }
        }



        public VehiclePart()
        {
            // Non-null defaults: no gear additions and six empty curve slots matching indexes 0–5.
            gearAdd = new VehicleGear[0];
            parameterCurveData = new SerializableAnimationCurve[6];
        }
    }
}
