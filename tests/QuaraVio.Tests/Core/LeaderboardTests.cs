using System.Collections.Generic;
using QuaraVio.NitroChimpWT.SocialScoring;
using QuaraVio.NitroChimpWT.UI;
using Prime31;
using UnityEngine;
using Xunit;

namespace QuaraVio.Tests.Core
{
    /// <summary>C10: scores and achievements reported through the game's Google Play Game Services adapter.</summary>
    public class LeaderboardTests
    {
        readonly GooglePlayServicesAdapterAndroid service = new GooglePlayServicesAdapterAndroid();
        readonly DialogView dialog;

        public LeaderboardTests()
        {
            CoreScene.Start();
            // Clears the recorded scores, achievements and sign-in that PlayGameServices keeps
            // between tests.
            PlayGameServices.ResetForTests();
            dialog = new GameObject("ConfirmDialog").AddComponent<DialogView>();
        }

        [Fact]
        public void C10_OneScoreIsPostedPerRaceAndAchievementsAlways()
        {
            PlayGameServices.SignInForTests("Ana Lee");
            service.InitService();
            EngineLoop.Run(2);

            service.ReportScore("best", 100);
            service.ReportScore("best", 200);
            EngineLoop.Run(2);
            // Only the first score is posted until the flag is reset: 100 and 300 go out, 200 is
            // dropped.
            service.ResetReportFlag();
            service.ReportScore("best", 300);
            // A progress of 100f is sent as the integer increment 100.
            service.ReportAcheivementProgress("first_win", 100f);
            service.ShowLeaderboard("best");
            EngineLoop.Run(2);

            // Only the first word of the signed-in name becomes the alias.
            Assert.Equal("Ana", service.PlayerAlias);
            Assert.Equal(new[] { new KeyValuePair<string, long>("best", 100), new KeyValuePair<string, long>("best", 300) }, PlayGameServices.SubmittedScores);
            Assert.Equal(new[] { new KeyValuePair<string, int>("first_win", 100) }, PlayGameServices.AchievementIncrements);
            Assert.Equal(new[] { "best" }, PlayGameServices.ShownLeaderboards);
            Assert.False(dialog.IsShowing);
        }

        [Fact]
        public void AFailedSignInOffersARetryThatSendsThePendingReport()
        {
            // No sign-in in this test, so the report stays pending and a retry dialog is offered.
            service.ReportAcheivementProgress("first_win", 50f);
            EngineLoop.Run(2);

            Assert.Empty(PlayGameServices.AchievementIncrements);
            Assert.True(dialog.IsShowing);
            Assert.Equal(1, PlayerPrefs.GetInt("CancelledLoginToGS"));

            PlayGameServices.SignInForTests("Ana");
            // Accepting after signing in sends the pending increment and sets CancelledLoginToGS
            // back to 0.
            dialog.OkDialog();
            EngineLoop.Run(3);

            Assert.Equal(new[] { new KeyValuePair<string, int>("first_win", 50) }, PlayGameServices.AchievementIncrements);
            Assert.Equal(0, PlayerPrefs.GetInt("CancelledLoginToGS"));
        }
    }
}
