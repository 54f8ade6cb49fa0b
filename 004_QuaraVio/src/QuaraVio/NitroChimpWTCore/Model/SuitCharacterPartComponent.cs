/*
 * Plain data holder pairing a ragdoll renderer type with two prefab path strings.
 */
using UnityEngine;
using QuaraVio.Core;

namespace QuaraVio.NitroChimpWTCore.Model
{
    public class SuitCharacterPartComponent
    {
        /// <summary>
        /// Renderer type this component's material applies to.
        /// </summary>
        private RagdollRendererType suitMaterialType;

        /// <summary>
        /// Path used when the prefab comes from resources; the next field holds the path used with
        /// a bundle.
        /// </summary>
        private string prefabResourceAbsolutePath;

        private string prefabBundleAbsolutePath;

        public RagdollRendererType SuitMaterialType
        {
            get{ return suitMaterialType; }
            set{ suitMaterialType = value; }
        }

        public string PrefabResourceAbsolutePath
        {
            get{ return prefabResourceAbsolutePath; }
            set{ prefabResourceAbsolutePath = value; }
        }

        public string PrefabBundleAbsolutePath
        {
            get{ return prefabBundleAbsolutePath; }
            set{ prefabBundleAbsolutePath = value; }
        }		
    }
}
