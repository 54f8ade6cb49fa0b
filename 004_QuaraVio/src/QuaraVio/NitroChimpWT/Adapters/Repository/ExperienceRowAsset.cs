/*
 * Wraps one serialized ExperienceRow and can rewrite the assembly names inside its stored JSON.
 */
using System;
using QuaraVio.Contracts.Repository;
using QuaraVio.NitroChimpWTCore.Model;
using UnityEngine;

namespace QuaraVio.NitroChimpWT.Adapters.Repository
{
    /// <summary>
    /// Defines an experience asset collection
    /// </summary>
    [Serializable]
    public class ExperienceRowAsset : ItemAssetGeneric<ExperienceRow>
    {
        /// <summary>
        /// Fix assembly.
        /// </summary>
        public void FixAssembly()
        {
            if (!string.IsNullOrEmpty(serializeditem))
            {
                serializeditem = FixAssemblyType.FixDefinitionAssembly(serializeditem);
                // This writes back only if the item was already deserialized; otherwise the fixed
                // string itself is kept.
                UpdateSerializedData();
            }
        }
    }
}
