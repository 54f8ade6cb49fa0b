/*
 * Declares the coin pickup event, carrying CoinPickupEventArguments as its payload type.
 */
using UnityEngine;
using QuaraVio.NitroChimpWTCore.Events;

namespace QuaraVio.NitroChimpWTCore
{
	public class CoinPickupEvent : QuaraVio.Core.EventAggregator.CompositeUnityBaseEvent<CoinPickupEventArguments> {}
}
