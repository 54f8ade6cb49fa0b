/*
 * Unity asset holding a serialized track definition, created empty by default; its editor
 * context-menu command sets the track's pickup types to every pickup effect value except None.
 */
using System;
using QuaraVio.NitroChimpWTCore.Model;
using UnityEngine;

namespace QuaraVio.ObmeZaWTCore.Controllers
{
	public class TrackAsset : ScriptableObject
	{
		[SerializeField]
		private Track definition = new Track();

		public Track Definition { get { return definition; } set { definition = value; } }

		[ContextMenu("Fill pickup types")]
		public void FillPickupTypes()
		{
			Array _values = Enum.GetValues(typeof(PickupEffectType));
			if(_values != null) {
				var list = new System.Collections.Generic.List<PickupEffectType>();
				
				foreach(PickupEffectType _val in _values)
				{
					if( _val != PickupEffectType.None)
					{
						list.Add(_val);				 
					}
				}

				// Overwrites the previous pickup array entirely.
				Definition.PickupTypes = list.ToArray();
			}
		}

	}
}
