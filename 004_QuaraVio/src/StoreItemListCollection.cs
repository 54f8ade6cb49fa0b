/*
 * Holds an array of store item records and reads them back one field at a time by index, so
 * callers loop from 0 to Count-1 and fetch the fields they need. The one setter attaches a
 * PlayMaker FSM to an entry.
 */
using UnityEngine;

public class StoreItemListCollection : MonoBehaviour {
    
    /// <summary>
    /// The class is serializable so entries can be edited in the Inspector. Prices, deal text and
    /// bundled currency are kept as strings, while itemCostType and category are plain ints.
    /// </summary>
    [System.Serializable]
    public class StoreItemSource
    {
        public string itemName;
        public string itemCost;
        public string specialDeal;
        public string itemInfo;
        public int itemCostType;
        public Texture previewPicture;
        public bool equiped;
        public bool owned;
        public bool newItem;
        public bool locked;
        public bool isUnequipable;
        public int badgeValue;
        public int category;
        
        public bool canBeDeal;
        public float discount;
        public string dealPrice;
        public string normalPrice;

        public string iapBonus;

        public bool isBundleItem;
        public bool showBundledCurrency;
        public string bundledCurrency;
        
        public PlayMakerFSM itemFSM;
    }
    
    public StoreItemSource[] list;
    public bool clearOnAwake = true;

    // Use this for initialization
    void Awake () {
        // With the default of true, any entries set in the Inspector are dropped on Awake, leaving
        // Count at 0 until the array is assigned again.
        if (clearOnAwake)
            list = new StoreItemSource[0];
	}

    public int Count { get { return list.Length; } }
	
	public StoreItemSource GetItemAt(int index)
	{
		// Like the other plain getters, this has no bounds check, so an index outside 0 to Count-1
		// throws IndexOutOfRangeException.
		return list[index];
	}
	
	public string GetItemNameAt(int index)
	{
		return list[index].itemName;
	}
	
	public string GetItemCostAt(int index)
	{
		return list[index].itemCost;
	}

    public int GetItemCostTypeAt(int index) {
        return list[index].itemCostType;
    }

    public string GetIapBonusAt(int index)
    {
        return list[index].iapBonus;
    }

    public string GetSpecialDealAt(int index)
    {
        return list[index].specialDeal;
    }

    public bool GetCanBeDealAt(int index)
    {
        return list[index].canBeDeal;
    }

    public float GetDiscount(int index)
    {
        return list[index].discount;
    }

    public string GetDealPrice(int index)
    {
        return list[index].dealPrice;
    }

    public string GetNormalPrice(int index)
    {
        return list[index].normalPrice;
    }
	
	public Texture GetItemPreviewPictureAt(int index)
	{
		return list[index].previewPicture;
	}
	
	public bool GetItemEquipedStateAt(int index)
	{
		return list[index].equiped;
	}
	
	public bool GetItemOwnedStateAt(int index)
	{
		return list[index].owned;
	}
	
	public bool GetItemNewStateAt(int index)
	{
		return list[index].newItem;
	}
	
	public bool GetItemLockedStateAt(int index)
	{
		return list[index].locked;
	}
	
	public bool GetIsUnequipableAt(int index)
	{
		return list[index].isUnequipable;
	}
	
	public int GetBadgeValue(int index)
	{
		return list[index].badgeValue;
	}
	
	public int GetCategoryAt(int index)
	{
		return list[index].category;
	}

    public string GetItemInfoAt(int index)
    {
        return list[index].itemInfo;
    }
	
	public void SetItemFSMAt(Object fsmObject, int index)
	{
		// The explicit cast stores null when given null, and throws InvalidCastException for any
		// other object that is not a PlayMakerFSM.
		list[index].itemFSM = (PlayMakerFSM) fsmObject;
	}

    public bool IsBundleItem(int index)
    {
        bool answer = false;

        // Only the three bundle getters check the upper bound, returning false or an empty string
        // past the end. A negative index still throws.
        if (index < list.Length)
        {
            answer = list[index].isBundleItem;
        }

        return answer;
    }
    
    public bool ShowBundleCurrencyAt(int index)
    {
        bool answer = false;
        if (index < list.Length)
        {
            answer = list[index].showBundledCurrency;
        }
        return answer;
    }
    
    public string GetBundledCurrencyAt(int index)
    {
		string answer = string.Empty;
        if (index < list.Length)
        {
        	answer = list[index].bundledCurrency;
        }
		return answer;
    }
}
