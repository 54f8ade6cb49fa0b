/*
 * Server record keyed by AzureItemKey that carries a reward type, daily and pro tournament ids,
 * and two reward dates stored as long ticks with read-only DateTime views.
 */
using System;
using QuaraVio.Core;

namespace QuaraVio.NitroChimpWTCore.Model
{
    public class TournamentServerItem: AzureItemKey
    {
        public int RewardType {get;set;}

        public string TournamentIdDaily {get;set;}

        public string TournamentIdPro {get;set;}

        /// <summary>
        /// Zero ticks read as DateTime.MinValue.
        /// </summary>
        public DateTime DateRewardTournament{get{ return new DateTime(DateRewardTournamentTicks); }}
        public long DateRewardTournamentTicks{get;set;}

        public DateTime DateRewardTournamentPro{get{ return new DateTime(DateRewardTournamentProTicks); }}
        public long DateRewardTournamentProTicks{get;set;}
    }
}
