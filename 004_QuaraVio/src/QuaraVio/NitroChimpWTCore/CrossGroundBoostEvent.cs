/*
 * Defines the ground boost event; its payload holds a scalar force, a force vector and whether the
 * boost was manual.
 */
using UnityEngine;
using QuaraVio.Core.EventAggregator;

namespace QuaraVio.NitroChimpWTCore
{
	public class CrossGroundBoostArgument
	{
		public float Force {get;set;}
		public Vector3 ForceVector {get; set;}
		public bool IsManualBoost { get; set; }
	}

	/// <summary>
	/// Cross ground boost event.
	/// </summary>
	public class CrossGroundBoostEvent : CompositeUnityBaseEvent<CrossGroundBoostArgument> {}
}
