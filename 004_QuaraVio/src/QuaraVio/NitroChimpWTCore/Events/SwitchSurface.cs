/*
 * Defines the surface switch event; its payload describes the surface, exit and default flags,
 * surface braking settings, a target speed and brake torque bounds.
 */
using UnityEngine;

using QuaraVio.NitroChimpWTCore.Events;
using QuaraVio.NitroChimpWTCore.Model;
using QuaraVio.Core.EventAggregator;
using QuaraVio.Core;

namespace QuaraVio.NitroChimpWTCore.Events
{
	public class SwitchSurfaceArguments
	{
		public SurfaceType Surface { get; set; }
		public bool IsOnExit { get; set; }
		public bool IsDefaultSurface { get; set; }
		public bool EnableSurfaceBreaking { get; set; }
		public float TargetSpeed { get; set; }
		public float BreakTorqueMin { get; set; }
		public float BreakTorqueMax { get; set; }
		public float BreakTorqueMultiplier { get; set; }

		public SwitchSurfaceArguments()
		{
			// The multiplier is the only field given a starting value: it is 1 unless set, while
			// every other float starts at 0.
			BreakTorqueMultiplier = 1f;
		}
	}

	public class SwitchSurface : CompositeUnityBaseEvent<SwitchSurfaceArguments> {}
}
