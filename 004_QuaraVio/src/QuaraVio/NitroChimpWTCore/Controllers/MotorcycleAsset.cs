/*
 * Keeps a motorcycle definition as a JSON string in a serialized field and deserialises it lazily
 * into a cached object on first read. The setter and UpdateSerializedData write the cache back
 * into the string, which is the only part the asset persists. Changes made to the cached object
 * are therefore kept only after UpdateSerializedData runs.
 */
using QuaraVio.NitroChimpWTCore.Model;
using fastJSON;
using UnityEngine;

namespace QuaraVio.NitroChimpWTCore.Controllers
{
	public class MotorcycleAsset : ScriptableObject
	{
		private MotorcyleBaseDefinition definitionCache;
		
		[SerializeField]
		protected string serializedDefinition;

		public MotorcyleBaseDefinition Definition
		{
			get
			{
				if(definitionCache == null)
				{
					if(!string.IsNullOrEmpty(serializedDefinition))
					{
						// fastJSON rebuilds the object from the string. Because of the "as" cast,
						// a result of another type leaves the cache null, and the next read tries
						// again.
						definitionCache = JSON.Instance.ToObject(serializedDefinition,typeof(MotorcyleBaseDefinition), new JSONParameters()) as MotorcyleBaseDefinition;
					}
					else
					{
						// With no stored string, a new default definition is created and written
						// back at once.
						definitionCache = new MotorcyleBaseDefinition();
						UpdateSerializedData();
					}
				}

				return definitionCache;
			}
			set
			{
				definitionCache = value;
				UpdateSerializedData();
			}
		}

		public void UpdateSerializedData()
		{
			if(definitionCache != null)
			{
				serializedDefinition = JSON.Instance.ToJSON(definitionCache,new JSONParameters());
			}
		}
		
		[ContextMenu("Fix assembly type")]
		public void FixAssembly()
		{
			if(!string.IsNullOrEmpty(serializedDefinition))
			{
				serializedDefinition = FixAssemblyType.FixDefinitionAssembly(serializedDefinition);
				UpdateSerializedData();
			}
		}

        [ContextMenu("Copy bike leveling params")]
        public void CopyBikeLevelingParams()
        {
            // The clipboard holds a reference, not a copy. Paste re-serialises and reloads the
            // target definition, so the target keeps its own copy.
            MotorcyleBaseDefinition.bikeParamsClipboard = Definition.VehicleParameters;
        }

        [ContextMenu("Paste bike leveling params")]
        public void PasteBikeLevelingParams()
        {
            Definition.VehicleParameters = MotorcyleBaseDefinition.bikeParamsClipboard;
            UpdateSerializedData();
            // Clearing the cache makes the next read deserialise the string that was just written,
            // which replaces the clipboard reference.
            definitionCache = null;
        }
    }
}
