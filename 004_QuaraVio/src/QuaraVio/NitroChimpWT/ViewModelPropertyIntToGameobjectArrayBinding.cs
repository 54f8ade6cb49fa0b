/*
 * Uses a bound int as an index and activates only the matching GameObject in the array,
 * deactivating all the others. Example: the value 2 with four objects leaves only objects[2]
 * active. An out-of-range value such as -1 or 4 deactivates every object.
 */
using QuaraVio.Contracts.UI;
using QuaraVio.Core.Binding;
using UnityEngine;

namespace QuaraVio.NitroChimpWT
{
    public class ViewModelPropertyIntToGameobjectArrayBinding : ViewModelPropertyBaseBinding
    {
        #region FieldsNotSerialized

        [SerializeField]
        private GameObject[] objects;

        [SerializeField]
        private ValueConverterBase valueConverter;

        #endregion FieldsNotSerialized

        #region Properties

        protected override IValueConverter ValueConverter => this.valueConverter;

        protected override bool IsUpdateable
        {
            get
            {
                return objects != null && objects.Length > 0;
            }
        }

        #endregion Properties

        #region Methods

        protected override void AssignValue(object result)
        {
            // A result that is null or not an int keeps the index at 0, so the first object is
            // shown.
            int n = 0;
            // Unboxing requires an int; null or any other type keeps the default index.
            if (result is int)
                n = (int)result;

            if (objects != null && objects.Length > 0)
            {
                for (int i = 0; i < objects.Length; i++)
                {
                    // Null slots in the array are skipped, and the other objects are still
                    // updated.
                    if (objects[i] != null)
                        objects[i].SetActive(i == n);
                }
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        #endregion Methods
    }
}
