/*
 * Parameterless event published once a character dialog has loaded.
 */
namespace QuaraVio.NitroChimpWTCore.Events
{
    using QuaraVio.Core.EventAggregator;

    public class CharacterDialogLoaded : CompositeUnityBaseEvent
    {
    }
}
