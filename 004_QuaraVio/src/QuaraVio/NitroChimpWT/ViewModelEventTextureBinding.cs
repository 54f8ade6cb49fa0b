/*
 * Shows an icon for a race event by swapping the main texture of the cached material. Tournament
 * events are recognized by their class first, and every other race event is matched on its track
 * event type. Non-race values, types without a case, an unassigned texture or a missing material
 * all leave the current texture unchanged.
 */
using QuaraVio.NitroChimpWTCore.Model;
using UnityEngine;

namespace QuaraVio.NitroChimpWT
{
    public class ViewModelEventTextureBinding : ViewModelTextureBinding
    {
        /// <summary>
        /// One texture per event kind, assigned in the inspector. Any of them may be empty, and
        /// that kind then keeps whatever texture the material already had.
        /// </summary>
        [SerializeField]
        private Texture2D vsTexture;

        [SerializeField]
        private Texture2D speedCupTeture;

        [SerializeField]
        private Texture2D tournamentTexture;

        [SerializeField]
        private Texture2D timeAttackTexture;

        [SerializeField]
        private Texture2D eliminationTexture;

        [SerializeField]
        private Texture2D enduroCrossTexture;

        [SerializeField]
        private Texture2D styleCupTexture;

        /// <summary>
        /// Adds nothing beyond the base cleanup.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        protected override void AssignValue(object result)
        {
            // The incoming value is the bound property's result. Anything other than a RaceEvent
            // is ignored without clearing the texture.
            var raceEvent = result as RaceEvent;
            if (raceEvent != null)
            {
                var eventType = raceEvent.EventType;
                // The class check comes before the type switch, so a TournamentEvent gets the
                // tournament texture whatever its EventType is.
                if (raceEvent is TournamentEvent)
                {
                    if (tournamentTexture != null && MaterialCache != null)
                    {
                        MaterialCache.mainTexture = tournamentTexture;
                    }
                }
                else
                {
                    // Example: a plain RaceEvent with EventType TimeAttack sets timeAttackTexture.
                    // A type that is not listed here assigns nothing.
                    switch (eventType)
                    {
                        case TrackEventType.SpeedCup:
                            if (speedCupTeture != null && MaterialCache != null)
                            {
                                MaterialCache.mainTexture = speedCupTeture;
                            }
                            break;

                        case TrackEventType.HeadToHead:
                            if (vsTexture != null && MaterialCache != null)
                            {
                                MaterialCache.mainTexture = vsTexture;
                            }
                            break;

                        case TrackEventType.TimeAttack:
                            if (timeAttackTexture != null && MaterialCache != null)
                            {
                                MaterialCache.mainTexture = timeAttackTexture;
                            }
                            break;

                        case TrackEventType.Elimination:
                            if (eliminationTexture != null && MaterialCache != null)
                            {
                                MaterialCache.mainTexture = eliminationTexture;
                            }
                            break;

                        case TrackEventType.EnduroCross:
                            if (enduroCrossTexture != null && MaterialCache != null)
                            {
                                MaterialCache.mainTexture = enduroCrossTexture;
                            }
                            break;

                        case TrackEventType.StyleCup:
                            if (styleCupTexture != null && MaterialCache != null)
                            {
                                MaterialCache.mainTexture = styleCupTexture;
                            }
                            break;
                    }
                }
            }
        }
    }
}
