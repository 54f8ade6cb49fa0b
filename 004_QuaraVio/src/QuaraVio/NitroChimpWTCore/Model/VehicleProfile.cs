using System;

namespace QuaraVio.NitroChimpWTCore.Model
{
    /// <summary>
    /// A vehicle as saved on the server: its id and the upgrade level of each of its parameters.
    /// The definition is rebuilt from the store catalogue by PlayerProfileMapper.
    /// </summary>
    [Serializable]
    public class VehicleProfile
    {
        public string id;
        public VehicleProfileParameter[] vehicleParameters = new VehicleProfileParameter[0];

        /// <summary>
        /// One parameter: its type, as the int value of the parameter type, and its level.
        /// </summary>
        [Serializable]
        public class VehicleProfileParameter
        {
            public int type;
            public int level;
        }
    }
}
