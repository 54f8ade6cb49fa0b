using System;
using UnityEngine;

namespace QuaraVio.NitroChimpWTCore.Model
{
    /// <summary>
    /// One prize of a gatcha table: what it is, how much of it, and its weight in the draw.
    /// </summary>
    [Serializable]
    public class GatchaTableItem
    {
        [SerializeField]
        private GatchaItemType itemType;
        [SerializeField]
        private string itemKey;
        [SerializeField]
        private float quantity;
        [SerializeField]
        private float weight;

        public GatchaItemType ItemType
        {
            get { return itemType; }
            set { itemType = value; }
        }

        /// <summary>
        /// Key of the store item given, for the item prizes.
        /// </summary>
        public string ItemKey
        {
            get { return itemKey; }
            set { itemKey = value; }
        }

        /// <summary>
        /// Amount given, or the multiplier for the multiplier prizes.
        /// </summary>
        public float Quantity
        {
            get { return quantity; }
            set { quantity = value; }
        }

        /// <summary>
        /// Quantity as a whole number of items, rounded.
        /// </summary>
        public int ItemQuantity
        {
            get { return Mathf.RoundToInt(quantity); }
        }

        public float Weight
        {
            get { return weight; }
            set { weight = value; }
        }

        public override string ToString()
        {
            return string.Format("[GatchaTableItem: ItemType={0}, ItemKey={1}, Quantity={2}, Weight={3}]", ItemType, ItemKey, Quantity, Weight);
        }
    }
}
