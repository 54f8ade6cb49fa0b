/*
 * Language choices: English, Spanish and Portuguese codes.
 */
namespace QuaraVio.NitroChimpWTCore.Model
{
    public enum LanguageOption
    {
        EN,
        ES,
        PT
    }
}
