/*
 * Defines the store display event; its payload can name a character, vehicle, part or prefab path,
 * plus flags for showing detail and loading pre-race detail.
 */
using QuaraVio.Core.EventAggregator;
using QuaraVio.NitroChimpWTCore.Model;

namespace QuaraVio.NitroChimpWTCore.Events
{

	public class DisplayStoreElementArgument
	{
		public CharacterBaseDefinition Character { get; set; }
		public MotorcyleBaseDefinition Vehicle { get; set; }
		public BasePart Part { get; set; }
		public string PrefabAbsolutePath { get; set; }
		public bool ShowDetail { get; set; }
		public bool LoadPreRaceDetail { get; set; }
	}

	public class DisplayStoreElementEvent : CompositeUnityBaseEvent<DisplayStoreElementArgument> {}
}
