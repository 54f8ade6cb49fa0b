using QuaraVio.NitroChimpWTCore.Model;

namespace QuaraVio.NitroChimpWTCore.Interfaces
{
    /// <summary>
    /// What a race needs from the definition of the character riding a vehicle: who it is, how
    /// the AI drives it, its surprise box odds by race position and its experience bonus.
    /// </summary>
    public interface ICharacterDefinition
    {
        string Id { get; }
        string Name { get; }
        string RaceTeamName { get; }

        AIProfile CharacterAIProfile { get; }

        /// <summary>
        /// Surprise box weights for the race leader.
        /// </summary>
        CharacterPickupProbability CharacterPickupAhead { get; }

        /// <summary>
        /// Surprise box weights for a racer close behind the racer one place ahead.
        /// </summary>
        CharacterPickupProbability CharacterPickupBehind { get; }

        /// <summary>
        /// Surprise box weights for a racer far behind the racer one place ahead.
        /// </summary>
        CharacterPickupProbability CharacterPickupExtraBehind { get; }

        /// <summary>
        /// Whole percent added to the experience earned, summed over the worn accessories.
        /// </summary>
        int TotalPercentExperiencePointsAdd { get; }
    }
}
