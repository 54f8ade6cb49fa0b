/*
 * Chooses the detail prefab for a selected store entry. Anything that is a StoreItem but not a
 * SingleStoreItem is treated as a package. Single items are routed by the runtime type name of the
 * object they contain. Values that are not StoreItems, and contained types that are not listed,
 * produce null.
 */
using QuaraVio.NitroChimpWTCore.Model;
using QuaraVio.Store.StoreEntities;
using UnityEngine;

namespace QuaraVio.NitroChimpWT.Store
{
    [AddComponentMenu("NitroChimpWT/UI/ViewModel store item detail binding selector")]
    public class ViewModelStoreItemDetailTemplateBinding : ViewModelPropertyTemplateBinding
    {
        [SerializeField]
        private GameObject packageItemTemplate;

        [SerializeField]
        private GameObject vehicleItemTemplate;

        [SerializeField]
        private GameObject vehiclePartItemTemplate;

        [SerializeField]
        private GameObject characterItemTemplate;

        /// <summary>
        /// Updates need only the vehicle and package templates. The character and part templates
        /// may be left empty, and those items then select null.
        /// </summary>
        protected override bool IsUpdateable
        {
            get
            {
                return base.IsUpdateable && this.vehicleItemTemplate != null
                    && this.packageItemTemplate != null;
            }
        }

        protected override GameObject SelectTemplate(object obj)
        {
            GameObject result = null;

            var item = obj as StoreItem;
            if (item != null)
            {
                var singleStoreItem = item as SingleStoreItem;
                if (singleStoreItem == null)
                {
                    result = packageItemTemplate;
                }
                else
                {
                    var type = singleStoreItem.ContainedItem.GetType();
                    // Matches the exact short type name, so a subclass with a different name falls
                    // through to null. Part sets and single parts share one template.
                    switch (type.Name)
                    {
                        case "MotorcyleBaseDefinition":
                            result = vehicleItemTemplate;
                            break;

                        case "CharacterBaseDefinition":
                            result = characterItemTemplate;
                            break;

                        case "VehiclePartSet":
                        case "VehiclePart":
                            result = vehiclePartItemTemplate;
                            break;
                    }
                }
            }

            return result;
        }
    }
}
