/*
 * Character ids; 2 is skipped, so Fox is 3 and MoleKing is 8.
 */
namespace QuaraVio.NitroChimpWTCore.Model
{
    public enum CharacterType
    {
        Nitro = 0,
        Mongo,
        Fox = 3,
        Minion1,
        Rex,
        Unused,
        Tanuki,
        MoleKing,
    }
}
