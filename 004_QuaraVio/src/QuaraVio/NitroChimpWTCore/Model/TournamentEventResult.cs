/*
 * Serializable result of one tournament event, holding the best score and a list of per-racer
 * results. It exposes that list both as an array copy and as the live list.
 */
using System;
using System.Collections.Generic;

namespace QuaraVio.NitroChimpWTCore.Model
{
    [Serializable()]
    public class TournamentEventResult
    {
        [UnityEngine.SerializeField] private EventScore bestScore;
        [UnityEngine.SerializeField] private List<EventRacerResults> eventRacersResults = new List<EventRacerResults>();

        public EventRacerResults[] EventRacersResults
        {
            // A new array is built on every read, so changes to it do not reach the stored list.
            get { return eventRacersResults.ToArray(); }
            // The incoming array is copied into a fresh list.
            set { eventRacersResults = new List<EventRacerResults>(value); }
        }

        public List<EventRacerResults> EventRacersResultsList
        {
            // Returns the stored list itself, so additions here change this result.
            get { return eventRacersResults; }
        }

        public EventScore BestScore
        {
            get { return bestScore; }
            set { bestScore = value; }
        }

        public override string ToString()
        {
            return string.Format("[TournamentEventResult: EventRacersResultsList={0}, BestScore={1}]", GetRacersResultList(), BestScore);
        }

        string GetRacersResultList()
        {
            string s = string.Empty;
            for(int i=0; i<EventRacersResultsList.Count; i++)
            {
                // Adds one numbered line per racer, starting at 0.
                s +=string.Format("Result {0}: {1}\n", i, EventRacersResultsList[i].ToString());
            }
            return s;
        }
    }
}
