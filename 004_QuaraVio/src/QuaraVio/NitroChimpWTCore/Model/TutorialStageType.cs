/*
 * Tutorial stages from Acceleration at 1 to Final at 5, then Overall at 6.
 */
namespace QuaraVio.NitroChimpWTCore.Model
{
    public enum TutorialStageType
    {
        None = 0,
        Acceleration,
        Stunts,
        Boost,
        Items,
        Final,

        Overall
    }
}
