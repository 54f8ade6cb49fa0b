using System;
using QuaraVio.Contracts;
using QuaraVio.Contracts.Repository;
using QuaraVio.Contracts.Util;
using UnityEngine;

namespace QuaraVio.NitroChimpWT.Adapters.Repository
{
    using fastJSON;


    /// <summary>
    /// Generic Item container, make serializble generic items and define key used for localization.
    /// </summary>
    [Serializable]
	public class ItemAssetGeneric<T> : IRepositoryEntityBase, IAssetCollectionItem
		where T : class, IRepositoryEntityBase
    {
        /// <summary>
        /// Holds the item as fastJSON text; the cached item field is not serialized and is rebuilt
        /// from this text on first access.
        /// </summary>
        [SerializeField]
        protected string serializeditem;
        [SerializeField]
        protected string id;
        [SerializeField]
        protected string modifiedDateString;
        protected System.DateTime modifiedDate;
        [SerializeField]
		protected string partitionKey;
        [SerializeField]
        protected int itemVersion;
		
        [SerializeField]
        private string key = "Item";
		[SerializeField]
		private string itemName = "Name";

        private T item;
        
        [SerializeField] private bool readIdAsLocalizationKey;
        [SerializeField] private string localizationSheetId = "sheetId";

        /// <summary>
        /// Gets or sets the item.
        /// </summary>
        /// <value>The item deserialized form serializeditem and cached.</value>
        public T Item
        {
            get
            {
                // Deserialization runs once; afterwards the cached object is returned and changes
                // to it stay in memory until UpdateSerializedData runs.
                if (this.item == null)
                {
                    if (String.IsNullOrEmpty(serializeditem))
                    {
                        // Goes through the setter, so the new default item is serialized back into
                        // serializeditem right away.
                        Item = Activator.CreateInstance<T>();
                    }
                    else
                    {
                        this.item = JSON.Instance.ToObject(serializeditem, typeof(T), new JSONParameters()) as T;
                    }
                }
                return this.item;
            }
            set
            {
                this.item = value; //Store value;
                this.UpdateSerializedData(); // serialize it
            }
        }

        /// <summary>
        /// Gets or sets the item key.
        /// </summary>
		public string Key
		{
			get{return key;}
			set{key = value;}
		}

        /// <summary>
        /// Gets the name key used for localization.
        /// </summary>
		public string ItemName
		{
			get{return itemName;}
			set{itemName = value;}
		}

        /// <summary>
        /// Gets the identifier.
        /// </summary>
        /// <value>The identifier.</value>
        public string Id
        {
            get
            {
                // The live item's Id is used only after Item has been read; before that the
                // serialized id is returned, so the JSON is not parsed.
                if (this.item  != null)
                {
                    this.id = this.Item.Id;
                }
                return id;
            }
        }
           
        /// <summary>
        /// Gets a value indicating whether this <see cref="QuaraVio.NitroChimpWT.Adapters.Repository.ItemAssetGeneric`1"/> read identifier as localization key
        /// </summary>
        /// <value><c>true</c> if read identifier as localization key; otherwise, <c>false</c>.</value>

        public bool ReadIdAsLocalizationKey
        {
            get { return readIdAsLocalizationKey; }
            set { readIdAsLocalizationKey = value; }
        }
 
        /// <summary>
        /// Gets or sets the localization sheet identifier.
        /// </summary>
        /// <value>The localization sheet identifier.</value>
        public string LocalizationSheetId
        {
            get { return localizationSheetId; }
            set { localizationSheetId = value; }
        }

        /// <summary>
        /// Gets the modified date string.
        /// </summary>
        /// <value>The modified date string.</value>
        public string ModifiedDateString
        {
            get
            {
                if (this.item != null)
                {
                    this.modifiedDateString = this.Item.ModifiedDateString;
                }
                return modifiedDateString;
            }
        }

        /// <summary>
        /// Gets the modified date.
        /// </summary>
        /// <value>The modified date.</value>
        public System.DateTime ModifiedDate
        {
            get
            {
                // Parses the serialized string, then reads it through ModifiedDateString, which
                // may swap in the live item's value; if both are empty the default DateTime is
                // kept.
                if (!string.IsNullOrEmpty(modifiedDateString))
                {
                    modifiedDate = ModifiedDateString.ParseSerializedStringToDateTime();
                }
                return modifiedDate;
            }
        }

        /// <summary>
        /// Gets or sets the partition key.
        /// </summary>
        /// <value>The partition key.</value>
		public string PartitionKey
		{
			get
			{
				return partitionKey;
			}
			set
			{
				partitionKey = value;
			}
		}

        /// <summary>
        /// Gets the item version.
        /// </summary>
        /// <value>The item version.</value>
        public int ItemVersion
        {
            get
            {
                if (this.item != null)
                {
                    this.itemVersion = this.Item.ItemVersion;
                }
                return itemVersion;
            }
        }

        /// <summary>
        /// Updates the serialized data.
        /// </summary>
        public void UpdateSerializedData()
        {
            // The id, version and date are copied before the JSON is written, so the plain fields
            // always match the serialized text.
            if (this.item != null)
            {
                this.id = this.item.Id;
                this.itemVersion = this.Item.ItemVersion;
                this.modifiedDateString = this.item.ModifiedDateString;
                this.serializeditem = JSON.Instance.ToJSON(this.item, new JSONParameters());
            }
        }

        /// <summary>
        /// Reset the purchase data.
        /// </summary>
        public virtual void ResetPurchaseData()
        {
        }
	}
}
