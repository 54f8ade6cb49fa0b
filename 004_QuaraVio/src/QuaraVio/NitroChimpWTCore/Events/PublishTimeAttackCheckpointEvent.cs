/*
 * Declares the time attack checkpoint event, which has no payload type.
 */
using UnityEngine;
using QuaraVio.Core.EventAggregator;
using QuaraVio.NitroChimpWTCore.Events;

namespace QuaraVio.NitroChimpWTCore.Events
{
	public class PublishTimeAttackCheckpointEvent : CompositeUnityBaseEvent{}
}
