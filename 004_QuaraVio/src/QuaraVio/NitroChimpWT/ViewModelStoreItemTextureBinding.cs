/*
 * Picks a fallback texture for a store item's view from its category, then hands the item's
 * display path to the base texture binding. For a SingleStoreItem, AssignValue casts ItemCategory
 * to StoreCategory, puts the matching texture on MaterialCache.mainTexture, and then passes a
 * non-empty DisplayItemPath to base.AssignValue. Any other value, null included, gets
 * undefinedDefault.
 */
using UnityEngine;
using QuaraVio.Store.StoreEntities;
using QuaraVio.NitroChimpWT.Adapters.Store;


namespace QuaraVio.NitroChimpWT
{
    public class ViewModelStoreItemTextureBinding : ViewModelTextureBinding
    {
        /// <summary>
        /// texture assigned to the renderer when the kind of item is undefined
        /// </summary>
        [SerializeField]
        private Texture2D undefinedDefault;

        /// <summary>
        /// texture assigned to the renderer when the store item is a vehicle part
        /// </summary>
        [SerializeField]
        private Texture2D vehicleDefault;

        /// <summary>
        /// Default for VehicleTires items. As with every default here, leaving it unassigned means
        /// MaterialCache is not touched.
        /// </summary>
        [SerializeField]
        private Texture2D vehicleTireDefault;

        [SerializeField]
        private Texture2D vehicleChassisDefault;

        [SerializeField]
        private Texture2D vehicleSuspensionDefault;

        [SerializeField]
        private Texture2D vehicleEngineDefault;

        [SerializeField]
        private Texture2D vehicleExhaustDefault;
        
        /// <summary>
        /// texture assigned to the renderer when the store item is a character part
        /// </summary>
        [SerializeField]
        private Texture2D characterDefault;

        /// <summary>
        /// Default for CharacterGearHead items; the neck and body fields follow the same pattern.
        /// </summary>
        [SerializeField]
        private Texture2D characterHeadDefault;

        [SerializeField]
        private Texture2D characterNeckDefault;

        [SerializeField]
        private Texture2D characterBodyDefault;

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        /// <summary>
        /// Assigns the value.
        /// </summary>
        /// <param name="result">Result object.</param>
        protected override void AssignValue(object result)
        {
            // The as-cast gives null for any other type, which sends the value to the undefined
            // default below.
            var storeItem = result as SingleStoreItem;

            if (storeItem != null)
            {
                // Example: an item whose category is VehicleEngine, with vehicleEngineDefault
                // assigned and an empty DisplayItemPath, ends with the engine default as
                // mainTexture and no call to the base.
                switch ((StoreCategory)storeItem.ItemCategory)
                {
                    // None, and any value without a case, leave the texture as it was, but the
                    // display path is still passed on afterwards.
                    case StoreCategory.None:
                        break;

                    case StoreCategory.Vehicle:
                        // assign deafault
                        if (vehicleDefault != null && MaterialCache != null)
                        {
                            // Each case writes the default before the display path is handed to
                            // the base, so the default is already in place when that call runs.
                            MaterialCache.mainTexture = vehicleDefault;
                        }
                        break;

                    case StoreCategory.Character:                     
                        // assign deafault
                        if (characterDefault != null && MaterialCache != null)
                        {
                            MaterialCache.mainTexture = characterDefault;
                        }            
                        break;

                    case StoreCategory.VehicleTires:
                        // assign deafault
                        if (vehicleTireDefault != null && MaterialCache != null)
                        {
                            MaterialCache.mainTexture = vehicleTireDefault;
                        }
                        break;

                    case StoreCategory.VehicleExhaust:
                        // assign deafault
                        if (vehicleExhaustDefault != null && MaterialCache != null)
                        {
                            MaterialCache.mainTexture = vehicleExhaustDefault;
                        }
                        break;

                    case StoreCategory.VehicleChassis:
                        // assign deafault
                        if (vehicleChassisDefault != null && MaterialCache != null)
                        {
                            MaterialCache.mainTexture = vehicleChassisDefault;
                        }
                        break;

                    case StoreCategory.VehicleEngine:
                        // assign deafault
                        if (vehicleEngineDefault != null && MaterialCache != null)
                        {
                            MaterialCache.mainTexture = vehicleEngineDefault;
                        }
                        break;

                    case StoreCategory.VehicleSuspension:
                        // assign deafault
                        if (vehicleSuspensionDefault != null && MaterialCache != null)
                        {
                            MaterialCache.mainTexture = vehicleSuspensionDefault;
                        }
                        break;

                    case StoreCategory.CharacterGearHead:
                        // assign deafault
                        if (characterHeadDefault != null && MaterialCache != null)
                        {
                            MaterialCache.mainTexture = characterHeadDefault;
                        }
                        break;

                    case StoreCategory.CharacterGearNeck:
                        // assign deafault
                        if (characterNeckDefault != null && MaterialCache != null)
                        {
                            MaterialCache.mainTexture = characterNeckDefault;
                        }
                        break;

                    case StoreCategory.CharacterGearBody:
                        // assign deafault
                        if (characterBodyDefault != null && MaterialCache != null)
                        {
                            MaterialCache.mainTexture = characterBodyDefault;
                        }
                        break;
                }

                // finished assigning texture if one defined
                if (!string.IsNullOrEmpty(storeItem.DisplayItemPath))
                {
                    // aplpy the item texture
                    base.AssignValue(storeItem.DisplayItemPath);
                }
            }
            else
            {
                // escape and assign default
                if (undefinedDefault != null && MaterialCache != null)
                {
                    // base.AssignValue is not called on this path, so a value that is not a
                    // SingleStoreItem never reaches the base binding.
                    MaterialCache.mainTexture = undefinedDefault;
                }
            }
        }
    }
}
