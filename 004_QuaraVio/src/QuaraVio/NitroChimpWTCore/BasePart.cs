using System;
using QuaraVio.Contracts.Repository;
using UnityEngine;

namespace QuaraVio.NitroChimpWTCore
{
    /// <summary>
    /// A part sold in the store and fitted on a vehicle or a character: its id, its name, the
    /// reference point it is fitted on, and where its prefab is loaded from (the resources path
    /// or the asset bundle path). Part sets made of several pieces override the single values.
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
        private string partReferencePointName;

        [SerializeField]
        private string partPrefabAbsolutePath;

        [SerializeField]
        private string partBundleAbsolutePath;

        /// <summary>
        /// An empty or null id is replaced with a new Guid on first read, so every part has one.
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
        /// A negative version reads back as 1.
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

        /// <summary>
        /// The id of the reference point of the vehicle or character the part is fitted on.
        /// </summary>
        public virtual string PartReferencePointName
        {
            get { return partReferencePointName; }
            set { partReferencePointName = value; }
        }

        /// <summary>
        /// Where the part's prefab is loaded from when it comes with the build.
        /// </summary>
        public virtual string PartPrefabAbsolutePath
        {
            get { return partPrefabAbsolutePath; }
            set { partPrefabAbsolutePath = value; }
        }

        /// <summary>
        /// Where the part's prefab is loaded from when it comes in an asset bundle.
        /// </summary>
        public virtual string PartBundleAbsolutePath
        {
            get { return partBundleAbsolutePath; }
            set { partBundleAbsolutePath = value; }
        }
    }
}
