using System;
using UnityEngine;

namespace QuaraVio.NitroChimpWTCore
{
    /// <summary>
    /// A character accessory (helmet, suit, neck piece...). It belongs to one character, adds a
    /// percentage to the cash and experience earned in a race, and may forbid being worn together
    /// with a part on the paired Neck/MidSpine slot.
    /// </summary>
    [Serializable]
    public class CharacterPart : BasePart
    {
        [SerializeField]
        private string characterId;
        [SerializeField]
        private bool allowCombinedItems;
        [SerializeField]
        private int percentCashAdd;
        [SerializeField]
        private int percentExperiencePointsAdd;

        /// <summary>
        /// Id of the character definition this accessory is made for.
        /// </summary>
        public string CharacterId
        {
            get { return characterId; }
            set { characterId = value; }
        }

        /// <summary>
        /// False makes equipping this part remove any part on the paired Neck/MidSpine slot.
        /// </summary>
        public bool AllowCombinedItems
        {
            get { return allowCombinedItems; }
            set { allowCombinedItems = value; }
        }

        /// <summary>
        /// Whole percent added to the cash earned, e.g. 10 for +10%.
        /// </summary>
        public int PercentCashAdd
        {
            get { return percentCashAdd; }
            set { percentCashAdd = value; }
        }

        /// <summary>
        /// Whole percent added to the experience earned.
        /// </summary>
        public int PercentExperiencePointsAdd
        {
            get { return percentExperiencePointsAdd; }
            set { percentExperiencePointsAdd = value; }
        }
    }
}
