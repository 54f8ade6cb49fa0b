using System;
using System.Xml.Serialization;
using UnityEngine;
using QuaraVio.Contracts.Repository;
using QuaraVio.Core;

namespace QuaraVio.NitroChimpWTCore
{
    /// <summary>
    /// What every equippable part has: its id, the prefab and bundle it loads from, and the
    /// reference point it sits on, which is also the slot it takes on its vehicle or character.
    /// </summary>
    [Serializable]
    public class BasePart : IItem
    {
        [SerializeField]
        private string id;
        [SerializeField]
        private int itemVersion;
        [SerializeField]
        private string partName;
        [SerializeField]
        private string partPrefabAbsolutePath;
        [SerializeField]
        private string partBundleAbsolutePath;
        [SerializeField]
        private string partReferencePointName;

        /// <summary>
        /// An empty or null id is replaced with a fresh Guid on first read, so every part reports a
        /// non-empty Id.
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

        public string PartName
        {
            get { return partName; }
            set { partName = value; }
        }

        public virtual string PartPrefabAbsolutePath
        {
            get { return partPrefabAbsolutePath; }
            set { partPrefabAbsolutePath = value; }
        }

        public virtual string PartBundleAbsolutePath
        {
            get { return partBundleAbsolutePath; }
            set { partBundleAbsolutePath = value; }
        }

        /// <summary>
        /// Name of the reference point the part is attached to. Two parts with the same name take
        /// the same slot, so equipping one replaces the other.
        /// </summary>
        public virtual string PartReferencePointName
        {
            get { return partReferencePointName; }
            set { partReferencePointName = value; }
        }

        /// <summary>
        /// The prefab path relative to a Resources folder and without extension; empty when no
        /// prefab path is set.
        /// </summary>
        [XmlIgnore]
        public string PartPrefabRelativePath
        {
            get
            {
                string absolutePath = PartPrefabAbsolutePath;
                return string.IsNullOrEmpty(absolutePath) ? string.Empty : absolutePath.GetResourcesRelativePath();
            }
        }
    }
}
