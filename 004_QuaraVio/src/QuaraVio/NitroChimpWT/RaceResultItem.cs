/*
 * Data holder for one racer's row in race results: position, names, score, time, and whether it
 * belongs to the player or a tournament. HasSnapShot reports whether a social picture has been
 * set.
 */
namespace QuaraVio.NitroChimpWT
{
	using System;
	using UnityEngine;

    public class RaceResultItem
    {

        public RaceResultItem()
        { }

        public bool FinishedRace { get; set; }

        public bool IsPlayerVehicle { get; set; }

        public bool IsTournamentResult { get; set; }

        public int RacePosition { get; set; }

        public String ID { get; set; }

        public String RacerName { get; set; }

        public String RaceTeamName { get; set; }

        public String TotalScore { get; set; }

        public DateTime TotalTime { get; set; }

        /// <summary>
        /// True only after SocialSnapShot has been assigned a non-null texture.
        /// </summary>
        public bool HasSnapShot
        {
            get
            {
                return SocialSnapShot != null;
            }
        }

        public Texture SocialSnapShot { get; set; }

        public int Index { get; set; }

        public String RacerId { get; set; }

        public int Cylinders { get; set; }

    }
}
