using QuaraVio.NitroChimpWTCore.Model;

namespace QuaraVio.Core.Gamification
{
    /// <summary>
    /// The upgradable parameters of a player's items. Their type numbers are the ones the saved
    /// profiles store, the same as VehicleParameterType's (Speed 1 to Turbo 4), so a saved type
    /// reads back as that vehicle parameter.
    /// </summary>
    public static class BaseParameter
    {
        public enum BaseParameterTypes
        {
            Speed = (int)VehicleParameterType.Speed,
            Acceleration = (int)VehicleParameterType.Acceleration,
            Handling = (int)VehicleParameterType.Handling,
            Turbo = (int)VehicleParameterType.Turbo
        }
    }
}
