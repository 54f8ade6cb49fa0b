/*
 * Values run from Rival 0 to Hard 4 and are not sorted easy to hard.
 */
namespace QuaraVio.NitroChimpWTCore.Model
{
    public enum AIType
    {
        Rival,
        Medium,
        Easy,
        SuperEasy,
        Hard
    }
}
