using System;
using System.Collections.Generic;
using QuaraVio.Contracts.UI;
using QuaraVio.Core.SocialScoring;
using Xunit;

namespace QuaraVio.Tests.Core
{
    /// <summary>C10: scores and achievements reported through a leaderboard service.</summary>
    public class LeaderboardTests
    {
        /// <summary>A platform service that signs in when it is allowed to.</summary>
        class Service : LeaderboardsManager
        {
            public bool SignInWorks;
            public bool SignedIn;
            public readonly List<string> Sent = new List<string>();
            public readonly Dialog Dialog = new Dialog();

            public override bool IsPlayerAuthenticated { get { return SignedIn; } }
            public override string PlayerAlias { get { return "Rider"; } }
            protected override string LoginAnalyticName { get { return "logged_in"; } }
            protected override IDialogBox DialogManager { get { return Dialog; } }

            protected override void AuthenticateUser(bool forceAuthentication, Action<bool, string> result)
            {
                SignedIn = SignInWorks;
                result(SignedIn, SignedIn ? PlayerAlias : "offline");
            }

            protected override void ShowNativeLeaderboard(string leaderboardId, Action<bool, string> result)
            {
                Sent.Add("show " + leaderboardId);
                result(true, string.Empty);
            }

            protected override void ReportScoreToLeaderboard(string leaderboardId, long scoreValue, Action<bool, string> result)
            {
                Sent.Add(leaderboardId + "=" + scoreValue);
                result(true, string.Empty);
            }

            protected override void ReportAchievementToService(string achievementId, float progressPercentage, Action<bool, string> result)
            {
                Sent.Add(achievementId + "%" + progressPercentage);
                result(true, string.Empty);
            }

            protected override void ShowNativeAchievemts()
            {
                Sent.Add("achievements");
            }
        }

        class Dialog : IDialogBox
        {
            public Action<bool> Pending;

            public bool IsDisposed { get { return false; } }

            public void ShowDialog(string title, string message, string okCaption, string cancelCaption, bool unpauseOnHide, Action<bool> confirmAction)
            {
                Pending = confirmAction;
            }

            public void ShowDialog(string title, string message, bool onlyOneButton, bool okButton, string okCaption, bool cancelButton, string cancelCaption, bool unpauseOnHide, Action<bool> confirmAction) { }
            public void ShowDialog(string title, string message, bool onlyOneButton, bool okButton, string okCaption, bool cancelButton, string cancelCaption, bool unpauseOnHide, bool dismissPanel, Action<bool> confirmAction) { }
            public void ShowDialog(string message, bool unpauseOnHide, Action<bool> confirmAction) { }
            public void ShowDialog(string message, bool unpauseOnHide, bool onlyOneButton, Action<bool> confirmAction) { }
            public void CancelDialog() { }
            public void HideDialog() { }
        }

        public LeaderboardTests()
        {
            CoreScene.Start();
        }

        [Fact]
        public void C10_OneScoreIsPostedPerRaceAndAchievementsAlways()
        {
            var service = new Service { SignInWorks = true };
            service.InitService();

            service.ReportScore("best", 100);
            service.ReportScore("best", 200);
            service.ResetReportFlag();
            service.ReportScore("best", 300);
            service.ReportAcheivementProgress("first_win", 100f);
            service.ShowLeaderboard("best");

            Assert.Equal(new[] { "best=100", "best=300", "first_win%100", "show best" }, service.Sent);
        }

        [Fact]
        public void AFailedSignInOffersARetryThatSendsThePendingReport()
        {
            var service = new Service { SignInWorks = false };

            service.ReportAcheivementProgress("first_win", 50f);
            Assert.Empty(service.Sent);
            Assert.NotNull(service.Dialog.Pending);

            service.SignInWorks = true;
            service.Dialog.Pending(true);

            Assert.Equal(new[] { "first_win%50" }, service.Sent);
        }
    }
}
