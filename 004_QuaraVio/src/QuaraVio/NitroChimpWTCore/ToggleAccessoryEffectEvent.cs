/*
 * Declares the accessory effect toggle event, carrying AccessoryEffectArgument as its payload.
 */
using UnityEngine;
using QuaraVio.Core.EventAggregator;
using QuaraVio.NitroChimpWTCore.Model;

namespace QuaraVio.NitroChimpWTCore
{
	public class ToggleAccessoryEffectEvent : CompositeUnityBaseEvent<AccessoryEffectArgument> {}
}
