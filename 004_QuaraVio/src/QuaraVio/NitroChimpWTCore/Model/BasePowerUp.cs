using System;
using UnityEngine;
using QuaraVio.Contracts.Repository;

namespace QuaraVio.NitroChimpWTCore.Model
{
    /// <summary>
    /// A consumable power-up the store sells and the player takes into a race. PowerupType is the
    /// number of the PickupEffectType it fires (1 chilli, 7 super chilli, 0 none).
    /// </summary>
    [Serializable]
    public class BasePowerUp : IItem
    {
        [SerializeField]
        private string id;
        [SerializeField]
        private int itemVersion;
        [SerializeField]
        private int powerupType;
        [SerializeField]
        private int itemQuantity;

        /// <summary>
        /// An empty or null id is replaced with a fresh Guid on first read, so every power-up
        /// reports a non-empty Id.
        /// </summary>
        public string Id
        {
            get
            {
                if (string.IsNullOrEmpty(id))
                {
                    id = Guid.NewGuid().ToString();
                }
                return id;
            }
            set { id = value; }
        }

        /// <summary>
        /// A negative stored version reads back as 1 and is written back to the field.
        /// </summary>
        public int ItemVersion
        {
            get
            {
                if (itemVersion < 0)
                {
                    itemVersion = 1;
                }
                return itemVersion;
            }
            set { itemVersion = value; }
        }

        public int PowerupType
        {
            get { return powerupType; }
            set { powerupType = value; }
        }

        /// <summary>
        /// How many uses this entry stands for; adding it to a profile counts 0 or less as 1.
        /// </summary>
        public int ItemQuantity
        {
            get { return itemQuantity; }
            set { itemQuantity = value; }
        }
    }
}
