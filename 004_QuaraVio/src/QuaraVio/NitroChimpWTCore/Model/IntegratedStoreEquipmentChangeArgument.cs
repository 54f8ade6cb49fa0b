/*
 * Bundles the vehicle and character definitions of an equipment change, plus a ForceReload flag,
 * into one argument object.
 */
namespace QuaraVio.NitroChimpWTCore.Model
{
    public class IntegratedStoreEquipmentChangeArgument
    {
        public IntegratedStoreEquipmentChangeArgument() { }
        public MotorcyleBaseDefinition Vehicle { get; set; }
        public CharacterBaseDefinition Character { get; set; }
        public bool ForceReload { get; set; }
    }
}
