/*
 * Holds a callback with a target time, a repeat flag, a running time and a pause flag, with no
 * timing logic of its own.
 */
using System;

namespace QuaraVio.Core
{
	public class TimeEvent
	{
		public TimeEvent(Action timeEventDelegate, float time, bool repeat)
		{
			this.TimeEventDelegate = timeEventDelegate;
			this.TargetTime = time;
			this.Repeat = repeat;
		}

		public Action TimeEventDelegate { get; set; }
		public float TargetTime { get; set; }
		public bool Repeat { get; set; }
		/// <summary>
		/// The constructor does not set this, so it starts at zero, and Paused starts false.
		/// </summary>
		public float Time { get; set; }
		public bool Paused { get; set; }
	}
}
