/*
 * Race event profile for a tournament that tracks which event is current and keeps the results of
 * each event played. DefaultTournamentProfile builds a fresh profile with a new GUID id, zero
 * points, index 0 and empty result lists. ResetTournamentResults restarts the run without changing
 * the id or best score. TournamentScoreForPlayer searches the racer results inherited from
 * RaceEventProfile.
 */
using System;
using System.Collections.Generic;
using QuaraVio.Core;
using UnityEngine;

namespace QuaraVio.NitroChimpWTCore.Model
{
    public class TournamentProfile : RaceEventProfile
    {
        [UnityEngine.SerializeField] private int currentEventIndex;
        [UnityEngine.SerializeField] private List<TournamentEventResult> tournamentEventsResults;

        public int CurrentEventIndex
        {
            get { return currentEventIndex; }
            set { currentEventIndex = value; }
        }

        public TournamentEventResult[] TournamentEventsResults
        {
            // Returns a copy of the list as an array, and the setter copies the given array into a
            // new list.
            get { return tournamentEventsResults.ToArray(); }
            set { tournamentEventsResults = new List<TournamentEventResult>(value); }
        }

        public List<TournamentEventResult> TournamentEventResultsList
        {
            // Returns the live list, so changes through it alter the profile.
            get { return tournamentEventsResults; }
        }

        public static TournamentProfile DefaultTournamentProfile()
        {
            TournamentProfile tournamentProfile = new TournamentProfile();
            tournamentProfile.Id = Guid.NewGuid().ToString();
            tournamentProfile.CurrentEventIndex = 0;
            tournamentProfile.BestScore = new EventPointsScore {PointsScore=0};
            tournamentProfile.tournamentEventsResults = new List<TournamentEventResult>();
            // Both result lists start empty instead of null, so the array getter and the player
            // lookup can run on a fresh profile.
            tournamentProfile.racersEventResults = new List<EventRacerResults>();
            
            return tournamentProfile;
        }

        public void ResetTournamentResults()
        {
            // The list is created here if it is missing, so a reset always leaves an empty list.
            if (tournamentEventsResults == null)
            {
                tournamentEventsResults = new List<TournamentEventResult>();
            }
            tournamentEventsResults.Clear();
            // Only the player's racer id is cleared, and BestScore and the racer results list are
            // left as they were.
            PlayerEventResult.RacerId = string.Empty;
            CurrentEventIndex = 0;
        }

        public EventRacerResults TournamentScoreForPlayer(string playerId)
        {
            EventRacerResults racerResults = null;
            // Linear scan that returns the first racer whose RacerId equals playerId, or null if
            // none does.
            for (int i = 0; i < RacersEventResultsList.Count;i++ )
            {
                if (RacersEventResultsList[i].RacerId == playerId)
                {
                    racerResults = RacersEventResultsList[i];
                    break;
                }
            }
            return racerResults;
        }
    }
}
