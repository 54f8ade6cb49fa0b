/*
 * Steering input modes: Buttons, Screen or Acelerometer, numbered 0 to 2.
 */
namespace QuaraVio.NitroChimpWTCore.Model
{
    public enum SteerOption
    {
        Buttons,
        Screen,
        Acelerometer
    }
}
