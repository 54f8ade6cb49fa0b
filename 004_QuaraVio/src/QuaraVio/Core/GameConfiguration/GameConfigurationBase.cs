using System;
using QuaraVio.Contracts.Repository;
using QuaraVio.Contracts.Util;

namespace QuaraVio.Core.GameConfiguration
{
    /// <summary>
    /// Base of a game's configuration as a repository entity: its id, version and the time it was
    /// last changed, kept as text so it serializes.
    /// </summary>
    public abstract class GameConfigurationBase : IRepositoryEntityBase
    {
        private string id;
        private int itemVersion;
        private string modifiedDateString;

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

        /// <summary>
        /// Marks the configuration as changed now.
        /// </summary>
        protected void UpdateModifiedTime()
        {
            modifiedDateString = DateTime.Now.ConvertToSerializedString();
        }
    }
}
