/*
 * Vehicle part that also records which pickup effect type it represents, kept in a
 * Unity-serialised field. The constructor starts it with an empty upgrade array rather than null.
 */
using System;
using UnityEngine;
using QuaraVio.NitroChimpWTCore;
using System.Xml.Serialization;
using QuaraVio.NitroChimpWTCore.Model;

namespace QuaraVio.NitroChimpWTCore
{
	[Serializable]
	public class PickupEffectPart : VehiclePart
	{
		#region Fields
		
		[SerializeField]
		private PickupEffectType effectType;

		#endregion

		#region Constructor(s)

		public PickupEffectPart()
		{
			PartUpgrades = new VehicleCompositePartUpgrade[0];
		}
		#endregion

		#region Properties
		
		public PickupEffectType EffectType
		{
			get
			{
				return effectType;
			}
			set
			{
				effectType = value;
			}
		}		
		#endregion
	}
}
