/*
 * Defines a map-point purchase unlock event whose payload pairs the unlocked MapPoint with an
 * array of RaceEventAsset entries.
 */
using QuaraVio.Core.EventAggregator;

using QuaraVio.Core.Map;
using QuaraVio.NitroChimpWTCore.Controllers;

public class MapPointPurchaseUnlockEvent : CompositeUnityBaseEvent<MapPointPurchaseUnlockEventParams>
{
}

public class MapPointPurchaseUnlockEventParams
{
	public MapPoint Point { get; set; }
	public RaceEventAsset[] Events { get; set; }
}
