/*
 * Wraps a store item with how it compares to a given character and motorcycle definition, so the
 * store view can show stat gains. CreateFromSingleStoreItem copies the source item's fields, runs
 * a StoreItemComparison on its contained item, and, when a vehicle definition is given, stores the
 * speed, handling and acceleration differences. The "Increased" properties then read those stored
 * differences, or the comparison's cash and experience percentages, and report whether each is
 * positive.
 */
using QuaraVio.NitroChimpWTCore.Model;
namespace QuaraVio.NitroChimpWT.UI.Store.ViewModels
{
    public class ComparableStoreItem :
        QuaraVio.Store.StoreEntities.SingleStoreItem
    {
        public ComparableStoreItem()
        {

        }
        public QuaraVio.NitroChimpWT.UI.Store.ViewModels.StoreItemComparison ItemComparison { get; protected set; }

        /// <summary>
        /// Yields the contained item's cylinder count, or 0 when there is no contained item or it
        /// is not a MotorcyleBaseDefinition.
        /// </summary>
        public int VehicleCylinders
        {
            get
            {
                int result = 0;
                if (base.ContainedItem != null)
                {
                    if (base.ContainedItem is MotorcyleBaseDefinition)
                    {
                        var definition = base.ContainedItem as MotorcyleBaseDefinition;
                        result = definition.Cylinders;
                        
                    }
                }
                return result;
            }
        }
        /// <summary>
        /// Each compared value is the item's total minus the compared vehicle's total, set only by
        /// the factory; it stays 0 when no vehicle definition was given.
        /// </summary>
        public float ComparedVehicleSpeed { get; protected set; }
        public float ComparedVehicleHandling { get; protected set; }
        public float ComparedVehicleAcceleration { get; protected set; }


        /// <summary>
        /// Strictly positive only, so an equal stat (difference 0) or a missing vehicle definition
        /// reports false.
        /// </summary>
        public bool ComparedVehicleAccelerationIncreased
        {
            get
            {
                return ComparedVehicleAcceleration > 0.0f;
            }
        }

        public bool ComparedVehicleSpeedIncreased
        {
            get
            {
                return ComparedVehicleSpeed > 0.0f;
            }
        }

        public bool ComparedVehicleHandlingIncreased
        {
            get
            {
                return ComparedVehicleHandling > 0.0f;
            }
        }


        public float ComparedCashAdd { get; protected set; }
        public float ComparedExperienceAdd { get; protected set; }


        /// <summary>
        /// Reads ItemComparison, which the factory assigns but the constructor does not.
        /// </summary>
        public bool ComparedCashAddIncreased
        {
            get
            {
                return ItemComparison.TotalPercentCashDifference > 0.0f;
            }
        }

        public bool ComparedExpAddIncreased
        {
            get
            {
                return ItemComparison.TotalPercentExperiencePointsDifference > 0.0f;
            }
        }

        /// <summary>
        /// The new item shares the same ContainedItems value as compareItem rather than receiving a
        /// rebuilt collection.
        /// </summary>
        public static ComparableStoreItem CreateFromSingleStoreItem(CharacterBaseDefinition characterDefinition, MotorcyleBaseDefinition vehicleDefinition, QuaraVio.Store.StoreEntities.SingleStoreItem compareItem)
        {
            ComparableStoreItem storeItem = new ComparableStoreItem();

            storeItem.ContainedCurrency = compareItem.ContainedCurrency;
            storeItem.ContainedItems = compareItem.ContainedItems;
            storeItem.Cuantity = compareItem.Cuantity;
            storeItem.DealText = compareItem.DealText;
            storeItem.DealValue = compareItem.DealValue;
            storeItem.IapBonus = compareItem.IapBonus;
            storeItem.DeliveredTime = compareItem.DeliveredTime;
            storeItem.DisplayItemPath = compareItem.DisplayItemPath;
            storeItem.DisplayLocalItemPath = compareItem.DisplayLocalItemPath;
            storeItem.Id = compareItem.Id;
            storeItem.IsNew = compareItem.IsNew;
            storeItem.ItemCategory = compareItem.ItemCategory;
            storeItem.ItemClass = compareItem.ItemClass;
            storeItem.ItemVersion = compareItem.ItemVersion;
            storeItem.Key = compareItem.Key;
            storeItem.ItemName = compareItem.ItemName;
            storeItem.ModifiedDateString = compareItem.ModifiedDateString;
            storeItem.OffText = compareItem.OffText;
            storeItem.Price = compareItem.Price;
            storeItem.PurchasedTime = compareItem.PurchasedTime;
            storeItem.RequiredLevel = compareItem.RequiredLevel;
            storeItem.RequiredZone = compareItem.RequiredZone;
            storeItem.TimeToDeliverItem = compareItem.TimeToDeliverItem;
            // A null source id becomes an empty string, so LocalizationSheetId is never null here.
            storeItem.LocalizationSheetId = !string.IsNullOrEmpty(compareItem.LocalizationSheetId) ? compareItem.LocalizationSheetId : string.Empty;
            storeItem.ReadIdAsLocalizationKey = compareItem.ReadIdAsLocalizationKey;
            storeItem.ItemComparison = new StoreItemComparison();
            // The comparison runs on the source item's ContainedItem, after all fields are copied.
            storeItem.ItemComparison.CompareIItem(characterDefinition, vehicleDefinition, compareItem.ContainedItem);
         
            // Without a vehicle definition the vehicle differences are skipped and keep their
            // default of 0.
            if (vehicleDefinition != null)
            { 
                // For example, an item TotalMaxSpeed of 120 against a vehicle's 100 gives
                // ComparedVehicleSpeed 20, so ComparedVehicleSpeedIncreased is true; 90 would give
                // -10 and false.
                storeItem.ComparedVehicleAcceleration = storeItem.ItemComparison.VehicleStats.TotalBoostSpeedIncreaseAddPercent - vehicleDefinition.VehicleStats.TotalBoostSpeedIncreaseAddPercent;
                storeItem.ComparedVehicleHandling = storeItem.ItemComparison.VehicleStats.TotalHandlingAdd - vehicleDefinition.VehicleStats.TotalHandlingAdd;
                storeItem.ComparedVehicleSpeed = storeItem.ItemComparison.VehicleStats.TotalMaxSpeed - vehicleDefinition.VehicleStats.TotalMaxSpeed;
            }

            return storeItem;
        }
    }
}
