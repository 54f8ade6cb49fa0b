/*
 * Connects a mentor/student social feature to three PlayMaker state machines: mainFSM, a mentor UI
 * FSM and a student UI FSM. The backing MentorStudentViewModel and other services are resolved
 * lazily through C2gs and cached. The player's level decides the role: at level 5 or above the
 * player counts as a mentor and most events go to mentorUIFSM, otherwise to studentUIFSM. Public
 * methods either start asynchronous view-model calls whose callbacks send named events to an FSM,
 * or return flags and labels computed from the view model's current data. Start must run before
 * RetrieveRelatedUserData, because Start fetches the texture variables that method writes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using HutongGames.PlayMaker;
using QuaraVio.Core;
using QuaraVio.NitroChimpWTCore.Controllers;
using QuaraVio.NitroChimpWTCore;
using QuaraVio.Contracts.UI;
using QuaraVio.NitroChimpWT.UI;
using QuaraVio.ObmeZaWTCore.Controllers;

namespace QuaraVio.NitroChimpWT
{    
    public class MentorStudentIntegration : MonoBehaviour
    {
        /// <summary>
        /// Returns null when there is no view model or when the view model has no dialog box.
        /// </summary>
        public IDialogBox DialogBox
        {
            get 
            {
                IDialogBox dialogBox = null;
                if (ViewModel != null
                    && ViewModel.DialogBox != null)
                {
                    dialogBox = ViewModel.DialogBox;
                }
                return dialogBox;
            }
        }

        public MapViewModel MapViewModel
        {
            get 
            {
                return MapViewModel.Instance;
            }
        }

        /// <summary>
        /// Resolves the controller once and caches it. If it cannot be resolved yet, the property
        /// returns null and tries again on the next access.
        /// </summary>
        public FingerGestureController FingerGestureController
        {
            get 
            {
                if (fingerGestureController == null
                    && C2gs.CanResolve<FingerGestureController>())
                {
                    fingerGestureController = C2gs.Resolve<FingerGestureController>();
                }
                return fingerGestureController;
            }
        }

        protected string RelatedUserName
        {
            get;
            set;
        }

        protected int RelatedUserLevel
        {
            get;
            set;
        }

        [SerializeField]
        private int availableUsersCap = 5;

        protected bool AvailableGift
        {
            get; 
            set;
        }

        protected float CurrentMaxMentorXP
        {
            get;
            set;
        }

        protected string LastLoginTime
        {
            get;
            set;
        }

        private const string IS_MENTOR_LEVEL_VAR_NAME = "isMentorLevel";

        /// <summary>
        /// Used as the divisor in UpdateProgressBar, so a student's bar fills as their level
        /// approaches 5.
        /// </summary>
        private const float MAX_STUDENT_LEVEL = 5f;

        /// <summary>
        /// Calls CurrentPlayerLevel on every read, which may reload the experience table and always
        /// logs. A failed level lookup returns 0, so the player is treated as a student.
        /// </summary>
        private bool IsMentorLevel
        {
            get 
            {
                return CurrentPlayerLevel >= 5;
            }
        }

        /// <summary>
        /// Returns an empty string rather than null when nothing is linked, so callers test it with
        /// IsNullOrEmpty.
        /// </summary>
        protected string RelatedUserId
        {
            get 
            {
                string relatedUserid = string.Empty;

                if (ViewModel != null
                    && !string.IsNullOrEmpty(ViewModel.MyInfo.FbIdRelated))
                {
                    relatedUserid = ViewModel.MyInfo.FbIdRelated;
                }

                return relatedUserid;
            }
        }

        /// <summary>
        /// A resolved view model that is already disposed is discarded. The property then returns
        /// null and retries resolution on the next access.
        /// </summary>
        protected MentorStudentViewModel ViewModel
        {
            get 
            {
                if (viewModel == null
                    && C2gs.CanResolve<MentorStudentViewModel>())
                {
                    viewModel = C2gs.Resolve<MentorStudentViewModel>();

                    if (viewModel != null
                        && viewModel.IsDisposed)
                    {
                        viewModel = null;
                    }
                }

                return viewModel;
            }
        }

        protected ProfileExperienceManager ProfileExperienceManager
        {
            get 
            {
                if (profileExperienceManager == null
                    && C2gs.CanResolve<ProfileExperienceManager>())
                {
                    profileExperienceManager = C2gs.Resolve<ProfileExperienceManager>();
                }
                return profileExperienceManager;
            }
        }

        /// <summary>
        /// Walks the profile chain down to the experience resource. If no experience row is loaded
        /// yet, it reloads the table from the current experience quantity before reading
        /// CurrentLevel. It returns 0, logged as a warning, when any link is missing or the row is
        /// still absent after the reload.
        /// </summary>
        protected int CurrentPlayerLevel
        {
            get 
            {
            int level = 0;
                if (ProfileExperienceManager != null
                    && ProfileExperienceManager.ProfileManager != null
                    && ProfileExperienceManager.ProfileManager.CurrentPlayerProfile != null
                    && ProfileExperienceManager.ProfileManager.CurrentPlayerProfile.Resources != null
                    && ProfileExperienceManager.ProfileManager.CurrentPlayerProfile.Resources.Experience != null)
                {
                    if (ProfileExperienceManager.CurrentExperienceRow == null)
                    {
                        ProfileExperienceManager.ReloadProfileExperienceTable(ProfileExperienceManager.ProfileManager.CurrentPlayerProfile.Resources.Experience.Quantity, true);
                    }

                    if (profileExperienceManager.CurrentExperienceRow != null)
                    {
                        level = ProfileExperienceManager.ProfileManager.CurrentPlayerProfile.CurrentLevel;
                    }
                }

                if (level == 0)
                {
                    C2gs.LogWarning("Omega: Error retrieving current player level");
                }
                else
                {
                    C2gs.Log(string.Format("Omega: Current level: [{0}]", level));
                }

                return level;
            }
        }

        /// <summary>
        /// Set by CheckGraduationRewards; it selects which reward amount UpdateGraduationReward
        /// reports.
        /// </summary>
        protected bool IsGraduatedStudent
        {
            get;
            set;
        }

        private static string imageStudentVariableName = "studentImage";
        private static string imageMentorVariableName = "mentorImage";

        [SerializeField]
        private PlayMakerFSM mainFSM;

        [SerializeField]
        private PlayMakerFSM mentorUIFSM;

        [SerializeField]
        private PlayMakerFSM studentUIFSM;

        [SerializeField]
        private MentorStudentItemCollection sourceList;

        /// <summary>
        /// The mentor UI shows the student's picture and the student UI shows the mentor's picture,
        /// so each texture lives in the opposite role's FSM.
        /// </summary>
        private FsmTexture imageStudent;
        private FsmTexture imageMentor;

        private MentorStudentViewModel viewModel;

        private FsmBool isMentorLevelVar;

        /// <summary>
        /// A copy of ListResults taken when the last server query completed. RefreshItems and
        /// PrintData read from it.
        /// </summary>
        private IList<MentorStudentListItem> mentorStudentList;

        private ProfileExperienceManager profileExperienceManager;

        private MapViewModel mapViewModel;

        private FingerGestureController fingerGestureController;

        [ContextMenu("HideUI")]
        public void HideUI()
        {
            HideStudentUI();
            HideMentorUI();
        }

        /// <summary>
        /// Unpausing undoes the Pause(true) in ShowUI, so gestures return once this panel is
        /// dismissed.
        /// </summary>
        public void HideStudentUI()
        {
            if (FingerGestureController != null)
            {
                FingerGestureController.Unpause();
            }
            SendEventToFSM("DismissAll", studentUIFSM);
        }

        public void HideMentorUI()
        {
            if (FingerGestureController != null)
            {
                FingerGestureController.Unpause();
            }
            SendEventToFSM("DismissAll", mentorUIFSM);
        }

        [ContextMenu("ShowUI")]
        public void ShowUI()
        {
            if (FingerGestureController != null)
            {
                FingerGestureController.Pause(true);
            }

            if (IsMentorLevel)
            {
                ShowMentorUI();
            }
            else
            {
                ShowStudentUI();
            }
        }

        /// <summary>
        /// If MyInfo is already loaded (its PartitionKey is not empty), the role decision is made
        /// at once. Otherwise it is made inside the GetMyInfo callback. Status 2 is the value
        /// ShowAddStudentUI subscribes with. A player holding status 2 who is below mentor level is
        /// therefore unsubscribed first, and the student FSM is refreshed only after that
        /// completes.
        /// </summary>
        public void RefreshUserData()
        {
            if (ViewModel != null)
            {
                if (ViewModel.MyInfo != null && !string.IsNullOrEmpty(ViewModel.MyInfo.PartitionKey))
                {
                    C2gs.Log(string.Format("Omega: MyInfo name: {0}", ViewModel.MyInfo.PartitionKey));
                    if (ViewModel.MyInfo.Status == 2 && !IsMentorLevel)
                    {
                        ViewModel.Unsuscribe(() =>
                        {
                            SendEventToFSM("UserDataRefreshed", studentUIFSM);
                        });
                    }
                    else if (IsMentorLevel)
                    {
                        SendEventToFSM("UserDataRefreshed", mentorUIFSM);
                    }
                    else
                    {
                        SendEventToFSM("UserDataRefreshed", studentUIFSM);
                    }
                }
                else
                {
                    ViewModel.GetMyInfo(() =>
                    {
                        C2gs.Log(string.Format("Omega: MyInfo name: {0}, Status: {1}", ViewModel.MyInfo.PartitionKey, ViewModel.MyInfo.Status));
                        if (ViewModel.MyInfo.Status == 2 && !IsMentorLevel)
                        {
                            // unsuscribe from table
                            ViewModel.Unsuscribe(() =>
                                                 {
                                SendEventToFSM("UserDataRefreshed", studentUIFSM);
                            });
                        }
                        else if (IsMentorLevel)
                        {
                            SendEventToFSM("UserDataRefreshed", mentorUIFSM);
                        }
                        else
                        {
                            SendEventToFSM("UserDataRefreshed", studentUIFSM);
                        }
                    });
                }
            }
        }

        [ContextMenu("Refresh")]
        public void Refresh()
        {
            UpdateVariables();
            SendEventToFSM("Refresh");
        }

        [ContextMenu("FBLogin")]
        public void LoginToFacebook()
        {
            if (MapViewModel != null)
            {
                MapViewModel.FBLogin(false);
            }
            else
            {
                C2gs.LogWarning("Omega: Can't login to Facebook");
            }
        }

        public void UpdateAvailableElementList()
        {
            // Populate the data for this element
            RefreshItems();
        }

        public void UpdateLastLoginTime()
        {
            LastLoginTime = "999 years ago";
            if (ViewModel != null)
            {
                ViewModel.GetRelLastConn(RelatedUserId, (System.DateTime retrievedDate) => {

                    // retrievedDate is in UTC, so need to compare to UTC
                    var elapsed = ViewModel.MyInfo.DateServer - retrievedDate;
                    // Picks the largest unit that has reached at least 1. Convert.ToInt32 rounds
                    // half to even, so 90 minutes gives TotalHours 1.5 and shows "2 hours ago". A
                    // zero or negative difference shows "Now".
                    if (elapsed.TotalDays >= 1)
                    {
                        LastLoginTime = string.Format("{0} days ago", Convert.ToInt32(elapsed.TotalDays));
                    }
                    else if (elapsed.TotalHours >= 1)
                    {
                        LastLoginTime = string.Format("{0} hours ago", Convert.ToInt32(elapsed.TotalHours));
                    }
                    else if (elapsed.TotalMinutes >= 1)
                    {
                        LastLoginTime = string.Format("{0} mins ago", Convert.ToInt32(elapsed.TotalMinutes));
                    }
                    else if (elapsed.TotalSeconds > 0)
                    {
                        LastLoginTime = string.Format("{0} secs ago", Convert.ToInt32(elapsed.TotalSeconds));
                    }
                    else
                    {
                        LastLoginTime = "Now";
                    }
                    SendEventToFSM("UpdatedActiveTime", IsMentorLevel? mentorUIFSM : studentUIFSM);
                });
            }
        }

        public string UpdateLastLoginTimeValue()
        {
            return LastLoginTime;
        }

        /// <summary>
        /// Only a player below mentor level can have a mentor. Having one means a related user id
        /// is stored.
        /// </summary>
        public bool UpdateHasMentor()
        {
            bool hasMentor = false;

            // Check if the player is not mentor level, to see if it has a mentor
            if (!IsMentorLevel)
            {
                hasMentor = !string.IsNullOrEmpty(RelatedUserId);
            }

            return hasMentor;
        }

        /// <summary>
        /// The maximum is fixed at 100 and the result is not clamped. For example, MentorXp 40
        /// gives 0.4.
        /// </summary>
        public float UpdateMentorXPProgress()
        {
            float xpProgress = ViewModel.MyInfo.MentorXp;
            float maxXP = 100f;
            CurrentMaxMentorXP = maxXP;
            return xpProgress/maxXP;
        }

        public string UpdateMentorHelpedStudents()
        {
            return ViewModel.GraduatedCount.ToString();
        }

        /// <summary>
        /// Uses the same fixed maximum as UpdateMentorXPProgress. For example, MentorXp 39.6 rounds
        /// to 40 and gives "40/100".
        /// </summary>
        public string UpdateMentorXPProgressLabel()
        {
            int currentXP = Mathf.RoundToInt((float)ViewModel.MyInfo.MentorXp);
            float maxXP = 100f;
            CurrentMaxMentorXP = maxXP;
            int maxXPInt = Mathf.RoundToInt(maxXP);
            return string.Format("{0}/{1}", currentXP, maxXPInt);
        }

        public bool UpdateHasStudent()
        {
            bool hasStudent = false;

            // Check if the player is mentor level, to see if it has a student
            if (IsMentorLevel)
            {
                hasStudent = !string.IsNullOrEmpty(RelatedUserId);
            }

            return hasStudent;
        }

        /// <summary>
        /// Any non-zero status (1 from ShowAskMentorUI, 2 from ShowAddStudentUI) counts as
        /// subscribed.
        /// </summary>
        public bool UpdateUserIsSuscribed()
        {
            return ViewModel.MyInfo.Status != 0;
        }

        public bool UpdateMentorLevelStat()
        {
            return IsMentorLevel;
        }

        /// <summary>
        /// This and UpdateHasAvailableStudents test the same list. Which users it holds depends on
        /// the query type QueryData chose.
        /// </summary>
        public bool UpdateHasAvailableMentors()
        {
            bool availableMentor = false;
            availableMentor = ViewModel.ListResults != null
                && ViewModel.ListResults.Count > 0;
            return availableMentor;
        }

        public bool UpdateHasAvailableStudents()
        {
            bool availableStudent = false;
            availableStudent = ViewModel.ListResults != null
                && ViewModel.ListResults.Count > 0;
            return availableStudent;
        }

        public void UpdateAvailableUsersList()
        {
            // Check which user status is querying for
            QueryData(() =>
            {
                SendEventToFSM("AvailableUsersQueryFinished", IsMentorLevel? mentorUIFSM : studentUIFSM);
            });
        }

        public void OnRewardCollected()
        {
            SendEventToFSM("RefreshPanels", IsMentorLevel? mentorUIFSM : studentUIFSM);
        }

        public void ShowMentorUI()
        {

            /// FIRST: check if the mentor/student has graduated in order to get their rewards
            /// THEN: Update variables, and show the appropriate UI
            CheckGraduationRewards((bool result) =>
            {
                if (result)
                {
                    SendEventToFSM("ShowGraduationPanel", mentorUIFSM);
                }
                else
                {
                    SendEventToFSM("RefreshPanels", mentorUIFSM);
                }
            });
        }

        public void ShowStudentUI()
        {
            /// FIRST: check if the mentor/student has graduated in order to get their rewards
            /// THEN: Update variables, and show the appropriate UI
            CheckGraduationRewards((bool result) =>
                                   {

                if (result)
                {
                    SendEventToFSM("ShowGraduationPanel", mentorUIFSM);
                }
                else
                {
                    SendEventToFSM("RefreshPanels", studentUIFSM);
                }
            });
        }

        public void ShowAskMentorUI()
        {
            // Update dat variable
            ViewModel.Suscribe(1, (int suscribedType) => 
            {
                ViewModel.MyInfo.Status = suscribedType;
                SendEventToFSM("ShowAvailableMentors", studentUIFSM);
            });
        }

        public void ShowAddStudentUI()
        {
            // Update dat variable
            ViewModel.Suscribe(2, (int suscribedType) => 
            {
                ViewModel.MyInfo.Status = suscribedType;
                SendEventToFSM("ShowAvailableStudents", mentorUIFSM);
            });
        }

        public void UnsuscribeFromSystem()
        {
            // Clears the local status and then hides both UIs, which also unpauses gestures.
            ViewModel.Unsuscribe(()=>
            {
                ViewModel.MyInfo.Status = 0;
                HideUI();
            });
        }

        public bool UpdateIsLoggedIn()
        {
            return ViewModel != null
                && ViewModel.IsLoggedIn;
        }

        public string UpdateGraduationReward()
        {
            float retrievedReward = 0;

            if (ViewModel != null)
            {
                // IsGraduatedStudent selects the student or mentor amount. Without a view model
                // the result is "x0"; a reward of 250 gives "x250".
                retrievedReward = IsGraduatedStudent ? ViewModel.GraduationRewardStudent : ViewModel.GraduationRewardMentor;
            }

            return string.Format("x{0}", retrievedReward);
        }

        public bool UpdateIsCurrencyGift()
        {
            // Gift type 1 is a currency gift, 0 means nothing to collect, and any other value is
            // counted as a single item.
            return ViewModel.MyInfo.GiftType == 1;
        }

        public string UpdateGiftCount()
        {
            bool isCurrencyGift = UpdateIsCurrencyGift();
            // A currency gift shows SoftCurrencyGift; any other gift shows x1.
            return string.Format("x{0}", isCurrencyGift ? ViewModel.SoftCurrencyGift : 1f);
        }

        public bool UpdateIsGraduatedStudent()
        {
            return IsGraduatedStudent;
        }

        public void UnlinkRelatedUser()
        {
            if (DialogBox != null)
            {
                // Status 2 makes the player the mentor, so the linked user is named as their
                // student, and otherwise as their mentor. Nothing happens when no dialog box is
                // available, and the link is cancelled only after the player confirms.
                bool related = ViewModel.MyInfo.Status == 2;
                string statusString = related ? "student" : "mentor";
                string message = string.Format("Are you sure you want to decline your {0}? You get awesome bonuses from having one.", statusString);
                DialogBox.ShowDialog(message, true, (bool confirmed) =>
                {
                    if (confirmed)
                    {
                        ViewModel.CancelRelatedUser(() => 
                        {
                            SendEventToFSM("Refresh", IsMentorLevel? mentorUIFSM : studentUIFSM);
                        });
                    }
                });
            }
        }

        public void CollectGift()
        {
            if (ViewModel != null)
            {
                ViewModel.TakeGift((int giftType)=>{
                    
                    // Update status of own structure
                    ViewModel.MyInfo.GiftType = 0;

                    // Call event in ViewModel
                    ViewModel.OnGiftReceived(giftType);
                });
                                   
            }
        }

        public bool CanUseGiftButton(int userStatus)
        {
            return ViewModel.CanSendGift();
        }

        public bool UpdateCanCollectGift()
        {
            return ViewModel.MyInfo.GiftType != 0;
        }

        public string UpdateRelatedUserName()
        {
            return RelatedUserName;
        }

        public string UpdateRelatedUserLevel()
        {
            return RelatedUserLevel.ToString();
        }

        public bool UpdateAvailableGift()
        {
            return ViewModel.CanSendGift();
        }

        public float UpdateProgressBar()
        {
            // Mentors always get a full bar. A student at level 3 gets 3 / 5 = 0.6.
            float normalised = 1f;

            if (!IsMentorLevel)
            {
                normalised = (float)CurrentPlayerLevel/MAX_STUDENT_LEVEL;
            }
            return normalised;
        }

        public string UpdateRemainingGiftTime()
        {
            // A negative counter is clamped to 0. The hours use the total, so they do not wrap at
            // 24. For example, 90061 seconds shows "25:01:01".
            float remainingTimeSeconds = Mathf.Max(ViewModel.CounterGift(), 0);
            TimeSpan time = TimeSpan.FromSeconds(remainingTimeSeconds);
            return string.Format("{0:00}:{1:00}:{2:00}", (int)time.TotalHours, time.Minutes, time.Seconds);
        }

        public string UpdateExperienceMultiplier()
        {
            return MentorStudentViewModel.ExperienceMultiplier.ToString();
        }

        public string UpdateCurrencyMultiplier()
        {
            return MentorStudentViewModel.CurrencyMultiplier.ToString();
        }

        public void RetrieveRelatedUserData()
        {
            // Name and level are cleared first, so stale values from a previously linked user are
            // not shown while the requests run.
            RelatedUserLevel = 0;
            RelatedUserName = string.Empty;
            string relatedUserId = ViewModel.MyInfo.FbIdRelated;
            // Hardcode number of tasks
            int infoAsync = 2;
            ViewModel.GetRelatedUserName(relatedUserId, (string retrievedName) => 
                                         {
                RelatedUserName = retrievedName;
                ViewModel.GetUserLevel(relatedUserId, (int retrievedLevel) => {
                    RelatedUserLevel = retrievedLevel;
                    infoAsync--;
                    if (infoAsync <= 0)
                    {
                        SendEventToFSM("RelatedUserDataRetrieved", IsMentorLevel ? mentorUIFSM : studentUIFSM);
                    }
                });
            });
            ViewModel.GetRelatedImage(relatedUserId, (Texture image) => 
                                      {
                // A null image leaves the previous texture in place, but it still counts as a
                // finished task.
                if (image != null)
                {
                    if (IsMentorLevel)
                    {
                        imageStudent.Value = image;
                    }
                    else
                    {
                        imageMentor.Value = image;
                    }
                }
                infoAsync--;
                if (infoAsync <= 0)
                {
                    SendEventToFSM("RelatedUserDataRetrieved", IsMentorLevel ? mentorUIFSM : studentUIFSM);
                }
            });
        }

        public void SendCoinsGift()
        {
            SendGift(MentorStudentGiftType.Coins);
        }

        public void SendSuperChilliGift()
        {
            SendGift(MentorStudentGiftType.SuperChilli);
        }

        public void QueryData(System.Action actionResult)
        {
            if (ViewModel != null && ViewModel.IsLoggedIn)
            {
                // Uses the same numbers Suscribe takes: a mentor-level player queries type 1 and
                // everyone else queries type 2.
                int queryType = IsMentorLevel ? 1 : 2;
                QueryDataFromServer(queryType, actionResult);
            }
        }

        /// <summary>
        /// The enum value is sent as its int. Only mentorUIFSM is told that the gift was sent.
        /// </summary>
        private void SendGift(MentorStudentGiftType type)
        {
            if (ViewModel != null)
            {
                ViewModel.SendGift((int)type, () =>
                                   {
                    if (mentorUIFSM != null)
                    {
                        mentorUIFSM.SendEvent("giftSent");
                    }
                });
            }
        }

        private void QueryDataFromServer(int type, System.Action actionResult)
        {
            ViewModel.ShowMenStuList(type, () =>
            {
                // Keeps this result set for RefreshItems, which UpdateAvailableElementList calls
                // later to fill the rows.
                mentorStudentList = ViewModel.ListResults;
                PrintData();

                if (actionResult != null)
                {
                    actionResult();
                }
            });
        }

        void Start()
        {
            if (mainFSM != null)
            {
                // mainFSM is optional; without it, UpdateVariables has no variable to set.
                isMentorLevelVar = mainFSM.FsmVariables.GetFsmBool(IS_MENTOR_LEVEL_VAR_NAME);
            }
            if (ViewModel != null)
            {
                // Item pictures arrive later. The handler tells the matching row to redraw once
                // its snapshot has loaded.
                ViewModel.onSnapshotLoaded += RefreshListPictures;
            }

            // mentorUIFSM and studentUIFSM are used here without a null check, so both must be
            // assigned in the inspector.
            imageStudent = mentorUIFSM.FsmVariables.GetFsmTexture(imageStudentVariableName);
            imageMentor = studentUIFSM.FsmVariables.GetFsmTexture(imageMentorVariableName);
        }

        private void CheckGraduationRewards(System.Action<bool> actionResult)
        {
            // Reset first, so a mentor reward or a no-reward result never reports the student
            // amount.
            IsGraduatedStudent = false;
            // Status 1 is the student subscription. A player holding it who has since reached
            // mentor level has graduated, and the callback only runs once Graduate completes.
            if (ViewModel.MyInfo.Status == 1)
            {
                // Check if user is currently MentorLevel now
                // The student is now the mentor, so needs to retrieve its rewards, and say graduated = true
                if (IsMentorLevel)
                {
                    C2gs.Log("Omega: Student has graduated and is elegible to mentoring another user");
                    ViewModel.Graduate(()=>
                    {
                        IsGraduatedStudent = true;
                    
                        // Give my new student reward
                        ViewModel.CollectStudentRewardFromGraduation();
                    
                        // Set my status to 0 again
                        ViewModel.Unsuscribe();

                        // Retrieve actions
                        if (actionResult != null)
                        {
                            actionResult(true);
                        }
                    });
                }
                else
                {
                    C2gs.Log("Omega: Still no rewards for this user");
                    // Retrieve actions
                    if (actionResult != null)
                    {
                        actionResult(false);
                    }
                }
            }
            // Check if the student has graduated, and give the mentor its reward
            else if (ViewModel.MyInfo.Status == 2)
            {
                // Check if RewardMentor is greater than zero to see if we can reset it, and give a reward for this student
                if (ViewModel.MyInfo.RewardMentor > 0)
                {
                    C2gs.Log("Omega: Student has graduated and reward is given to mentor");
                    ViewModel.RewardMentor((int rewardsRetrieved)=>{
                        ViewModel.CollectMentorRewardFromStudentPromotion(rewardsRetrieved);

                        // Retrieve actions
                        if (actionResult != null)
                        {
                            actionResult(true);
                        }
                    });
                }
                else
                {
                    C2gs.Log("Omega: Still no rewards for this user");

                    // Retrieve actions
                    if (actionResult != null)
                    {
                        actionResult(false);
                    }
                }
            }
            else
            {
                if (actionResult != null)
                {
                    actionResult(false);
                }
            }
        }

        /// <summary>
        /// Removes the snapshot handler added in Start so the view model stops calling into this
        /// destroyed object, and clears the cached references.
        /// </summary>
        void OnDestroy()
        {
            if (ViewModel != null)
            {
                ViewModel.onSnapshotLoaded -= RefreshListPictures;
            }

            profileExperienceManager = null;
            mentorStudentList = null;
            mainFSM = null;
            studentUIFSM = null;
            mentorUIFSM = null;
        }

        private void SendEventToFSM(string eventName)
        {
            SendEventToFSM(eventName, mainFSM);
        }

        /// <summary>
        /// A null FSM or an empty event name is ignored. This lets callers pass FSM fields that may
        /// be unassigned or already cleared by OnDestroy.
        /// </summary>
        private void SendEventToFSM(string eventName, PlayMakerFSM fsm)
        {
            if (fsm != null
                && !string.IsNullOrEmpty(eventName))
            {
                fsm.SendEvent(eventName);
            }
        }

        private void UpdateVariables()
        {
            if (isMentorLevelVar != null)
            {
                isMentorLevelVar.Value = IsMentorLevel;
            }
        }

        private void RefreshItems()
        {
            // With no stored results, the previous sourceList contents are left unchanged.
            if (mentorStudentList != null
                && mentorStudentList.Count > 0)
            {
                // Get the smallest once 
                int itemCount = Mathf.Min(mentorStudentList.Count, availableUsersCap);

                // A new array replaces the old one. Every row gets the player's own role as
                // IsMentor, not the listed user's role.
                sourceList.List = new MentorStudentItemCollection.MentorStudentItemSource[itemCount];

                for (int i = 0; i < itemCount; i++)
                {
                    MentorStudentListItem currentItem = mentorStudentList[i];

                    MentorStudentItemCollection.MentorStudentItemSource source = new MentorStudentItemCollection.MentorStudentItemSource
                    {
                        UserName = currentItem.RacerName,
                        IsMentor = IsMentorLevel,
                        UserLevel = currentItem.RacerLevel,
                        Picture = currentItem.SocialSnapShot,
                    };

                    sourceList.List[i] = source;
                }
            }
        }

        private void RefreshListPictures(int index)
        {
            // The index comes from the view model's onSnapshotLoaded event and is looked up in the
            // row collection built by RefreshItems.
            MentorStudentItemCollection.MentorStudentItemSource retrievedItem = sourceList.GetItemAtIndex(index);

            if (retrievedItem != null
                && retrievedItem.ItemFSM != null)
            {
                retrievedItem.ItemFSM.SendEvent("RefreshPictures");
            }
        }

        private void PrintTime()
        {
            // Logs only when MyInfo has a row key.
            if (ViewModel.MyInfo != null && !string.IsNullOrEmpty(ViewModel.MyInfo.RowKey))
            {
                C2gs.Log(string.Format("Remaining time: {0}", UpdateRemainingGiftTime()));
            }
        }

        private void PrintData()
        {
            if (mentorStudentList != null && mentorStudentList.Count > 0)
            {
                for (int i = 0; i < mentorStudentList.Count; i++)
                {
                    MentorStudentListItem item = mentorStudentList[i];
                    if (item != null)
                    {
                        // The picture column is logged as a fixed placeholder; only the racer
                        // names come from the list.
                        C2gs.Log(string.Format("Omega: Name: [{0}]\nPic: [{1}]", item.RacerName, "Nothing yet"));
                    }
                }
            }
            else
            {
                C2gs.LogWarning("Omega: Either the list is empty or is null");
            }
        }
    }
}
