/*
 * Ground surface kinds under a vehicle, with None at zero.
 */
namespace QuaraVio.NitroChimpWTCore.Model
{
    public enum SurfaceType
    {
        None,
        Dirt,
        Mud,
        Asphalt,
        Snow
    }
}
