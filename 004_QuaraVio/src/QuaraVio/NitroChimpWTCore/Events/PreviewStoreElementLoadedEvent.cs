/*
 * Declares the preview-loaded event, reusing DisplayStoreElementArgument, the same payload type
 * the store display event carries.
 */
using UnityEngine;
using QuaraVio.Core.EventAggregator;

using QuaraVio.NitroChimpWTCore.Model;
using QuaraVio.NitroChimpWTCore.Events;

namespace QuaraVio.NitroChimpWTCore.Events
{
	public class PreviewStoreElementLoadedEvent : CompositeUnityBaseEvent<DisplayStoreElementArgument> {}
}
