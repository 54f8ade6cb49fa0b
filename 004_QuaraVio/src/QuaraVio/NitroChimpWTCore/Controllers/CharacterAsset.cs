/*
 * Keeps a character definition as JSON text in a ScriptableObject asset. On first read, fastJSON
 * decodes the text into an object that is then cached. The setter stores a new object and writes
 * it back to the text. FixAssembly rewrites the stored text in place.
 */
namespace QuaraVio.NitroChimpWTCore.Controllers
{
	using UnityEngine;
	using fastJSON;
	using QuaraVio.NitroChimpWTCore.Model;

    /// <summary>
    /// Character asset holds the definition.
    /// </summary>
    public class CharacterAsset : ScriptableObject
	{
		[SerializeField]
		protected string serializedDefinition;

		private CharacterBaseDefinition definitionCache;

        /// <summary>
        /// The character definition.
        /// </summary>
        /// <value>Character definition.</value>
		public CharacterBaseDefinition Definition
		{
			get
			{
				// Decoding happens once. Later changes to serializedDefinition are not seen while
				// a cached object exists. Empty text returns null each time.
				if (definitionCache == null && !string.IsNullOrEmpty(serializedDefinition))
				{
					definitionCache = JSON.Instance.ToObject(serializedDefinition, typeof(CharacterBaseDefinition), new JSONParameters()) as CharacterBaseDefinition;
				}

				return definitionCache;
			}

			set
			{
				definitionCache = value;
                UpdateSerializedData();
			}
		}

        /// <summary>
        /// Updates the serialized data.
        /// </summary>
        public void UpdateSerializedData()
        {
            if (definitionCache != null)
            {
                // With no cached object, the stored text keeps its current value.
                serializedDefinition = JSON.Instance.ToJSON(definitionCache, new JSONParameters());
            }
        }

        /// <summary>
        /// Fixs the assembly.
        /// </summary>
        [ContextMenu("Fix assembly type")]
        public void FixAssembly()
        {
            if (!string.IsNullOrEmpty(serializedDefinition))
            {
                // Only the stored text changes here, and definitionCache is not rebuilt from it.
                serializedDefinition = FixAssemblyType.FixDefinitionAssembly(serializedDefinition);
                UpdateSerializedData();
            }
        }
	}
}
