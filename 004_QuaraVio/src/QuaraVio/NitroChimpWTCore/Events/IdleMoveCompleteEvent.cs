/*
 * Declares the idle-move completion event, whose payload is a single float.
 */
using QuaraVio.Core.EventAggregator;
using UnityEngine;

namespace QuaraVio.NitroChimpWTCore.Events
{
	public class IdleMoveCompleteEvent : CompositeUnityBaseEvent<float> {}
}
