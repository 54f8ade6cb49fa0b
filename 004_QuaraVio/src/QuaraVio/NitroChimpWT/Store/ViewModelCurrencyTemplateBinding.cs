/*
 * Picks which price prefab a store list entry shows by checking the bound item in a fixed order.
 * Values that are not store items, and items already purchased, get no template. In-app purchases
 * are checked next, then a level lock, then the currency type of the price. The experience manager
 * is looked up lazily through the service locator, and it is used only once an item reaches the
 * level check.
 */
using QuaraVio.Core;
using QuaraVio.NitroChimpWTCore.Controllers;
using QuaraVio.NitroChimpWTCore.Model;
using QuaraVio.Store.Currencies;
using QuaraVio.Store.StoreEntities;
using UnityEngine;
using QuaraVio.ObmeZaWTCore.Controllers;

namespace QuaraVio.NitroChimpWT.Store
{
    [AddComponentMenu("NitroChimpWT/UI/ViewModel currency binding selector")]
    public class ViewModelCurrencyTemplateBinding : ViewModelPropertyTemplateBinding
    {
        [SerializeField]
        private GameObject softCurrencyTemplate;

        [SerializeField]
        private GameObject hardCurrencyTemplate;

        [SerializeField]
        private GameObject inAppPurchaseTemplate;

        [SerializeField]
        private GameObject lockedByLevelTemplate;

        /// <summary>
        /// Cached once it has been resolved. While the locator cannot resolve the type, each access
        /// tries again and returns null.
        /// </summary>
        private ProfileExperienceManager profileExperienceManager;
        public ProfileExperienceManager ProfileExperienceManager
        {
            get
            {
                if (profileExperienceManager == null && Quavarel.CanResolve<ProfileExperienceManager>())
                {
                    profileExperienceManager = Quavarel.Resolve<ProfileExperienceManager>();
                }

                return profileExperienceManager;
            }
        }

        /// <summary>
        /// Besides the base checks, updates need the soft, hard and in-app templates to be
        /// assigned.
        /// </summary>
        protected override bool IsUpdateable
        {
            get
            {
                return base.IsUpdateable && this.hardCurrencyTemplate != null
                    && this.softCurrencyTemplate != null && this.inAppPurchaseTemplate != null;
            }
        }

        protected override GameObject SelectTemplate(object item)
        {
            GameObject result = null;

            var storeItem = item as StoreItem;
            if (storeItem != null && !storeItem.IsItemPurchased)
            {
                if (storeItem.ItemCategory == ItemCategories.InAppPurchase)
                {
                    result = inAppPurchaseTemplate;
                }
                else if (ProfileExperienceManager.CurrentExperienceRow.Level < storeItem.RequiredLevel)
                {
                    result = lockedByLevelTemplate;
                }
                else
                {
                    var price = storeItem.Price;
                    if (price != null)
                    {
                        // The price type is cast to CurrencyType. Any other value, or a null
                        // price, leaves the result null.
                        switch ((CurrencyType)price.Type)
                        {
                            case CurrencyType.HardCurrency:
                                result = hardCurrencyTemplate;
                                break;

                            case CurrencyType.SoftCurrency:
                                result = softCurrencyTemplate;
                                break;
                        }
                    }
                }
            }

            return result;
        }
    }
}
