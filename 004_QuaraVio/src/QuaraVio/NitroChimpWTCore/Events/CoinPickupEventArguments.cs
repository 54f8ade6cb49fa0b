/*
 * Holds a coin pickup's award: coin count, player flag, pickup position and boost amount.
 */
using UnityEngine;

namespace QuaraVio.NitroChimpWTCore.Events
{
	public class CoinPickupEventArguments
	{
		public int CoinsAwarded {get; set;}
		public bool IsPlayer {get; set;}
		public Vector3 PickupPosition {get; set;}
		public float BoostToAward {get; set;}
	}
}
