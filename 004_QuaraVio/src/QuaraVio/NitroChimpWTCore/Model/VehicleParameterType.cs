/*
 * Vehicle stat kinds: None, then Speed, Acceleration, Handling and Turbo.
 */
using UnityEngine;

namespace QuaraVio.NitroChimpWTCore.Model
{
    public enum VehicleParameterType
    {
        None,
        Speed,
        Acceleration,
        Handling,
        Turbo
    }
}
