/*
 * Models one upgradeable vehicle parameter whose level, kept within 1–20, is mapped to a 0–1
 * fraction by NormalizedCurrentLevel. That fraction drives interpolation between the first and
 * last primary and secondary values. NextUpgradeCost looks the current level up in UpgradeCosts,
 * returns 0 until a PlayerPrefs tutorial flag is set, and scales the cost when DiscountManager
 * reports a discount. Several getters write state: reading ParameterLevel or
 * NormalizedCurrentLevel can replace the stored level with InitialLevel.
 */
using System;
using System.Linq;
using System.Xml.Serialization;
using UnityEngine;
using QuaraVio.Core.Util;

namespace QuaraVio.NitroChimpWTCore.Model
{
    public class VehicleParameter
    {

        public const int MIN_PARAMETER_LEVEL = 1;
        public const int MAX_PARAMETER_LEVEL = 20;

        /**
         * Serializable data fields
         * */
        private VehicleParameterType parameterType;
        private int parameterLevel;
        private int initialLevel;
        private int maxLevel;
        private float firstParameterValue;
        private float lastParameterValue;
        private float firstSecondaryParameterValue;
        private float lastSecondaryParameterValue;


        private int[] upgradeLevels;
        private float[] upgradeCosts;

		private SerializableAnimationCurve[] parameterCurveData;

        /**
         * Default constructor
         * */
        public VehicleParameter()
        {
            // One curve slot backs ParameterGrowthCurve; the upgrade arrays start empty rather
            // than null.
            parameterCurveData = new SerializableAnimationCurve[1];
            upgradeLevels = new int[0];
            upgradeCosts = new float[0];
        }

        /**
         * Getters and setters 
         * */
        public VehicleParameterType ParameterType
        {
            get
            {
                return parameterType;
            }
            set
            {
                parameterType = value;
            }
        }

        protected string ParameterTypeString
        {
            get
            {
                return ParameterType.ToString();
            }
        }

		public int InitialLevel
		{
			get
			{
				return initialLevel;
			}
			set
			{
                // Clamped to 1–20, so 0 becomes 1 and 25 becomes 20; MaxLevel uses the same
                // bounds.
                initialLevel = Mathf.Clamp(value, MIN_PARAMETER_LEVEL, MAX_PARAMETER_LEVEL);
			}
		}

		public int MaxLevel
		{
			get
			{
				return maxLevel;
			}
			set
			{
                maxLevel = Mathf.Clamp(value, MIN_PARAMETER_LEVEL, MAX_PARAMETER_LEVEL);
			}
		}

		public int ParameterLevel
		{
			get
			{
                // A stored 0 means unset, so the first read copies InitialLevel in. The setter
                // itself accepts any value, including values outside 1–20.
                if(parameterLevel == 0)
                {
                    parameterLevel = InitialLevel;
                }

				return parameterLevel;
			}
			set
			{
                parameterLevel = value;
			}
		}

		public float NormalizedCurrentLevel
		{
			get
			{
                float normalizedCurrentLevel = 0f;

                // Raises a level below InitialLevel up to it, writing the field as a side effect
                // of this read.
                if(ParameterLevel < InitialLevel)
                {
                    ParameterLevel = InitialLevel;
                }

                // With MaxLevel 1 the division would be by zero, so the result stays 0. For
                // example, MaxLevel 5 at level 3 gives 1/4 * 2 = 0.5, level 1 gives 0 and level 5
                // gives 1. Nothing caps the level at MaxLevel, so level 7 of 5 gives 1.5.
                if(MaxLevel > 1)
                {
                    normalizedCurrentLevel = 1f / ((float)MaxLevel  - 1f) * ((float)ParameterLevel - 1f);
                }

				return normalizedCurrentLevel;
			}
		}

		public float FirstParameterValue
		{
			get
			{
				return firstParameterValue;
			}
			set
			{
				firstParameterValue = value;
			}
		}

		public float FirstSecondaryParameterValue
		{
			get
			{
				return firstSecondaryParameterValue;
			}
			set
			{
				firstSecondaryParameterValue = value;
			}
		}

		public float LastParameterValue
		{
			get
			{
				return lastParameterValue;
			}
			set
			{
				lastParameterValue = value;
			}
		}

		public float LastSecondaryParameterValue
		{
			get
			{
				return lastSecondaryParameterValue;
			}
			set
			{
				lastSecondaryParameterValue = value;
			}
		}

		public float NextParameterGrowthDelta
		{
			get
			{
				return LastParameterValue - FirstParameterValue;
			}
		}

		public float NextSecondaryParameterGrowthDelta
		{
			get
			{
				return LastSecondaryParameterValue - FirstSecondaryParameterValue;
			}
		}

		public float NextParameterValue
		{
			get
			{
				// Mathf.Lerp clamps the factor to 0–1; with first 10, last 30 and factor 0.5 the
				// result is 20.
				return Mathf.Lerp(FirstParameterValue, LastParameterValue, NormalizedCurrentLevel);
			}
		}

		public float NextSecondaryParameterValue
		{
			get
			{
				// The same interpolation written out by hand without Lerp's clamping, so a factor
				// above 1 carries the value past LastSecondaryParameterValue.
				return FirstSecondaryParameterValue + NextSecondaryParameterGrowthDelta * ParameterGrowthFactor;
			}
		}

		public float ParameterGrowthFactor
		{
			get
            {
				return NormalizedCurrentLevel;
			}
		}

		public float NextUpgradeCost
        {
            get
            {
                // While the tutorial flag is missing or 0, every upgrade costs 0 and the discount
                // below is never reached.
                if(PlayerPrefs.GetInt("BikeUpgradeTutorialComplete", 0) == 0 )
                {
                    return 0;
                }

                float nextUpgradeCost = 0;

                // A cost is looked up only when the array is non-empty and shorter than MaxLevel;
                // otherwise the cost stays 0.
                if (UpgradeCosts != null && UpgradeCosts.Length > 0 && UpgradeCosts.Length < MaxLevel)
                {
                    // Level N reads index N - 1, so level 2 reads UpgradeCosts[1]; a level at or
                    // above MaxLevel reads the first entry.
                    int upgradeCostIndex = ParameterLevel;

                    // The getter already turns 0 into InitialLevel, so only a negative stored
                    // level reaches this branch; Mathf.Max keeps the index at 1 or more.
                    if(ParameterLevel <= 0)
                    {
                        ParameterLevel = InitialLevel;
                        upgradeCostIndex = Mathf.Max(ParameterLevel, MIN_PARAMETER_LEVEL);
                    }
                    else if(ParameterLevel >= MaxLevel)
                    {
                        upgradeCostIndex = 1;
                    }
                    nextUpgradeCost = UpgradeCosts[upgradeCostIndex - 1];
                }

                // The stored percentage is used directly as a multiplier, so a cost of 100 with
                // 0.8 gives 80. A value of 0 or less leaves the cost unchanged.
                if(DiscountManager.Instance != null && DiscountManager.Instance.bikeUpgradeDiscountPercentage > 0f)
                {
                    float discountPercent = DiscountManager.Instance.bikeUpgradeDiscountPercentage;
                    nextUpgradeCost = nextUpgradeCost * discountPercent;
				}


                return nextUpgradeCost;
            }
        }

        /// <summary>
        /// Excluded from XmlSerializer output.
        /// </summary>
        [XmlIgnore]
        public SerializableAnimationCurve[] ParameterCurveData
        {
            get
            {
                return parameterCurveData;
            }
            set
            {
                parameterCurveData = value;
            }
        }

		public SerializableAnimationCurve ParameterGrowthCurve
		{
			get
			{
                // Reads slot 0. The default constructor sizes the array to one slot, so an empty
                // array assigned later would make this throw.
                return ParameterCurveData[0];
			}
			set
			{
                if (ParameterCurveData[0] == null)
				{
                    ParameterCurveData[0] = new SerializableAnimationCurve();
				}

                ParameterCurveData[0] = value;
			}
		}

        protected AnimationCurve UpgradeCostAnimationCurve
        {
            get;
            set;
        }

        protected AnimationCurve GrowthAnimationCurve
        {
            get;
            set;
        }

        public int[] UpgradeLevels
        {
            get
            {
                return upgradeLevels;
            }
            set
            {
                upgradeLevels = value;
            }
        }

        public float[] UpgradeCosts
        {
            get
            {
                return upgradeCosts;
            }
            set
            {
                upgradeCosts = value;
            }
        }


        public override string ToString()
        {
            // Reading ParameterLevel here may set it to InitialLevel.
            return string.Format("[VehicleParameter: ParameterType={0}, ParameterLevel={1}, InitialLevel={2}, MaxLevel={3}, ]", ParameterType, ParameterLevel, InitialLevel, MaxLevel);
        }

        public bool LevelHasUpgrade(int levelIndex)
        {
            bool levelHasUpgrade = false;

            // Returns false for a null or empty list; otherwise it does a linear search for an
            // exact match.
            if(UpgradeLevels != null && UpgradeLevels.Count() > 0)
            {
                for(int i = 0; i <  UpgradeLevels.Count(); i++)
                {
                    int upgradeLevel = UpgradeLevels[i];

                    if(upgradeLevel == levelIndex)
                    {
                        levelHasUpgrade = true;
                        break;
                    }
                }
            }


            return levelHasUpgrade;
        }


        public int GetNextUpgradeLevelValueIndex()
        {
            // Takes the first listed level greater than ParameterLevel and subtracts one. With
            // levels {3, 6, 9} at level 4 this returns 5. When no level is greater, the -1
            // sentinel becomes -2.
            int upgradeLevelIndex = -1;

            if (UpgradeLevels != null && UpgradeLevels.Count() > 0)
            {
                for (int i = 0; i < UpgradeLevels.Count(); i++)
                {
                    int upgradeLevel = UpgradeLevels[i];

                    if (upgradeLevel > ParameterLevel)
                    {
                        upgradeLevelIndex = upgradeLevel;
                        break;
                    }
                }
            }

            return upgradeLevelIndex - 1;
        }
    }
}
