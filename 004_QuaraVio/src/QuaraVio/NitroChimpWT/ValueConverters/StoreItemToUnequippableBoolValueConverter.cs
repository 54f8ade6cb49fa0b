/*
 * Returns true when a store item's contained item is a CharacterPart, and false for anything else
 * or for an empty item.
 */
namespace QuaraVio.NitroChimpWT.ValueConverters
{
    #region Using Statements
    using UnityEngine;
    using Core.Binding;
    using QuaraVio.Store.StoreEntities;
    #endregion

    [AddComponentMenu("NitroChimpWT/Value Converters/Store Item to Unequipped bool")]
    public class StoreItemToUnequippableBoolValueConverter : ValueConverterBase
    {
        public override object ConvertTo(object originalValue)
        {
            bool result = false;

            SingleStoreItem originalStoreItem = originalValue as SingleStoreItem;
            if (originalStoreItem != null && originalStoreItem.ContainedItem != null)
            {
                // The is test also matches any subclass of CharacterPart.
                result = originalStoreItem.ContainedItem is NitroChimpWTCore.CharacterPart;
            }

            return result;
        }
    }
}
