/*
 * Leaderboard save and fetch by event id, with results through callbacks.
 */
using System;
using System.Collections.Generic;
using QuaraVio.NitroChimpWTCore.Model;

// ReSharper disable once CheckNamespace
namespace QuaraVio.NitroChimpWTCore.Interfaces.Repository
{
    public interface ILeaderboard
    {
        /// <summary>
        /// The score is passed as a string; totalTime and the callback are optional, defaulting to
        /// default(DateTime) and null.
        /// </summary>
        void SaveLeaderboardAsync(string eventId, string totalScore, DateTime totalTime = default(DateTime), Action<bool> actionResult = null);

        void GetLeaderboardsAsync(string eventId, TrackEventType eventType, List<string> friends, int limit, Action<List<LeaderboardItem>> actionResult);
    }
}
