using System;
using QuaraVio.Contracts.Repository;
using QuaraVio.Contracts.Util;

namespace QuaraVio.NitroChimpWTCore.Model
{
    /// <summary>
    /// One row of the experience table: a player level, the experience that completes it, and the
    /// resource caps of the level (the currency granted on reaching it and the most of each
    /// resource a player of this level can hold).
    /// </summary>
    [Serializable]
    public class ExperienceRow : IRepositoryEntityBase
    {
        private string id;
        private int itemVersion;
        private string modifiedDateString;
        private int level;
        private float maxExperienceValue;
        private ResourceCap[] resourceCaps = new ResourceCap[0];

        public ExperienceRow()
        {
            id = Guid.NewGuid().ToString();
        }

        #region IRepositoryEntityBase implementation

        public string Id
        {
            get { return id; }
            set { id = value; }
        }

        public int ItemVersion
        {
            get { return itemVersion; }
            set { itemVersion = value; }
        }

        public string ModifiedDateString
        {
            get { return modifiedDateString; }
            set { modifiedDateString = value; }
        }

        public DateTime ModifiedDate
        {
            get { return modifiedDateString.ParseSerializedStringToDateTime(); }
        }

        #endregion

        #region Properties

        public int Level
        {
            get { return level; }
            set { level = value; }
        }

        /// <summary>
        /// Experience that completes this level; the surplus carries into the next one.
        /// </summary>
        public float MaxExperienceValue
        {
            get { return maxExperienceValue; }
            set { maxExperienceValue = value; }
        }

        /// <summary>
        /// Never null: a null value is stored as an empty array.
        /// </summary>
        public ResourceCap[] ResourceCaps
        {
            get { return resourceCaps; }
            set { resourceCaps = value ?? new ResourceCap[0]; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// The first cap whose resource type is the given resource id, or null.
        /// </summary>
        public ResourceCap GetCapByResourceID(string resourceId)
        {
            ResourceCap result = null;

            for (int i = 0; i < resourceCaps.Length; i++)
            {
                if (resourceCaps[i] != null && resourceCaps[i].ResourceType == resourceId)
                {
                    result = resourceCaps[i];
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// The row before the first level: level 0, completed with no experience and without caps.
        /// </summary>
        public static ExperienceRow LevelZeroRow()
        {
            return new ExperienceRow { Level = 0, MaxExperienceValue = 0f };
        }

        #endregion
    }
}
