/*
 * Holds one leaderboard entry under an AzureItemKey, pairing a racer name with a score that is
 * kept as text.
 */
using QuaraVio.NitroChimpWTCore;
using System;
namespace QuaraVio.NitroChimpWTCore.Model
{
    public class LeaderboardItem : AzureItemKey
    {

        public LeaderboardItem() { }
        public string RacerName { get; set; }
        public string TotalScore { get; set; }
        /// <summary>
        /// Rebuilt from TotalTimeTicks on each read, so only the ticks value is stored and set.
        /// </summary>
        public DateTime TotalTime { get { return new DateTime(TotalTimeTicks); } }
        public long TotalTimeTicks  { get; set; }
    }
}
