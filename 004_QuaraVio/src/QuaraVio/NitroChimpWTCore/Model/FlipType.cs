/*
 * Flip direction: None, Front or Back, numbered 0 to 2.
 */
namespace QuaraVio.NitroChimpWTCore.Model
{
    public enum FlipType
    {
        None,
        Front,
        Back
    }
}
