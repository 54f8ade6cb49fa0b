/*
 * Store-list variant of a vehicle parameter view that finds its motorcycle through the serialized
 * UI list container. It reads the container's Data as a StoreItem, then as a SingleStoreItem, then
 * takes its ContainedItem. Every getter walks this chain again, so a container swapped through
 * StoreTemplateDataContainer takes effect on the next read.
 */
using System;
using QuaraVio.Contracts.Repository;
using QuaraVio.Store.StoreEntities;
using UnityEngine;
using QuaraVio.NitroChimpWTCore.Model;

public class StoreVehicleParameterLevelView : VehicleParameterLevelView
{
	#region private memnbers

	[SerializeField]
	UIListItemContainer storeTemplateDataContainer;

	StoreItem storeTemplateData;
	#endregion

	#region properties
	public UIListItemContainer StoreTemplateDataContainer
	{
		get
		{
			return storeTemplateDataContainer;
		}
		set
		{
			storeTemplateDataContainer = value;
		}
	}

	public StoreItem StoreTemplateData 
	{
		get
		{
			// With no container, the last value read is returned, or null if none was ever read.
			if (StoreTemplateDataContainer != null)
			{
				storeTemplateData = StoreTemplateDataContainer.Data as StoreItem;
			}
			return storeTemplateData;
		}
	}

	public SingleStoreItem SingleStoreItemData
	{
		get
		{
			SingleStoreItem ret = null;
			if (StoreTemplateData != null)
			{
				ret = StoreTemplateData as SingleStoreItem;
			}
			return ret;
		}
	}

	public Type ItemType
	{
		get
		{
			Type ret = null;
			if (SingleStoreItemData != null)
			{
				Type type = SingleStoreItemData.ContainedItem.GetType();

				ret = type;
			}
			return ret;
		}
	}

	public IItem IItemData
	{
		get
		{
			IItem ret = null;
			if (SingleStoreItemData != null)
			{
				ret = SingleStoreItemData.ContainedItem;
			}
			return ret;
		}
	}

	bool IsMotorcycleDefinition()
	{
		bool ret = false;
		// Only the runtime type's simple name is compared, so a subclass of
		// MotorcyleBaseDefinition with another name is not accepted.
		if (SingleStoreItemData != null && ItemType != null && ItemType.Name == "MotorcyleBaseDefinition")
		{
			ret = true;
		}
		return ret;
	}
    #endregion

    /// <summary>
    /// Null unless the contained item passes the type-name check and the cast.
    /// </summary>
    public override MotorcyleBaseDefinition MotorcycleToUse
    {
        get
        {
            MotorcyleBaseDefinition ret = null;
            if (IItemData != null && IsMotorcycleDefinition())
            {
                ret = IItemData as MotorcyleBaseDefinition;
            }
            return ret;
        }
    }
}
