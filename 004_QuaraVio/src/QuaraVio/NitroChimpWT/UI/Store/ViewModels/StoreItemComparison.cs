/*
 * Computes what the store shows when one item is set against the current character and motorcycle:
 * vehicle stat totals in a VehiclePartsManager, plus percent cash and experience differences.
 * CompareIItem picks a typed CompareItem overload by the item's runtime type. Each overload calls
 * ValidateParameters, which clears the old comparison and records the item, and then refills the
 * totals. The percent properties read those totals against the top values held by StoreViewModel.
 */
using QuaraVio.Contracts.Repository;
using QuaraVio.Core;
using QuaraVio.NitroChimpWT.UI.Store;
using QuaraVio.NitroChimpWTCore;
using QuaraVio.NitroChimpWTCore.Interfaces;
using QuaraVio.NitroChimpWTCore.Model;

namespace QuaraVio.NitroChimpWT.UI.Store.ViewModels
{
    public class StoreItemComparison
    {
        public StoreItemComparison()
        {
        }

        #region Vehicle Data Properties

        /// <summary>
        /// While a character comparison runs, this first holds the current accessories' cash sum
        /// and then the new sum minus it; motorcycle and vehicle part comparisons set it to zero.
        /// </summary>
        public int TotalPercentCashDifference { get; private set; }

        public int TotalPercentExperiencePointsDifference { get; private set; }

        /// <summary>
        /// Share of the compared handling total against StoreViewModel.TopMaxHandling, read on each
        /// get so it follows the latest totals; the two speed properties below work the same way.
        /// </summary>
        public float VehicleTotalHandlingPercent { get { return VehicleStats.TotalHandlingAdd / StoreViewModel.TopMaxHandling; } }

        public float VehicleTotalBoostSpeedIncreasePercent { get { return VehicleStats.TotalBoostSpeedIncreaseAdd / StoreViewModel.TopMaxBoostSpeedIncrease; } }

        public float VehicleTotalMaxSpeedPercent { get { return VehicleStats.TotalMaxSpeed / StoreViewModel.TopMaxSpeed; } }

        #endregion

        #region Private Members

        /// <summary>
        /// Owned by this comparison and refilled on every successful compare; VehicleStats exposes
        /// it only as IVehicleStat.
        /// </summary>
        VehiclePartsManager vehicleStats = new VehiclePartsManager();

        #endregion

        #region IVehicleStat Properties

        public IVehicleStat VehicleStats { get { return vehicleStats; } }

        // Item that's being compared
        public IItem ComparedItem { get; private set; }

        public bool IsComparisonCalculated { get { return ComparedItem != null; } }

        #endregion

        #region Public Methods

        /// <summary>
        /// ValidateParameters calls this before each new comparison so no totals or item carry
        /// over.
        /// </summary>
        public void ClearComparison()
        {
            vehicleStats.Clear();
            TotalPercentCashDifference = TotalPercentExperiencePointsDifference = 0;
            ComparedItem = null;
        }

        public void CompareIItem(CharacterBaseDefinition characterDefinition, MotorcyleBaseDefinition vehicleDefinition, IItem comparisonItem)
        {
            // Nulled first so that an item of none of the four types, or one that fails
            // validation, leaves IsComparisonCalculated false.
            ComparedItem = null;
            
            // Types are tried in the order motorcycle, character, vehicle part, character part,
            // and the first match returns.
            MotorcyleBaseDefinition vehicleDef = comparisonItem as MotorcyleBaseDefinition;

            if (vehicleDef != null)
            {
                CompareItem(characterDefinition, vehicleDefinition, vehicleDef);
                return;
            }
            CharacterBaseDefinition charDef = comparisonItem as CharacterBaseDefinition;

            if (charDef != null)
            {
                CompareItem(characterDefinition, vehicleDefinition, charDef);
                return;
            }

            VehiclePart vehiclePart = comparisonItem as VehiclePart;
            if (vehiclePart != null)
            {
                CompareItem(characterDefinition, vehicleDefinition, vehiclePart);
                return;                
            }
            CharacterPart charPart = comparisonItem as CharacterPart;
            if (charPart != null)
            {
                CompareItem(characterDefinition, vehicleDefinition, charPart);
                return;
            }
        }

        public void CompareItem(CharacterBaseDefinition characterDefinition, MotorcyleBaseDefinition vehicleDefinition, VehiclePart comparisonItem)
        {
            if (ValidateParameters(characterDefinition, vehicleDefinition, comparisonItem))
            {
                Quavarel.Log("Omega: StoreItemComparison.CompareItem: Calling EquipPart");
                // Totals come from the part set EquipPart returns for the comparison part on the
                // current motorcycle; vehicle parts carry no cash or experience percent here, so
                // both differences end at zero.
                vehicleStats.RecalculateTotals(vehicleDefinition.Parts.EquipPart(comparisonItem));
                TotalPercentCashDifference = TotalPercentExperiencePointsDifference = 0;
            }
        }

        public void CompareItem(CharacterBaseDefinition characterDefinition, MotorcyleBaseDefinition vehicleDefinition, CharacterPart comparisonItem)
        {
            if (ValidateParameters(characterDefinition, vehicleDefinition, comparisonItem))
            {
                // Vehicle totals stay those of the current motorcycle, and CalculateAccessoryStats
                // leaves the current accessories' sums in the two difference properties for the
                // subtraction below.
                vehicleStats.RecalculateTotals(vehicleDefinition.Parts);
                CalculateAccessoryStats(characterDefinition.Accesories);
            }
            else
            {
                return;
            }

            int cash = 0;
            int xp = 0;
            // EquipPart gives the accessory array with the comparison part equipped; null entries
            // are skipped, and a null array leaves both sums at zero.
            var equipPart = characterDefinition.Accesories.EquipPart(comparisonItem);
            if (equipPart != null)
            {
                for (int i = 0; i < equipPart.Length; i++)
                {
                    if (equipPart[i] != null)
                    {
                        xp += equipPart[i].PercentExperiencePointsAdd;
                        cash += equipPart[i].PercentCashAdd;
                    }
                }
            }

            // New minus current: current accessories giving 10 and 5 cash percent (15) against a
            // new set giving 20 yields 5, and a negative result means the new set adds less.
            TotalPercentCashDifference = cash - TotalPercentCashDifference;
            TotalPercentExperiencePointsDifference = xp - TotalPercentExperiencePointsDifference;
        }

        public void CompareItem(CharacterBaseDefinition characterDefinition, MotorcyleBaseDefinition vehicleDefinition, MotorcyleBaseDefinition comparisonItem)
        {
            if (ValidateParameters(characterDefinition, vehicleDefinition, comparisonItem))
            {
                // Uses the compared motorcycle's own parts, not the current motorcycle's.
                vehicleStats.RecalculateTotals(comparisonItem.Parts);
                TotalPercentCashDifference = TotalPercentExperiencePointsDifference = 0;
            }
        }

        public void CompareItem(CharacterBaseDefinition characterDefinition, MotorcyleBaseDefinition vehicleDefinition, CharacterBaseDefinition comparisonItem)
        {
            if (ValidateParameters(characterDefinition, vehicleDefinition, comparisonItem))
            {
                vehicleStats.RecalculateTotals(vehicleDefinition.Parts);
                CalculateAccessoryStats(characterDefinition.Accesories);
                // The compared character's total is set against the current accessories only, so
                // 30 against a current sum of 12 gives 18.
                TotalPercentCashDifference = comparisonItem.TotalPercentCashAdd - TotalPercentCashDifference;
                TotalPercentExperiencePointsDifference = comparisonItem.TotalPercentExperiencePointsAdd - TotalPercentExperiencePointsDifference;
            }
        }

        #endregion

        #region Private and protected methods

        /// <summary>
        /// Succeeds only when all three arguments are non-null; on failure the error is logged and
        /// the earlier totals stay as they were.
        /// </summary>
        private bool ValidateParameters(CharacterBaseDefinition characterDefinition, MotorcyleBaseDefinition vehicleDefinition, IItem comparisonItem)
        {
            bool success = characterDefinition != null && vehicleDefinition != null && comparisonItem != null;

            if (success)
            {
                ClearComparison();
                ComparedItem = comparisonItem;
            }
            else
            {
                Quavarel.LogError("Not all the parameters for the comparison are complete.");
            }

            return success;
        }

        private void CalculateAccessoryStats(CharacterPart[] accessories)
        {
            // Starting from zero keeps repeated calls from adding up; a null array leaves both
            // values at zero.
            TotalPercentCashDifference = TotalPercentExperiencePointsDifference = 0;
            if (accessories != null)
            {
                for (int i = 0; i < accessories.Length; i++)
                {
                    if (accessories[i] != null)
                    {                        
                        TotalPercentExperiencePointsDifference += accessories[i].PercentExperiencePointsAdd;
                        TotalPercentCashDifference += accessories[i].PercentCashAdd;
                    }
                }                
            }
        }
        
        #endregion
    }
}
