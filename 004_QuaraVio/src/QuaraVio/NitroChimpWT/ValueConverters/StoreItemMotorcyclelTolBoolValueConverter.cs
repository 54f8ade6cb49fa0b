/*
 * Returns true only when a store item's contained item has a runtime type whose simple name is
 * exactly MotorcyleBaseDefinition.
 */
namespace QuaraVio.NitroChimpWT.ValueConverters
{
    #region Using Statements
    using UnityEngine;
    using Core.Binding;
    using QuaraVio.Store.StoreEntities;
    #endregion
    [AddComponentMenu("NitroChimpWT/Value Converters/Store Item motorcyle to bool")]
    public class StoreItemMotorcyclelTolBoolValueConverter : ValueConverterBase
    {
        #region Main Methods
        public override object ConvertTo(object originalValue)
        {
            bool result = false;
            SingleStoreItem storeItem = originalValue as SingleStoreItem;
            if (storeItem != null && storeItem.ContainedItem != null)
            {
                // Compares the type name, not the inheritance chain, so a subclass with a
                // different name gives false.
                if (storeItem.ContainedItem.GetType().Name.Equals("MotorcyleBaseDefinition"))
                    result = true;
            }

            return result;
        }
        #endregion
    }
}
