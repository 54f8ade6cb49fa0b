/*
 * Turns a RaceEvent into its localised rule text from the "HUD" language table. A TournamentEvent
 * always gets the tournament rule. Other events choose a key by their TrackEventType, and types
 * that are not listed fall back to RULE_RACE. Values that are not a RaceEvent give an empty
 * string.
 */
namespace QuaraVio.NitroChimpWT.ValueConverters
{
    #region Using Statements
    using Core;
    using UnityEngine;
    using Core.Binding;
    using NitroChimpWTCore.Model;

    #endregion

    /// <summary>
    /// Converts a event type to a string containing the proper rule text
    /// </summary>
    [AddComponentMenu("NitroChimpWT/Value Converters/TrackEventType To String")]
    public class TrackEventTypeToRuleStringValueConverter : ValueConverterBase
    {
        #region Private Variables
        /// <summary>
        /// Localisation keys for each rule; SpeedCup and EnduroCross share RULE_RACE, the same key
        /// as the fallback.
        /// </summary>
        private string vsText = "RULE_VS";
        private string speedCupText = "RULE_RACE";
        private string tournamentText = "RULE_TOURNAMENT";
        private string timeAttackText = "RULE_TIME_ATTACK";
        private string eliminationText = "RULE_ELIMINATION";
        private string enduroCrossText = "RULE_RACE";
        private string styleCupText = "RULE_STYLE";
        #endregion

        #region Main Methods
        public override object ConvertTo(object originalValue)
        {
            string result = string.Empty;

            RaceEvent originalEvent = originalValue as RaceEvent;
            if (originalEvent != null)
            {
                // Fallback key for event types the switch does not list.
                string localizationKey = "RULE_RACE";

                TrackEventType eventType = originalEvent.EventType;

                // Checked ahead of the switch, so a TournamentEvent gets the tournament text
                // whatever its EventType is.
                if (originalEvent is TournamentEvent )
                {
                    localizationKey = tournamentText;
                }
                else 
                {
                    switch(eventType)
                    {
                        case TrackEventType.SpeedCup:
                        {
                            localizationKey = speedCupText;
                            break;
                        }
                        case TrackEventType.HeadToHead:
                        {
                            localizationKey = vsText;
                            break;
                        }
                        case TrackEventType.TimeAttack:
                        {
                            localizationKey = timeAttackText;
                            break;
                        }
                        case TrackEventType.Elimination:
                        {
                            localizationKey = eliminationText;
                            break;
                        }
                        case TrackEventType.EnduroCross:
                        {
                            // EnduroCross looks up enduroCrossText here.
                            localizationKey = enduroCrossText;
                            break;
                        }
                        case TrackEventType.StyleCup:
                        {
                           localizationKey = styleCupText;
                            break;
                        }
                        default:
                            break;
                    }
                }
                // For example, a HeadToHead event looks up RULE_VS, and an unlisted type looks up
                // RULE_RACE.
                result = Quavarel.Language.Get(localizationKey, "HUD");
            }
            return result;
        }
        #endregion
    }
}
