/*
 * Declares the finish-line crossing event, whose payload is a single int value.
 */
using UnityEngine;
using QuaraVio.Core;
using QuaraVio.Core.EventAggregator;
using QuaraVio.Core.EventAggregator.Events;

namespace QuaraVio.NitroChimpWTCore
{
	public class CrossFinishLineEvent : CompositeUnityBaseEvent<int> {}
}
