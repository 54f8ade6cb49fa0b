/*
 * Race event of tournament type that holds the race event assets making up the tournament.
 * Subclasses can override the two tournament-kind flags.
 */
using System;
using UnityEngine;
using QuaraVio.NitroChimpWTCore.Controllers;

namespace QuaraVio.NitroChimpWTCore.Model
{
	[Serializable()]
	public class TournamentEvent : RaceEvent
	{
		[SerializeField] private RaceEventAsset[] raceEvents;

        /// <summary>
        /// An Tournament Event should have events assigned to it via RaceEvents property
        /// </summary>
        public RaceEventAsset[] RaceEvents 
        { 
            get{ return raceEvents;}
            set{ raceEvents = value;}
        }

        public virtual bool IsSpecialOrDailyTournament
        {
            // Both kind flags are false here and only become true in subclasses that override
            // them.
            get { return false; }
        }

        public virtual bool IsRegularEndgameTournament
        {
            get { return false; }
        }

        public override TrackEventType EventType
        {
            // The getter always reports Tournament, whatever was passed to the setter.
            get { return TrackEventType.Tournament; }
            set { base.EventType = value; }
        }
    }
}
