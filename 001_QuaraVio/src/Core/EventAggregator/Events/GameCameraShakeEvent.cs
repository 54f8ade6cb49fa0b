/*
 * An event type for camera shakes plus its payload. The soft preset uses time 0.2 and magnitude
 * 0.2 on every axis; the hard preset uses 0.3 for both.
 */
using UnityEngine;

namespace QuaraVio.Core.EventAggregator.Events 
{
	public class GameCameraShakeEvent : CompositeUnityBaseEvent<GameCameraShakeArguments> 
	{
		public const float SOFT_SHAKE_TIME = 0.2f;
		public const float HARD_SHAKE_TIME = 0.3f;
		public static readonly Vector3 SOFT_MAGNITUDE = Vector3.one * 0.2f;
		public static readonly Vector3 HARD_MAGNITUDE = Vector3.one * 0.3f;
	}

	public class GameCameraShakeArguments 
	{
		public object Data { get; set; }
		public float EffectTime { get; set; }
		public Vector3 EffectMagnitude { get; set; }
	}
}
