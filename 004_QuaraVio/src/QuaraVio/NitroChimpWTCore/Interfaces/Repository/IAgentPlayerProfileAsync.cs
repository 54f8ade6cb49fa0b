/*
 * Fetches AI racer profiles and an integer pair for a user, returning results through callbacks.
 */
using System;
using System.Collections.Generic;

namespace QuaraVio.NitroChimpWTCore.Interfaces.Repository
{
    public interface IAgentPlayerProfileAsync
    {
        void GetAIProfiles(string userId, List<string> friends, int totalRacers, Action<List<PlayerProfileTable>> actionResult);

        void GetControlGroupDebugAsync(string userId, Action<int, int> actionResult);
    }
}
