namespace QuaraVio.Core.SocialScoring
{
    using System;
    using System.Diagnostics;
    using QuaraVio.Contracts.UI;

    /// <summary>
    ///     LeaderboardsManager class that abstract the concept of integrating
    ///     any social services on a platform and reporting achievements or
    ///     posting scores to leaderboards.
    /// </summary>
    public abstract class LeaderboardsManager
    {
        /// <summary>
        ///     Error dialog message.
        /// </summary>
        private string errorDialogMessage;
        
        /// <summary>
        ///     Error dialog retry caption.
        /// </summary>
        private string errorDialogRetryCaption;
        
        /// <summary>
        ///     Error dialog cancel caption.
        /// </summary>
        private string errorDialogCancelCaption;

        #region Protected Members

        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private bool dw;

        /// <summary>
        ///     By default, each manager will report only one score per race. Theoretically, you can have multiple
        ///     reports happening before the report being validated by a server. Overwriting the same score multiple
        ///     times on a leaderboard might not be such a big issue, but when trying to increase a controlled counter
        ///     such as an achievement counter you will get into trouble as the server receives different requests
        ///     from the same user within a short span of time.
        /// </summary>
        protected virtual bool AlreadyReportedScore
        {
            get { return dw; }
            set { dw = value; }
        }

        [DebuggerBrowsableAttribute( DebuggerBrowsableState.Never )]
        private bool dx;

        /// <summary>
        /// Determines if the player is in a race.
        /// This is usefull to know to determine if the player will be shown notifications/errors while he is playing
        /// the game versus when the user is in the menus of the game.
        /// </summary>
        protected virtual bool IsInRace
        {
            get { return dx; }
            set { dx = value; }
        }

        #endregion

        #region Public Members

        /// <summary>
        /// The default error message that will be displyed if something goes wrong with the service.
        /// It is loaded from the localization key GS_OPERATION_FAILED in the General section.
        /// </summary>
        public string ErrorDialogMessage
        {
            get
            {
                // The localized text is fetched lazily on first use and cached. An empty result is
                // treated as missing and looked up again on the next access.
                if ( string.IsNullOrEmpty( errorDialogMessage ) )
                {
                    errorDialogMessage = Quavarel.Language.Get( "GS_OPERATION_FAILED", "General" );
                }

                return errorDialogMessage;
            }
        }

        /// <summary>
        /// Retry / Yes button caption.
        /// </summary>
        public string ErrorDialogRetryCaption
        {
            get
            {
                // This caption is cached here, but the dialog looks up the same key directly
                // instead of using this property.
                if ( string.IsNullOrEmpty( errorDialogRetryCaption ) )
                {
                    errorDialogRetryCaption = Quavarel.Language.Get( "SYNC_RETRY_BUTTON", "MessageDialogs" );
                }

                return errorDialogRetryCaption;
            }
        }

        /// <summary>
        /// Cancel / No button caption.
        /// </summary>
        public string ErrorDialogCancelCaption
        {
            get
            {
                if ( string.IsNullOrEmpty( errorDialogCancelCaption ) )
                {
                    errorDialogCancelCaption = Quavarel.Language.Get( "CANCEL", "General" );
                }

                return errorDialogCancelCaption;
            }
        }

        #endregion

        #region Abstract Members

        /// <summary>
        /// Returns the authentication status of the player.
        /// </summary>
        public abstract bool IsPlayerAuthenticated { get; }

        /// <summary>
        /// Returns the player display name.
        /// </summary>
        public abstract string PlayerAlias { get; }

        /// <summary>
        /// Returns the analytic name that will be used to send log events whenever the player authenticated. 
        /// </summary>
        protected abstract string LoginAnalyticName { get; }
        
        /// <summary>
        /// Used to display dialog use to warn the user of potential errors.
        /// </summary>
        protected abstract IDialogBox DialogManager { get; }

        /// <summary>
        /// Abstract method that authenticates the user to the underlying service.
        /// </summary>
        /// <param name="forceAuthentication">
        /// If authentication was done previously and forceAuthentication is False, this method should return without
        /// actually making any network calls.
        /// </param>
        /// <param name="result">
        /// This action should be called at the end of the authentication flow
        /// with any results from the native service. Second argument should contain the player displayName, if the
        /// authentication succeeded or error message to be presented to the user otherwise.
        /// </param>
        protected abstract void AuthenticateUser(bool forceAuthentication, Action<bool, string> result);

        /// <summary>
        /// This opens the native interface with the specified leaderboard.
        /// </summary>
        /// <param name="leaderboardId">
        /// Id of the leaderboard to show.
        /// </param>
        /// <param name="result">
        /// This action should be called when native leaderboard interface is dismissed with any encountered error. The
        /// game will not be pausing while the native view is shown.
        /// </param>
        protected abstract void ShowNativeLeaderboard( string leaderboardId, Action<bool, string> result );

        /// <summary>
        /// This interacts with the library to report score to a leaderboard
        /// </summary>
        /// <param name="leaderboardId">
        /// Id of the leaderboard on which the score is reported.
        /// </param>
        /// <param name="scoreValue">
        /// Reported score value
        /// </param>
        /// <param name="result">
        /// This action will be called when the score has been reported to the service
        /// </param>
        protected abstract void ReportScoreToLeaderboard( string leaderboardId, long scoreValue, Action<bool, string> result );

        /// <summary>
        /// This interacts with the native library to report achievements progress.
        /// </summary>
        /// <param name="achievementId">
        /// Id of the acheivement to be reported.
        /// </param>
        /// <param name="progressPercentage">
        /// Percentage between 0 and 100.0 (where 100 is full achievement) of the achievement progress
        /// </param>
        /// <param name="result">
        /// This action will be called when the score has been reported to the service
        /// </param>
        protected abstract void ReportAchievementToService( string achievementId, float progressPercentage, Action<bool, string> result );

        /// <summary>
        /// This interacts with the native library to show the achievements list. It gets called
        /// when the user cliched on an achievement button from the game.
        /// </summary>
        protected abstract void ShowNativeAchievemts();
        #endregion

        /// <summary>
        ///     Initializes the service without forcing authentication and without showing an error dialog.
        /// </summary>
        public void InitService()
        {
            // Plain sign-in with no follow-up and no error dialog, so a failure here is only
            // logged.
            InitService( null, false, false );
        }

        /// <summary>
        ///     Initializes the service without showing an error dialog.
        /// </summary>
        /// <param name="forceAuthentication">
        /// Tells the service to try logging in even when it has already logged in previously
        /// </param>
        public void InitService( bool forceAuthentication )
        {
            // A forced sign-in still shows no dialog on failure.
            InitService( null, forceAuthentication, false );
        }

        /// <summary>
        ///     Reports the achieved percet progress of an achievement.
        /// </summary>
        public void ReportAcheivementProgress( string achievementId, float progressPercentage )
        {
            if ( IsPlayerAuthenticated )
            {
                // Achievements carry no once-per-race guard; every call is sent to the service.
                ReportAchievementToService(achievementId, progressPercentage, (successfullReport, reportMessage) =>
                {
                    if ( successfullReport )
                    {
                        Quavarel.Log( string.Format( "Successfully reported achievement {0} with message {1}", achievementId, reportMessage ) );
                    }
                    else
                    {
                        // A failed achievement report is only logged; there is no dialog or retry.
                        Quavarel.Log( string.Format( "Achievement {0} report failed with message {1}", achievementId, reportMessage ) );
                    }
                } );
            }
            else
            {
                // On successful login the same call is retried once through recursion. If login
                // keeps succeeding while IsPlayerAuthenticated stays false, this would loop, so
                // subclasses must make the property reflect the completed authentication before
                // invoking the result callback.
                InitService( () => ReportAcheivementProgress( achievementId, progressPercentage ), true, true );
            }
        }

        /// <summary>
        ///     This method should be used to call the native API for showing the achievements list.
        /// </summary>
        public void ShowAchievements()
        {
            if ( IsPlayerAuthenticated )
            {
                ShowNativeAchievemts();
            }
            else
            {
                // Forces a fresh login and shows the error dialog on failure, then retries showing
                // the list after a successful login.
                InitService( () => ShowAchievements(), true, true );
            }
        }

        /// <summary>
        /// Reports the score to the specified leaderboard.
        /// </summary>
        /// <param name="leaderboardId">
        /// Id of the leaderboard
        /// </param>
        /// <param name="scoreValue">
        /// Score value
        /// </param>
        public void ReportScore( string leaderboardId, long scoreValue )
        {
            // The flag is set before the service call, not in the callback, so a second
            // ReportScore made before the first callback arrives is dropped. A failed report keeps
            // the flag set; only ResetReportFlag clears it, so a failed score is not resent in the
            // same race.
            if ( IsPlayerAuthenticated && !AlreadyReportedScore )
            {
                AlreadyReportedScore = true;
                ReportScoreToLeaderboard( leaderboardId, scoreValue, (successfullReport, reportMessage) =>
                {
                    if ( successfullReport )
                    {
                        Quavarel.Log( string.Format( "Successfully reported score {0} to leaderboard {1} with message [{2}]", scoreValue, leaderboardId, reportMessage ) );
                    }
                    else
                    {
                        // A failed score report is only logged, with no dialog or retry.
                        Quavarel.Log( string.Format( "Score report failed with message [{0}]", reportMessage ) );
                    }
                } );
            }
            else if ( !IsPlayerAuthenticated )
            {
                Quavarel.Log( "Can't report score: Player is not authenticated." );
                // Unlike the other entry points this does not force authentication. On success the
                // retry re-enters ReportScore, which then posts only if no score was reported yet.
                // When authenticated and a score was already posted, neither branch runs and the
                // call is silently ignored.
                InitService( () => ReportScore( leaderboardId, scoreValue ), false, true );
            }
        }

        /// <summary>
        /// This method should be used to call the native API for showing leaderboards.
        /// </summary>
        /// <param name="leaderboardId"></param>
        public void ShowLeaderboard( string leaderboardId )
        {
            if ( IsPlayerAuthenticated )
            {
                ShowNativeLeaderboard( leaderboardId, ( successfullRequest, resultMessage ) =>
                {
                    if ( successfullRequest )
                    {
                        Quavarel.Log( "Succcessfull leaderboard show" );
                    }
                    else
                    {
                        Quavarel.Log( string.Format( "Failed to show the leaderboard with message [{0}]", resultMessage ) );
                        // Choosing retry calls ShowLeaderboard again from the top, so it re-checks
                        // authentication before reopening the native view.
                        ShowFailDialog( ErrorDialogMessage, () => ShowLeaderboard( leaderboardId ) );
                    }
                } );
            }
            else
            {
                Quavarel.Log( string.Format( "Failed to show the leaderboard: User" ) );
                // Forced authentication with the dialog enabled; the leaderboard is reopened only
                // after a successful login.
                InitService( () => ShowLeaderboard( leaderboardId ), true, true );
            }
        }

        /// <summary>
        /// Call this method on each race completion, to set the service in a state in which the score reporting can happen.
        /// 
        /// By default, the leaderboard managers allow one master score per run to be posted. Achievements are always reported.
        /// </summary>
        public virtual void ResetReportFlag( )
        {
            // Must be called once per race before ReportScore, otherwise every score after the
            // first is ignored for the lifetime of this instance.
            AlreadyReportedScore = false;
        }

        #region Protected Methods

        /// <summary>
        /// Authenticates the user and initializes the service.
        /// </summary>
        /// <param name="loginSuccessAction">
        /// Callback to be called when the service has been initialized successfully. May be null.
        /// </param>
        /// <param name="forceAuthentication">
        /// Optional parameter which tells the service to try logging in even when it has already logged in previously
        /// </param>
        /// <param name="showErrorDialog">
        /// Optional parameter which tells if in case of an error, to display a message box or just log the error.
        /// </param>
        protected void InitService( Action loginSuccessAction, bool forceAuthentication = false,
            bool showErrorDialog = true )
        {
            AuthenticateUser(forceAuthentication, (authenticationSucceeded, authenticatedMessage) =>
            {
                if ( authenticationSucceeded )
                {
                    Quavarel.Log(string.Format("Leaderboard service initialized for user {0}", authenticatedMessage));

                    // The parameterless and bool overloads pass null, so they just sign in without
                    // a follow-up action.
                    if ( loginSuccessAction != null )
                    {
                        loginSuccessAction();
                    }
                }
                else
                {
                    Quavarel.Log(
                        string.Format(
                            "Leaderboard service initialization failed with error: [{0}]",
                            authenticatedMessage ) );

                    // When the dialog is off, a failed login is only logged and loginSuccessAction
                    // is dropped.
                    if ( showErrorDialog )
                    {
                        // A retry from the dialog always forces authentication and keeps the
                        // dialog enabled, regardless of the flags of the first attempt, so
                        // repeated failures keep offering the dialog until the user cancels.
                        ShowFailDialog( ErrorDialogMessage, () => InitService( loginSuccessAction, true, true ) );
                    }
                }
            } );
        }

        /// <summary>
        /// A method to call the indepedent service specific AnalyticName
        /// </summary>
        protected void ReportSuccessfullLoginAnalytic()
        {
            // The null second argument sends the event with no extra parameters.
            Quavarel.LogAnalytic(LoginAnalyticName, null);
        }

        /// <summary>
        /// Method to display a Yes/No dialog message with a specified message.
        /// It will call the retryAction when the user presses on Yes.
        /// </summary>
        /// <param name="message">
        /// The message to be displayed when the error has occured.
        /// </param>
        /// <param name="retryAction">
        /// The action to recall when the user presses on yes for retry.
        /// If null is passed, confirming the dialog does nothing.
        /// </param>
        protected virtual void ShowFailDialog(string message, Action retryAction )
        {
            // With no dialog manager the failure is only logged by the caller and the retry action
            // is never offered.
            if (DialogManager != null)
            {
                DialogManager.ShowDialog(
                                Quavarel.Language.Get( "SYNC_CONNECTING_WARNING", "MessageDialogs" ), 
                                message,
                                Quavarel.Language.Get( "SYNC_RETRY_BUTTON", "MessageDialogs" ), 
                                ErrorDialogCancelCaption, 
                                !IsInRace,
                                confirmAction => 
                                {
                                    // A null retry action makes confirming the same as cancelling.
                                    if ( confirmAction && retryAction != null)
                                    {
                                        retryAction.Invoke();
                                    }
                                });
            }
        }
#endregion
    }
}
