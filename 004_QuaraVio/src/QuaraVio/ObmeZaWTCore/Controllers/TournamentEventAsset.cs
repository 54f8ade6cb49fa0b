/*
 * Unity asset pairing a serialized tournament event definition with the race event asset that
 * unlocks it; an editor context-menu command fills the event's pickups with every pickup effect
 * type except None.
 */
using System;
using QuaraVio.NitroChimpWTCore.Model;
using UnityEngine;
using QuaraVio.NitroChimpWTCore.Controllers;

namespace QuaraVio.ObmeZaWTCore.Controllers
{
	public class TournamentEventAsset : ScriptableObject
	{
		[SerializeField]
		private TournamentEvent definition;
		[SerializeField]
		private RaceEventAsset unlockedByRaceEvent;

		public TournamentEvent Definition { get { return definition; } set { definition = value; } }
		public RaceEventAsset UnlockedByRaceEvent { get { return unlockedByRaceEvent; } set { unlockedByRaceEvent = value; } }

		[ContextMenu("Fill pickup types")]
		public virtual void FillPickupTypes()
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

				// Replaces any existing pickup array outright rather than merging with it.
				Definition.EventPickups = list.ToArray();
			}

		}

	}
}
