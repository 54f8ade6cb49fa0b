/*
 * Holds a pickup's item index and whether to show the roullette.
 */
using UnityEngine;
using QuaraVio.Core.EventAggregator;

namespace QuaraVio.NitroChimpWTCore.Events
{
	public class PickupDetailArguments
	{
		public int ItemIndex { get; set; }
		public bool ShowRoullette { get; set; }
	}
}
