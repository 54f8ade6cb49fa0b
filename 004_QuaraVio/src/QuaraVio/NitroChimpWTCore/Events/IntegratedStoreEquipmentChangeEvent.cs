/*
 * Declares the integrated store equipment change event, carrying
 * IntegratedStoreEquipmentChangeArgument as its payload.
 */
using UnityEngine;
using QuaraVio.Core.EventAggregator;
using QuaraVio.NitroChimpWTCore.Model;

namespace QuaraVio.NitroChimpWTCore.Events
{
	public class IntegratedStoreEquipmentChangeEvent : CompositeUnityBaseEvent<IntegratedStoreEquipmentChangeArgument>{}
}
