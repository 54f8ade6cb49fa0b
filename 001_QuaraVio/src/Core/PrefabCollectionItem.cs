/*
 * Named prefab entry for asset collections. Key reads and writes the serialized name, which
 * defaults to "NewItem", and ResetPurchaseData has an empty body.
 */
using System;
using UnityEngine;
using QuaraVio.Contracts;

namespace QuaraVio.Core
{
    [Serializable]
    public class PrefabCollectionItem : IAssetCollectionItem
    {
        public string name = "NewItem";

        public GameObject prefab;

        public string Key
        {
            get
            {
                return name;
            }

            set
            {
                name = value;
            }
        }

        public virtual void ResetPurchaseData()
        {
        }
    }
}
