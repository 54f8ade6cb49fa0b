// Stand-in for Prime31's GPGManager: the Play Game Services plug-in's answers as static events,
// raised by the PlayGameServices stand-in.
using System;
using System.Collections.Generic;

namespace Prime31
{
    public static class GPGManager
    {
        public static event Action<string> authenticationSucceededEvent;

        public static event Action<string> authenticationFailedEvent;

        public static event Action<string, Dictionary<string, object>> submitScoreSucceededEvent;

        public static event Action<string, string> submitScoreFailedEvent;

        public static event Action<string, bool> incrementAchievementSucceededEvent;

        public static event Action<string, string> incrementAchievementFailedEvent;

        internal static void RaiseAuthenticationSucceeded(string playerName)
        {
            authenticationSucceededEvent?.Invoke(playerName);
        }

        internal static void RaiseAuthenticationFailed(string error)
        {
            authenticationFailedEvent?.Invoke(error);
        }

        internal static void RaiseSubmitScoreSucceeded(string leaderboardId, Dictionary<string, object> data)
        {
            submitScoreSucceededEvent?.Invoke(leaderboardId, data);
        }

        internal static void RaiseSubmitScoreFailed(string leaderboardId, string error)
        {
            submitScoreFailedEvent?.Invoke(leaderboardId, error);
        }

        internal static void RaiseIncrementAchievementSucceeded(string achievementId, bool newlyUnlocked)
        {
            incrementAchievementSucceededEvent?.Invoke(achievementId, newlyUnlocked);
        }

        internal static void RaiseIncrementAchievementFailed(string achievementId, string error)
        {
            incrementAchievementFailedEvent?.Invoke(achievementId, error);
        }
    }
}
