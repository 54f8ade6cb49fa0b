// Stand-in for Prime31's Play Game Services plug-in (PlayGameServices): the player is not signed
// in, so sign-in attempts, score submissions and achievement increments fail through GPGManager's
// events on the next frame. Submissions are recorded all the same. Only a test's own call
// (SignInForTests) signs a player in; then the same requests succeed.
using System.Collections.Generic;
using NativeCallbacks;

namespace Prime31
{
    public static class PlayGameServices
    {
        const string NotSignedIn = "The player is not signed in to Google Play Game Services";

        static GPGPlayerInfo signedInPlayer;

        /// <summary>Scores submitted: leaderboard id and score, in order.</summary>
        public static readonly List<KeyValuePair<string, long>> SubmittedScores = new List<KeyValuePair<string, long>>();

        /// <summary>Achievement increments: achievement id and steps, in order.</summary>
        public static readonly List<KeyValuePair<string, int>> AchievementIncrements = new List<KeyValuePair<string, int>>();

        /// <summary>Leaderboards the game asked to show.</summary>
        public static readonly List<string> ShownLeaderboards = new List<string>();

        /// <summary>For tests only: signs a player in with this display name.</summary>
        public static void SignInForTests(string playerName)
        {
            signedInPlayer = new GPGPlayerInfo(playerName);
        }

        /// <summary>For tests only: signs the player out and forgets the recorded requests.</summary>
        public static void ResetForTests()
        {
            signedInPlayer = null;
            SubmittedScores.Clear();
            AchievementIncrements.Clear();
            ShownLeaderboards.Clear();
        }

        public static bool isSignedIn()
        {
            return signedInPlayer != null;
        }

        /// <summary>The signed-in player, or a player with an empty name when nobody is signed in.</summary>
        public static GPGPlayerInfo getLocalPlayerInfo()
        {
            return signedInPlayer ?? new GPGPlayerInfo(string.Empty);
        }

        public static void authenticate()
        {
            ReportAuthentication();
        }

        public static void attemptSilentAuthentication()
        {
            ReportAuthentication();
        }

        static void ReportAuthentication()
        {
            if (signedInPlayer != null)
            {
                string name = signedInPlayer.name;
                NativeCallbackQueue.Post(() => GPGManager.RaiseAuthenticationSucceeded(name));
            }
            else
            {
                NativeCallbackQueue.Post(() => GPGManager.RaiseAuthenticationFailed(NotSignedIn));
            }
        }

        public static void submitScore(string leaderboardId, long score, string scoreTag)
        {
            SubmittedScores.Add(new KeyValuePair<string, long>(leaderboardId, score));
            if (signedInPlayer != null)
            {
                Dictionary<string, object> data = new Dictionary<string, object>();
                data["leaderboardId"] = leaderboardId;
                data["score"] = score;
                data["scoreTag"] = scoreTag;
                NativeCallbackQueue.Post(() => GPGManager.RaiseSubmitScoreSucceeded(leaderboardId, data));
            }
            else
            {
                NativeCallbackQueue.Post(() => GPGManager.RaiseSubmitScoreFailed(leaderboardId, NotSignedIn));
            }
        }

        public static void incrementAchievement(string achievementId, int numSteps)
        {
            AchievementIncrements.Add(new KeyValuePair<string, int>(achievementId, numSteps));
            if (signedInPlayer != null)
            {
                // The stand-in keeps no step totals, so it never reports the achievement unlocked.
                NativeCallbackQueue.Post(() => GPGManager.RaiseIncrementAchievementSucceeded(achievementId, false));
            }
            else
            {
                NativeCallbackQueue.Post(() => GPGManager.RaiseIncrementAchievementFailed(achievementId, NotSignedIn));
            }
        }

        public static void showLeaderboard(string leaderboardId)
        {
            ShownLeaderboards.Add(leaderboardId);
        }

        public static void showAchievements()
        {
        }
    }
}
