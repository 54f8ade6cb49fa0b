/*
 * Runs the panel for a map point and its race events. It reacts to map point touches and avatar
 * arrivals, which come through the Quavarel event aggregator. From these it picks the selected
 * race event, filters which of the point's events the player may enter, and counts the cups earned
 * from medals. Services such as the profile manager, level manager, store loader, dialog box and
 * gesture controller are resolved lazily from Quavarel and cached in fields. Assigning RaceEvent
 * updates the type label, raises change notices, requests leaderboards and redraws the selection
 * slots. LoadEvent then gates entry by energy, cylinders and level before preloading the race and
 * opening the store, and after a race two chained coroutines play unlock effects while panning the
 * camera.
 */
using QuaraVio.Contracts.Trace;
using QuaraVio.Contracts.UI;
using QuaraVio.Core;
using QuaraVio.Core.EventAggregator.Events;
using QuaraVio.Core.Interfaces;
using QuaraVio.Core.Map;
using QuaraVio.Core.Map.Events;
using QuaraVio.Core.SocialScoring;
using QuaraVio.NitroChimpWT.Map;
using QuaraVio.NitroChimpWT.UI;
using QuaraVio.NitroChimpWT.UI.Store.ViewModels;
using QuaraVio.NitroChimpWTCore;
using QuaraVio.NitroChimpWTCore.Controllers;
using QuaraVio.NitroChimpWTCore.Events;
using QuaraVio.NitroChimpWTCore.Interfaces;
using QuaraVio.NitroChimpWTCore.Model;
using HutongGames.PlayMaker;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using QuaraVio.ObmeZaWT.UI;
using QuaraVio.ObmeZaWTCore.Controllers;

namespace QuaraVio.NitroChimpWT
{
    /// <summary>
    /// Awake registers this component as the Quavarel singleton for EventViewModel, and OnDestroy
    /// unregisters it, so at most one live instance is reachable that way. Its state lives in
    /// fields filled either by map events or by the inspector.
    /// </summary>
    [AddComponentMenu("NitroChimpWT/UI/Event View Model")]
    public class EventViewModel : BaseBehaviour
    {
        /// <summary>
        /// One entry per selection slot. Slot j shows MapPointTouch.RaceEventList[j], and Start
        /// writes the slot index into each button's Data so SelectEvent can map a click back to its
        /// event.
        /// </summary>
        public EventSelection[] eventSelection;

        public EventView eventView;

        public MapViewModel mapViewModel;

        /// <summary>
        /// SelectEvent moves this marker to the clicked slot's position. Awake records its starting
        /// local position in rayInitPos, and ResetEvent restores it there.
        /// </summary>
        public Transform rays;

        public SpriteText eventTypeLabel;

        public RawImage characterImage;

        public QuaraVio.NitroChimpWTCore.Model.RaceEvent touchedRaceEvent;

        /// <summary>
        /// Stays at Vector3.zero when rays is not assigned, because Awake copies it only when rays
        /// exists.
        /// </summary>
        private Vector3 rayInitPos;

        private IDialogBox dialogBox;

        private ILevelLoaderCache levelLoaderCache;

        private LevelManager levelManager;

        private ProfileManager profileManager;

        private ProfileExperienceManager profileExperienceManager;

        private IStoreLoader storeLoader;

        private QuaraVio.NitroChimpWT.Map.NitroMapLevelInfo levelInfo;

        /// <summary>
        /// The inspector value wins. The MapController property resolves from Quavarel only while
        /// this is null, and casts with "as", so a resolved controller of another type leaves it
        /// null.
        /// </summary>
        [SerializeField]
        private QuaraVio.NitroChimpWT.Map.NitroMapController mapController;

        private int requiredCupsToUnlock;

        private int requiredCoinsToUnlock;

        private QuaraVio.Core.SocialScoring.LeaderboardsManager platformLeaderboardManager;

        private int eventTotalCups;

        private int currentEventWonCups;

        private QuaraVio.NitroChimpWTCore.Model.RaceEvent raceEvent;

        private List<QuaraVio.NitroChimpWTCore.Controllers.RaceEventAsset> raceEventDebug;

        /// <summary>
        /// A map point whose next avatar arrival should move the camera once.
        /// OnMapPointArrivalEvent clears it after handling that arrival.
        /// </summary>
        private QuaraVio.Core.Map.MapPoint preEventPanelPointOwner;

        private bool isShowingPreEvent;

        /// <summary>
        /// Only SocialFriends assigns this, always to true. Once it is set, the ShowDetail setter
        /// and a same-reference RaceEvent assignment stop requesting leaderboards, although a
        /// changed RaceEvent still requests them.
        /// </summary>
        private bool showFirstTimeLeaderboards;

        private bool disableForTournament;

        private ISocial social;

        private StoreViewModel storeViewModel;

        /// <summary>
        /// Filled through Quavarel.GetSingleton by the GesturesController property. The
        /// fingerGestureController field below is filled through Resolve instead, and the unlock
        /// coroutines use both properties.
        /// </summary>
        private FingerGestureController gesturesController;

        private bool isLocked;

        private bool unLockEvent;

        private string pointName;

        private bool showDetail;

        private FingerGestureController fingerGestureController;

        public bool OpenUIOnMapPointArrival { get; set; }

        /// <summary>
        /// Tries resolution again on every read until a controller is found, so it returns null
        /// while FingerGestureController cannot yet be resolved.
        /// </summary>
        private FingerGestureController GesturesController
        {
            get
            {
                if (gesturesController == null && QuaraVio.Core.Quavarel.CanResolve<FingerGestureController>())
                {
                    gesturesController = QuaraVio.Core.Quavarel.GetSingleton<FingerGestureController>();
                }
                return gesturesController;
            }
        }

        /// <summary>
        /// Lazily resolved. Several members read Social.IsLoggedIn without a null check, so they
        /// need ISocial to be resolvable by the time they run.
        /// </summary>
        protected ISocial Social
        {
            get
            {
                if (social == null && QuaraVio.Core.Quavarel.CanResolve<ISocial>())
                {
                    social = QuaraVio.Core.Quavarel.Resolve<ISocial>();
                }
                return social;
            }
        }

        /// <summary>
        /// Returns an empty string when there is no event, when the event has no platform
        /// leaderboard, or when its Android leaderboard ID is empty. ShowPlatformLeaderboardUI
        /// tests for that empty result.
        /// </summary>
        protected string LeaderboardId
        {
            get
            {
                string result = string.Empty;
                if (RaceEvent != null && RaceEvent.HasPlatformLeaderboard && !string.IsNullOrEmpty(RaceEvent.AndroidLeaderboardID))
                {
                    result = RaceEvent.AndroidLeaderboardID;
                }
                return result;
            }
        }

        public bool IsShowingPreEvent
        {
            get
            {
                return isShowingPreEvent;
            }
            set
            {
                isShowingPreEvent = value;
                OnPropertyChanged("IsShowingPreEvent");
            }
        }

        public bool EnoughCups { get; protected set; }

        public bool EnoughLevel { get; protected set; }

        public bool IsLocked
        {
            get
            {
                return isLocked;
            }
            set
            {
                isLocked = value;
                OnPropertyChanged("IsLocked");
            }
        }

        public bool UnLockEvent
        {
            get
            {
                return unLockEvent;
            }
            set
            {
                unLockEvent = value;
                OnPropertyChanged("UnLockEvent");
            }
        }

        public string PointName
        {
            get
            {
                return pointName;
            }
            set
            {
                pointName = value;
                OnPropertyChanged("PointName");
            }
        }

        /// <summary>
        /// Joins the two numbers read from MapPointTouch with a dash; for example zone 2 and event
        /// 5 give "2-5".
        /// </summary>
        public string PointNumber
        {
            get
            {
                return ZoneNumber + "-" + EventNumber;
            }
        }

        /// <summary>
        /// Formats won against possible cups. For example, two listed events with gold on one and
        /// bronze on the other give "4/6".
        /// </summary>
        public string TotalUnlockedCups
        {
            get
            {
                return string.Concat(TotalPointCupsWon, "/", TotalEventCups);
            }
        }

        /// <summary>
        /// Plain storage. No member shown here reads it or raises a notice for it.
        /// </summary>
        public List<QuaraVio.NitroChimpWTCore.Controllers.RaceEventAsset> RaceEventDebug { get
            {
                return raceEventDebug;
            } set
            {
                raceEventDebug = value;
            } }

        public QuaraVio.Core.Map.MapPoint PreEventPanelPointOwner
        {
            get
            {
                return preEventPanelPointOwner;
            }
            set
            {
                preEventPanelPointOwner = value;
            }
        }

        /// <summary>
        /// Mirrors IsTournament and also stores that value in disableForTournament on every read.
        /// </summary>
        public bool DisableForTournament
        {
            get
            {
                return (disableForTournament = IsTournament);
            }
        }

        public bool IsShowing { get; set; }

        /// <summary>
        /// Turning details on while logged in requests friends' leaderboards only until
        /// SocialFriends has run once. Turning them off only raises the change notice.
        /// </summary>
        public bool ShowDetail
        {
            get
            {
                return showDetail;
            }
            set
            {
                showDetail = value;
                OnPropertyChanged("ShowDetail");
                if (showDetail && Social.IsLoggedIn && !showFirstTimeLeaderboards)
                {
                    SocialFriends();
                }
            }
        }

        /// <summary>
        /// A cached instance that has been disposed is discarded and resolved again. If the freshly
        /// resolved one is also disposed, or the type cannot be resolved, the getter returns null,
        /// so callers must test for null.
        /// </summary>
        public StoreViewModel StoreViewModel
        {
            get
            {
                if (storeViewModel == null || (storeViewModel != null && storeViewModel.IsDisposed))
                {
                    if (QuaraVio.Core.Quavarel.CanResolve<StoreViewModel>())
                    {
                        storeViewModel = QuaraVio.Core.Quavarel.Resolve<StoreViewModel>();
                        if (storeViewModel != null && storeViewModel.IsDisposed)
                        {
                            storeViewModel = null;
                        }
                    }
                    else
                    {
                        storeViewModel = null;
                    }
                }
                return storeViewModel;
            }
        }

        public MapViewModel MapViewModelInstance
        {
            get
            {
                return MapViewModel.Instance;
            }
        }

        public QuaraVio.Core.Map.MapPoint CurrentAvatarMapPoint { get; set; }

        public QuaraVio.Core.Map.MapPoint CurrentTouchPoint { get; set; }

        public QuaraVio.NitroChimpWT.Map.NitroMapController MapController
        {
            get
            {
                if (mapController == null && QuaraVio.Core.Quavarel.CanResolve<QuaraVio.Core.Map.MapController>())
                {
                    mapController = QuaraVio.Core.Quavarel.Resolve<QuaraVio.Core.Map.MapController>() as QuaraVio.NitroChimpWT.Map.NitroMapController;
                }
                return mapController;
            }
        }

        /// <summary>
        /// The cast yields null when the registered MapLevelInfo is not a NitroMapLevelInfo.
        /// Resolution is then tried again on the next read.
        /// </summary>
        public QuaraVio.NitroChimpWT.Map.NitroMapLevelInfo LevelInfo
        {
            get
            {
                if (levelInfo == null && QuaraVio.Core.Quavarel.CanResolve<QuaraVio.Core.Map.MapLevelInfo>())
                {
                    levelInfo = QuaraVio.Core.Quavarel.Resolve<QuaraVio.Core.Map.MapLevelInfo>() as QuaraVio.NitroChimpWT.Map.NitroMapLevelInfo;
                }
                return levelInfo;
            }
        }

        public int RequiredCupsToUnlock
        {
            get
            {
                return requiredCupsToUnlock;
            }
            set
            {
                requiredCupsToUnlock = value;
                OnPropertyChanged("RequiredCupsToUnlock");
            }
        }

        /// <summary>
        /// Unlike RequiredCupsToUnlock, this setter raises no change notice. UnlockEventWithCoins
        /// reads this value as the price it deducts.
        /// </summary>
        public int RequiredCoinsToUnlock
        {
            get
            {
                return requiredCoinsToUnlock;
            }
            set
            {
                requiredCoinsToUnlock = value;
            }
        }

        public FingerGestureController FingerGestureController
        {
            get
            {
                if (fingerGestureController == null && QuaraVio.Core.Quavarel.CanResolve<FingerGestureController>())
                {
                    fingerGestureController = QuaraVio.Core.Quavarel.Resolve<FingerGestureController>();
                }
                return fingerGestureController;
            }
        }

        /// <summary>
        /// Lazily resolved. The failure paths of LoadEvent, UnlockEventWithCoins, ValidateBikeCCs
        /// and SuccesPoint call it without a null check.
        /// </summary>
        public IDialogBox DialogBox
        {
            get
            {
                if (dialogBox == null && QuaraVio.Core.Quavarel.CanResolve<IDialogBox>())
                {
                    dialogBox = QuaraVio.Core.Quavarel.Resolve<IDialogBox>();
                }
                return dialogBox;
            }
        }

        public ProfileExperienceManager ProfileExperiencieManager
        {
            get
            {
                if (profileExperienceManager == null && QuaraVio.Core.Quavarel.CanResolve<ProfileExperienceManager>())
                {
                    profileExperienceManager = QuaraVio.Core.Quavarel.Resolve<ProfileExperienceManager>();
                }
                return profileExperienceManager;
            }
        }

        public QuaraVio.Core.SocialScoring.LeaderboardsManager PlatformLeaderboardManager
        {
            get
            {
                if (platformLeaderboardManager == null && QuaraVio.Core.Quavarel.CanResolve<LeaderboardsManager>())
                {
                    platformLeaderboardManager = QuaraVio.Core.Quavarel.Resolve<LeaderboardsManager>();
                }
                return platformLeaderboardManager;
            }
        }

        public List<RaceEvent> PointEvents { get; set; }

        /// <summary>
        /// Gives "Tournament" for tournament events and the track definition name otherwise. It
        /// gives an empty string when there is no event or its track or definition is missing.
        /// </summary>
        public string EventName
        {
            get
            {
                string result = string.Empty;
                if (RaceEvent != null && this.IsTournament)
                {
                    result = "Tournament";
                }
                else if (RaceEvent != null && RaceEvent.EventTrack != null && RaceEvent.EventTrack.Definition != null)
                {
                    result = RaceEvent.EventTrack.Definition.Name;
                }
                return result;
            }
        }

        public bool FaceBookConnection
        {
            get
            {
                return Social.IsLoggedIn;
            }
        }

        public string FaceBookHighScoreLabel { get; set; }

        public int EventTotalCups
        {
            get
            {
                return eventTotalCups;
            }
            set
            {
                eventTotalCups = value;
                OnPropertyChanged("EventTotalCups");
            }
        }

        public int CurrentEventWonCups
        {
            get
            {
                return currentEventWonCups;
            }
            set
            {
                currentEventWonCups = value;
                OnPropertyChanged("CurrentEventWonCups");
            }
        }

        /// <summary>
        /// The three warnings only report missing services. The result depends only on
        /// ProfileManager and its current profile, and it falls back to 0 when either is missing.
        /// </summary>
        public int PlayerLevel
        {
            get
            {
                int result = 0;
                if (ProfileManager == null)
                {
                    QuaraVio.Core.Quavarel.LogWarning("ProfileManager is null");
                }
                if (ProfileExperiencieManager == null)
                {
                    QuaraVio.Core.Quavarel.LogWarning("ProfileExperiencieManager is null");
                }
                else if (ProfileExperiencieManager.CurrentExperienceRow == null)
                {
                    QuaraVio.Core.Quavarel.LogWarning("CurrentExperienceRow is null");
                }
                if (ProfileManager != null && ProfileManager.CurrentPlayerProfile != null)
                {
                    result = ProfileManager.CurrentPlayerProfile.CurrentLevel;
                }
                return result;
            }
        }

        /// <summary>
        /// Truncates the float cup quantity, so 7.9 cups count as 7. A missing ProfileManager logs
        /// a warning and yields 0.
        /// </summary>
        public int PlayerCups
        {
            get
            {
                int result = 0;
                if (ProfileManager == null)
                {
                    QuaraVio.Core.Quavarel.LogWarning("ProfileManager is null");
                }
                else
                {
                    result = (int)ProfileManager.CurrentPlayerProfile.Resources.EventsCups.Quantity;
                }
                return result;
            }
        }

        /// <summary>
        /// An event with no UnlockedByEventID is open. Otherwise the player must have finished
        /// first in the unlocking event's profile. With no profile manager or no selected event,
        /// the result is false.
        /// </summary>
        public bool PlayerWonRequiredEvent
        {
            get
            {
                bool result = false;
                if (ProfileManager != null && RaceEvent != null)
                {
                    if (string.IsNullOrEmpty(RaceEvent.UnlockedByEventID))
                    {
                        result = true;
                    }
                    else
                    {
                        RaceEventProfile unlockingEventProfile = ProfileManager.GetEventProfileById(RaceEvent.UnlockedByEventID, false);
                        if (unlockingEventProfile != null && unlockingEventProfile.PlayerEventResult != null && unlockingEventProfile.PlayerEventResult.EventPosition == 1)
                        {
                            result = true;
                        }
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Reads RaceEvent.RequiredLevel directly, so a RaceEvent must be selected before this is
        /// read.
        /// </summary>
        public bool LevelValidation
        {
            get
            {
                if (PlayerLevel >= RaceEvent.RequiredLevel)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Treats tournaments, StyleCup events and any run while the level loader cache holds a
        /// tournament as scored by points rather than by time.
        /// </summary>
        public bool IsScoreEvent
        {
            get
            {
                return RaceEvent is TournamentEvent || RaceEvent.EventType == TrackEventType.StyleCup || LevelManager.LevelLoaderCache.CurrentTournamentEvent != null;
            }
        }

        /// <summary>
        /// A profile with no best score gets a zero-valued default written into it before it is
        /// read. StyleCup gets 0 points, and every other type gets DateTime.MinValue, which the
        /// medal checks treat as "no time recorded".
        /// </summary>
        public string EventBestScore
        {
            get
            {
                if (RaceEventProfile.BestScore == null)
                {
                    if (RaceEvent.EventType == TrackEventType.StyleCup)
                    {
                        RaceEventProfile.BestScore = new QuaraVio.NitroChimpWTCore.Model.EventPointsScore { PointsScore = 0f };
                    }
                    else
                    {
                        RaceEventProfile.BestScore = new QuaraVio.NitroChimpWTCore.Model.EventTimeScore { ScoreTime = DateTime.MinValue };
                    }
                }
                return RaceEventProfile.BestScore.Score;
            }
        }

        /// <summary>
        /// Reads the stored medal flag. The lookup asks for the tournament profile when the
        /// selected event is a TournamentEvent.
        /// </summary>
        public bool HasBronceMedal
        {
            get
            {
                QuaraVio.NitroChimpWTCore.Model.RaceEventProfile eventProfile = ProfileManager.GetEventProfileById(RaceEvent.ProfileId, RaceEvent is TournamentEvent);
                return eventProfile.HasBronceMedal;
            }
        }

        public bool HasSilverMedal
        {
            get
            {
                QuaraVio.NitroChimpWTCore.Model.RaceEventProfile eventProfile = ProfileManager.GetEventProfileById(RaceEvent.ProfileId, RaceEvent is TournamentEvent);
                return eventProfile.HasSilverMedal;
            }
        }

        public bool HasGoldMedal
        {
            get
            {
                QuaraVio.NitroChimpWTCore.Model.RaceEventProfile eventProfile = ProfileManager.GetEventProfileById(RaceEvent.ProfileId, RaceEvent is TournamentEvent);
                return eventProfile.HasGoldMedal;
            }
        }

        /// <summary>
        /// Index 2 of RewardCaps holds the gold thresholds and index 1 the silver ones. Score-based
        /// events return DateTime.MinValue here and expose their thresholds through the score
        /// properties below.
        /// </summary>
        public DateTime GoldTrophyCondition
        {
            get
            {
                return GetFirstTrophyRequirementsTimed(RaceEvent);
            }
        }

        public DateTime SilverTrophyCondition
        {
            get
            {
                return GetSecondTrophyRequirementsTimed(RaceEvent);
            }
        }

        public string BronceTrophyCondition
        {
            get
            {
                return GetThirdTrophyRequirementsTimed(RaceEvent);
            }
        }

        /// <summary>
        /// Returns 0 for time-based events. Otherwise it returns the points threshold, taken from
        /// the cached tournament's caps when one is loaded.
        /// </summary>
        public float GoldTrophyConditionScore
        {
            get
            {
                return GetFirstTrophyRequirementsScore(RaceEvent);
            }
        }

        public float SilverTrophyConditionScore
        {
            get
            {
                return GetSecondTrophyRequirementsScore(RaceEvent);
            }
        }

        public string BronceTrophyConditionScore
        {
            get
            {
                return GetThirdTrophyRequirementsScore(RaceEvent);
            }
        }

        /// <summary>
        /// Medals are chained: gold requires silver, which requires bronze, which requires
        /// finishing first. Score-based events compare the best points against the gold ScoreCap at
        /// RewardCaps[2]. Time-based events compare the best time against the gold TimeCap. A
        /// missing best score is first replaced by a zero default stored in the profile.
        /// </summary>
        public bool CheckGoldMedal(RaceEvent raceEvent)
        {
            bool result = false;
            if (raceEvent != null)
            {
                QuaraVio.NitroChimpWTCore.Model.RaceEventProfile eventProfile = ProfileManager.GetEventProfileById(raceEvent.ProfileId, false);
                if (raceEvent is TournamentEvent || raceEvent.EventType == TrackEventType.StyleCup)
                {
                    if (eventProfile.BestScore == null)
                    {
                        if (raceEvent.EventType == TrackEventType.StyleCup)
                        {
                            eventProfile.BestScore = new QuaraVio.NitroChimpWTCore.Model.EventPointsScore { PointsScore = 0f };
                        }
                        else
                        {
                            eventProfile.BestScore = new QuaraVio.NitroChimpWTCore.Model.EventTimeScore { ScoreTime = DateTime.MinValue };
                        }
                    }
                    // For example, with a gold cap of 5000 points, a best of 5200 passes, provided
                    // silver also passes.
                    result = (this.CheckSilverMedal(raceEvent) && GetPointScore(eventProfile.BestScore) >= raceEvent.RewardCaps[2].ScoreCap);
                }
                else
                {
                    // DateTime.Compare gives a negative value when the best time is earlier than
                    // the cap, 0 when equal, and a positive value when later.
                    int timeVsCap = DateTime.Compare(GetTimeScore(eventProfile.BestScore), raceEvent.RewardCaps[2].TimeCap);
                    // For TimeAttack the best time must be strictly later than the cap. For other
                    // types it must be at or before the cap; for example, a best of 1:20 against a
                    // cap of 1:30 on SpeedCup gives a negative result and meets the cap.
                    bool meetsTimeCap = raceEvent.EventType == TrackEventType.TimeAttack ? timeVsCap > 0 : timeVsCap <= 0;
                    // A best time of DateTime.MinValue means no time was recorded, so it never
                    // earns the medal, even though it compares as earliest.
                    if (meetsTimeCap && GetTimeScore(eventProfile.BestScore) != DateTime.MinValue && this.CheckSilverMedal(raceEvent))
                    {
                        result = true;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Same logic as CheckGoldMedal but against the silver caps at RewardCaps[1], and it is
        /// chained to bronze instead of silver.
        /// </summary>
        public bool CheckSilverMedal(RaceEvent raceEvent)
        {
            bool result = false;
            if (raceEvent != null)
            {
                QuaraVio.NitroChimpWTCore.Model.RaceEventProfile eventProfile = ProfileManager.GetEventProfileById(raceEvent.ProfileId, false);
                if (raceEvent is TournamentEvent || raceEvent.EventType == TrackEventType.StyleCup)
                {
                    if (eventProfile.BestScore == null)
                    {
                        if (raceEvent.EventType == TrackEventType.StyleCup)
                        {
                            eventProfile.BestScore = new QuaraVio.NitroChimpWTCore.Model.EventPointsScore { PointsScore = 0f };
                        }
                        else
                        {
                            eventProfile.BestScore = new QuaraVio.NitroChimpWTCore.Model.EventTimeScore { ScoreTime = DateTime.MinValue };
                        }
                    }
                    result = (this.CheckBronceMedal(raceEvent) && GetPointScore(eventProfile.BestScore) >= raceEvent.RewardCaps[1].ScoreCap);
                }
                else
                {
                    int timeVsCap = DateTime.Compare(GetTimeScore(eventProfile.BestScore), raceEvent.RewardCaps[1].TimeCap);
                    bool meetsTimeCap = raceEvent.EventType == TrackEventType.TimeAttack ? timeVsCap > 0 : timeVsCap <= 0;
                    if (meetsTimeCap && GetTimeScore(eventProfile.BestScore) != DateTime.MinValue && this.CheckBronceMedal(raceEvent))
                    {
                        result = true;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Bronze means the stored event result is first position, so every silver and gold also
        /// implies a first-place finish. The event and its profile's PlayerEventResult are
        /// dereferenced without null checks.
        /// </summary>
        public bool CheckBronceMedal(RaceEvent raceEvent)
        {
            QuaraVio.NitroChimpWTCore.Model.RaceEventProfile eventProfile = ProfileManager.GetEventProfileById(raceEvent.ProfileId, raceEvent is TournamentEvent);
            bool result = false;
            if (eventProfile.PlayerEventResult.EventPosition == 1)
            {
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Counts up to three cups per listed event by walking the bronze, silver and gold checks
        /// in order. For example, gold on one event and bronze on another give 4. While the
        /// GameObject is inactive in the hierarchy, it returns 0 and leaves CurrentEventWonCups
        /// unchanged.
        /// </summary>
        private int GetCompleteCups()
        {
            int cups = 0;
            if (base.gameObject.activeInHierarchy)
            {
                for (int i = 0; i < PointEvents.Count; i++)
                {
                    if (this.CheckBronceMedal(PointEvents[i]))
                    {
                        cups++;
                        if (this.CheckSilverMedal(PointEvents[i]))
                        {
                            cups++;
                            if (this.CheckGoldMedal(PointEvents[i]))
                            {
                                cups++;
                            }
                        }
                    }
                }
                CurrentEventWonCups = cups;
            }
            return cups;
        }

        public bool IsTournament
        {
            get
            {
                return RaceEvent is QuaraVio.NitroChimpWTCore.Model.TournamentEvent;
            }
        }

        /// <summary>
        /// Performs the same type test as IsTournament. RaceEventProfile uses it to choose the
        /// tournament profile lookup.
        /// </summary>
        public bool LoadingTournament
        {
            get
            {
                return (RaceEvent as TournamentEvent) != null;
            }
        }

        /// <summary>
        /// Looks up the definition for the current profile's selected vehicle ID. LoadEvent and
        /// ValidateBikeCCs read its Cylinders without a null check.
        /// </summary>
        public MotorcyleBaseDefinition PlayerSelectedVehicle
        {
            get
            {
                return ProfileManager.GetVehicleById(ProfileManager.CurrentPlayerProfile.SelectedVehicleId);
            }
        }

        public CharacterBaseDefinition PlayerSelectedCharacter
        {
            get
            {
                return ProfileManager.GetCharacterById(ProfileManager.CurrentPlayerProfile.SelectedCharacterId);
            }
        }

        public ProfileManager ProfileManager
        {
            get
            {
                if (profileManager == null && QuaraVio.Core.Quavarel.CanResolve<ProfileManager>())
                {
                    profileManager = QuaraVio.Core.Quavarel.Resolve<ProfileManager>();
                }
                return profileManager;
            }
        }

        /// <summary>
        /// When the reference changes, the setter does four things in order. It looks up the
        /// localized type label, for example StyleCup becomes key "EVENT_TYPE_STYLECUP" in the
        /// "General" table. It then raises the change notice, requests leaderboards if the player
        /// is logged in, and redraws the slots. Assigning the same reference again only makes the
        /// first-time leaderboard request.
        /// </summary>
        public QuaraVio.NitroChimpWTCore.Model.RaceEvent RaceEvent
        {
            get
            {
                return raceEvent;
            }
            set
            {
                bool changed = !object.ReferenceEquals(raceEvent, value);
                raceEvent = value;
                if (changed)
                {
                    if (eventTypeLabel != null && raceEvent != null)
                    {
                        // Capacity and maximum capacity are both 25 characters. "EVENT_TYPE_"
                        // takes 11, leaving 14 for the upper-cased type name; for example
                        // ELIMINATION gives 22 characters. Appending past the maximum throws
                        // ArgumentOutOfRangeException.
                        StringBuilder stringBuilder = new StringBuilder(25, 25);
                        stringBuilder.Length = 0;
                        stringBuilder.AppendFormat("EVENT_TYPE_{0}", raceEvent.EventType.ToString().ToUpper());
                        eventTypeLabel.Text = QuaraVio.Core.Quavarel.Language.Get(stringBuilder.ToString(), "General");
                    }
                    OnPropertyChanged("RaceEvent");
                    // Social is dereferenced without a null check, so an unresolvable ISocial
                    // throws here on every change.
                    if (Social.IsLoggedIn)
                    {
                        SocialFriends();
                    }
                    // Runs even when the new value is null, because the slots depend on
                    // MapPointTouch and PointEvents rather than on the event itself.
                    ShowEventSelection();
                    return;
                }
                if (!showFirstTimeLeaderboards && Social.IsLoggedIn)
                {
                    SocialFriends();
                }
            }
        }

        /// <summary>
        /// Loads the event profile as current, which also changes
        /// ProfileManager.CurrentRaceEventProfile. It returns the reward only when the stored
        /// position is not first. For example, a reward of 5 with position 2 gives 5, and position
        /// 1 gives 0. Tournaments, and a missing profile manager, give 0.
        /// </summary>
        public float HardCurrencyReward
        {
            get
            {
                float reward = RaceEvent.HardCurrencyReward;
                bool noReward = true;
                if (ProfileManager != null && !this.IsTournament)
                {
                    ProfileManager.LoadCurrentEventProfile(RaceEvent.ProfileId, false);
                    noReward = (ProfileManager.CurrentRaceEventProfile.PlayerEventResult.EventPosition == 1);
                }
                if (noReward)
                {
                    reward = 0f;
                }
                return reward;
            }
        }

        /// <summary>
        /// Fetches the profile again on every read, choosing the tournament lookup when the
        /// selected event is a TournamentEvent.
        /// </summary>
        public QuaraVio.NitroChimpWTCore.Model.RaceEventProfile RaceEventProfile
        {
            get
            {
                return ProfileManager.GetEventProfileById(RaceEvent.ProfileId, LoadingTournament);
            }
        }

        protected ILevelLoaderCache LevelLoaderCache
        {
            get
            {
                if (levelLoaderCache == null && QuaraVio.Core.Quavarel.CanResolve<ILevelLoaderCache>())
                {
                    levelLoaderCache = QuaraVio.Core.Quavarel.Resolve<ILevelLoaderCache>();
                }
                return levelLoaderCache;
            }
        }

        /// <summary>
        /// Resolves again when the cached manager has been disposed. The manager is kept only while
        /// Quavarel can still resolve the type.
        /// </summary>
        protected LevelManager LevelManager
        {
            get
            {
                if (QuaraVio.Core.Quavarel.CanResolve<LevelManager>() && (levelManager == null || (levelManager != null && levelManager.IsDisposed)))
                {
                    levelManager = QuaraVio.Core.Quavarel.Resolve<LevelManager>();
                }
                return levelManager;
            }
        }

        /// <summary>
        /// Calls GetSingleton without a CanResolve check. LoadEvent tests the result for null
        /// before using it.
        /// </summary>
        public IStoreLoader StoreLoader
        {
            get
            {
                if (storeLoader == null)
                {
                    storeLoader = QuaraVio.Core.Quavarel.GetSingleton<IStoreLoader>();
                }
                return storeLoader;
            }
        }

        /// <summary>
        /// SelectRaceEvent flips this flag on each call.
        /// </summary>
        protected bool ReportedEventSelection { get; set; }

        public void EventPanelConfirmation(bool confirm)
        {
            QuaraVio.Core.Quavarel.Log(string.Format("EventPanelConfirmation", confirm));
        }

        /// <summary>
        /// Clearing RaceEvent goes through its setter, which raises the notice and resets the
        /// slots. ShowDetail and UnLockEvent then raise their own notices.
        /// </summary>
        public void GoToMap()
        {
            Unpause();
            RaceEvent = null;
            ShowDetail = false;
            UnLockEvent = false;
        }

        /// <summary>
        /// Network challenge mode applies only to logged-in players in non-tournament events.
        /// LoadEvent reads this flag from RaceEvent to choose its network branch.
        /// </summary>
        public void GoToRace()
        {
            if (Social.IsLoggedIn && !this.IsTournament)
            {
                RaceEvent.NetworkChallenge = true;
            }
            else
            {
                RaceEvent.NetworkChallenge = false;
            }
            GoToRaceLoad();
            IsShowing = false;
        }

        /// <summary>
        /// Same start path as GoToRace. When the map loads a separate store scene, it also unpauses
        /// the pre-event frames and gestures.
        /// </summary>
        public void GoToBikeUpgrade()
        {
            if (Social.IsLoggedIn && !this.IsTournament)
            {
                RaceEvent.NetworkChallenge = true;
            }
            else
            {
                RaceEvent.NetworkChallenge = false;
            }
            GoToRaceLoad();
            IsShowing = false;
            if (MapViewModelInstance != null && MapViewModelInstance.LoadSeparateStoreScene)
            {
                Unpause();
            }
        }

        /// <summary>
        /// Loads the selected RaceEvent. Callers must have selected one, because LoadEvent reads
        /// several of its checks from the RaceEvent property.
        /// </summary>
        public void GoToRaceLoad()
        {
            IsShowing = false;
            ShowDetail = false;
            UnLockEvent = false;
            LoadEvent(RaceEvent);
        }

        /// <summary>
        /// Publishes the touched point. The camera moves only when the avatar already stands on it,
        /// and the camera-move-finished event later sets ShowDetail through MovementCameraFinished.
        /// </summary>
        public void GoToEventDetails()
        {
            QuaraVio.Core.Quavarel.EventAggregator.GetEvent<EventDetailsEvent>().Publish(CurrentTouchPoint);
            if (CurrentAvatarMapPoint == CurrentTouchPoint)
            {
                QuaraVio.Core.Quavarel.Log("-->> can show events " + FsmVariables.GlobalVariables.GetFsmBool("isShowingBikeUpgrade").Value);
                IsShowingPreEvent = false;
                MoveCameraToPoint();
            }
        }

        public void GoToUnLockEvent()
        {
            SuccesPoint();
        }

        /// <summary>
        /// Entry needs enough energy, enough cylinders, and either a win in the unlocking event or
        /// the required level. PlayerWonRequiredEvent and IsTournament read the RaceEvent property
        /// rather than this argument. A tournament loads its profile into the LevelManager, while
        /// other events clear LevelManager.CurrentTournamentEvent. The event is then marked played,
        /// preloaded and sent to the store.
        /// </summary>
        public void LoadEvent(QuaraVio.NitroChimpWTCore.Model.RaceEvent raceEvent)
        {
            if (raceEvent != null)
            {
                if (ProfileManager.CurrentPlayerProfile.Resources.Energy.Quantity >= raceEvent.RequiredEnergy && PlayerSelectedVehicle.Cylinders >= raceEvent.RequiredCylinders)
                {
                    if (PlayerWonRequiredEvent || CheckEventLevel(raceEvent))
                    {
                        if (StoreLoader == null)
                        {
                            QuaraVio.Core.Quavarel.LogError("No store loader avilable.");
                            return;
                        }
                        if (LevelManager == null)
                        {
                            QuaraVio.Core.Quavarel.LogError("Level manager null");
                            return;
                        }
                        if (IsTournament)
                        {
                            LevelManager.LoadTournamentProfile(raceEvent as TournamentEvent);
                        }
                        else
                        {
                            LevelManager.CurrentTournamentEvent = null;
                        }
                        raceEvent.IsPlayed = true;
                        // With a separate store scene, a background-process start is announced so
                        // listeners can show progress while loading.
                        if (MapViewModelInstance != null && MapViewModelInstance.LoadSeparateStoreScene)
                        {
                            QuaraVio.Core.Quavarel.EventAggregator.GetEvent<BackgroundProcessEvent>().Publish(new BackgroundProcessArguments("LoadEvent", BackgroundProcessPhase.Start));
                        }
                        // Competitors are preloaded only for network challenges with more than one
                        // racer. LoadEventFromMap starts right after that request either way,
                        // without waiting for the competitor callback.
                        if (RaceEvent.NetworkChallenge && !this.IsTournament)
                        {
                            if (raceEvent.TotalRacers > 1)
                            {
                                QuaraVio.Core.Quavarel.EventAggregator.GetEvent<EventCompetitorsLoadBegin>().Publish();
                                // When the competitor preload finishes: if there are no computer
                                // characters, the map's store opens and load-complete is
                                // published; with a separate store scene, the store loader opens
                                // the store for this event; otherwise the map's store opens and
                                // load-complete is published.
                                LevelManager.NetworkPreLoadEvent(raceEvent, delegate
                                {
                                    if (LevelLoaderCache.ComputerCharacters == null)
                                    {
                                        if (MapViewModelInstance != null)
                                        {
                                            MapViewModelInstance.LoadStore();
                                            QuaraVio.Core.Quavarel.EventAggregator.GetEvent<EventCompetitorsLoadComplete>().Publish();
                                        }
                                    }
                                    else if (MapViewModelInstance != null && MapViewModelInstance.LoadSeparateStoreScene)
                                    {
                                        StoreLoader.LoadStore(raceEvent);
                                    }
                                    else if (MapViewModelInstance != null)
                                    {
                                        MapViewModelInstance.LoadStore();
                                        QuaraVio.Core.Quavarel.EventAggregator.GetEvent<EventCompetitorsLoadComplete>().Publish();
                                    }
                                });
                            }
                            LoadEventFromMap();
                            return;
                        }
                        else
                        {
                            if (raceEvent == null)
                            {
                                QuaraVio.Core.Quavarel.Log("-->> raceEvent es null");
                            }
                            if (LevelManager == null)
                            {
                                QuaraVio.Core.Quavarel.Log("-->> level manager es null");
                            }
                            
                            // This branch preloads first and then opens the map's store right
                            // away, without waiting for the preload callback.
                            LoadEventFromMap();

                            if (MapViewModelInstance != null)
                            {
                                MapViewModelInstance.LoadStore();
                            }
                            return;
                        }
                    }
                }
                // Reached when a requirement failed. Low energy shows a dialog whose confirm may
                // open the store, a cylinder shortfall returns silently, and any other failure
                // only logs a warning.
                if (ProfileManager.CurrentPlayerProfile.Resources.Energy.Quantity < raceEvent.RequiredEnergy)
                {
                    DialogBox.ShowDialog(QuaraVio.Core.Quavarel.Language.Get("NOT_ENOUGH_ENERGY", "MessageDialogs"), true, ShowConfirmationCompleted);
                    return;
                }
                else if (PlayerSelectedVehicle.Cylinders < raceEvent.RequiredCylinders)
                {
                    return;
                }
                QuaraVio.Core.Quavarel.LogWarning("EventViewModel: Can't load selected event. There is an unknown condition you don't satisfy to enter this event.");
            }
        }

        /// <summary>
        /// Returns true at once when the bike has enough cylinders. Otherwise it shows a dialog
        /// titled with the requirement, for example "250CC Required", returns false, and leaves the
        /// player's choice to resultHandler.
        /// </summary>
        public bool ValidateBikeCCs(Action<bool> resultHandler)
        {
            Debug.Log("ValidateBikeCCs for selected event " + RaceEvent.Name + " | req CC = " + RaceEvent.RequiredCylinders + " Selected bike CC = " + PlayerSelectedVehicle.Cylinders);
            if (PlayerSelectedVehicle.Cylinders >= RaceEvent.RequiredCylinders)
            {
                return true;
            }
            DialogBox.ShowDialog(raceEvent.RequiredCylinders + "CC Required", QuaraVio.Core.Quavarel.Language.Get("NOT_ENOUGH_CYLINDERS", "MessageDialogs"), false, true, "Ok", true, "Cancel", true, resultHandler);
            return false;
        }

        /// <summary>
        /// Publishing true disables the pre-event frames, and the gesture controller is also
        /// paused. Unpause reverses both steps.
        /// </summary>
        public void Pause()
        {
            QuaraVio.Core.Quavarel.EventAggregator.GetEvent<DisablePreEventsFramesEvent>().Publish(true);
            if (FingerGestureController != null)
            {
                FingerGestureController.Pause(true);
            }
        }

        /// <summary>
        /// Tournament panels hide the marker, and other panels show it at its Awake position. The
        /// point's first event is then selected again, which redraws the slots.
        /// </summary>
        public void ResetEvent()
        {
            if (rays)
            {
                if (this.IsTournament)
                {
                    rays.gameObject.SetActive(false);
                }
                else
                {
                    rays.gameObject.SetActive(true);
                }
                rays.localPosition = new Vector3(rayInitPos.x, rayInitPos.y, rayInitPos.z);
            }
            // The repeated null test is redundant but harmless. The first entry must exist and be
            // non-null before its definition is selected.
            if (MapPointTouch.RaceEventList != null && MapPointTouch.RaceEventList != null && MapPointTouch.RaceEventList.Count > 0 && MapPointTouch.RaceEventList[0] != null)
            {
                SelectRaceEvent(MapPointTouch.RaceEventList[0].Definition);
            }
        }

        public void Unpause()
        {
            QuaraVio.Core.Quavarel.EventAggregator.GetEvent<DisablePreEventsFramesEvent>().Publish(false);
            if (FingerGestureController != null)
            {
                FingerGestureController.Unpause();
            }
        }

        /// <summary>
        /// A map left in Race mode is switched to GoToZone so that later arrivals behave as
        /// ordinary zone travel. It then unpauses, hides this panel and shows the main map panel.
        /// </summary>
        public void RemoveEvent()
        {
            OpenUIOnMapPointArrival = false;
            IsShowing = false;
            if (LevelInfo.LoadMapFromSceneType == MapLevelInfo.LoadMapFrom.Race)
            {
                LevelInfo.LoadMapFromSceneType = MapLevelInfo.LoadMapFrom.GoToZone;
            }
            Unpause();
            // Reads the parent's name, so this component must not sit at the root of the
            // hierarchy.
            Debug.Log("<color=blue>RemoveEvent called from " + base.gameObject.name + " with parent = " + base.gameObject.transform.parent.gameObject.name + "</color>");
            this.eventView.HidePanel();
            MapViewModelInstance.ShowMainPanel();
        }

        /// <summary>
        /// Deducts the price and saves the profile; for example, 50 coins with a price of 30 leave
        /// 20. MapController.Success is then called if available. With too few coins, a dialog
        /// appears whose confirm may open the store. Missing profile data does nothing.
        /// </summary>
        public void UnlockEventWithCoins()
        {
            if (ProfileManager != null && ProfileManager.CurrentPlayerProfile != null && ProfileManager.CurrentPlayerProfile.Resources != null && ProfileManager.CurrentPlayerProfile.Resources.HardCurrency != null)
            {
                if (ProfileManager.CurrentPlayerProfile.Resources.HardCurrency.Quantity >= RequiredCoinsToUnlock)
                {
                    ProfileManager.CurrentPlayerProfile.Resources.HardCurrency.Quantity -= RequiredCoinsToUnlock;
                    ProfileManager.SaveCurrentPlayerProfile();
                    if (MapController != null)
                    {
                        MapController.Success();
                        return;
                    }
                }
                else
                {
                    DialogBox.ShowDialog(string.Empty, QuaraVio.Core.Quavarel.Language.Get("NOT_ENOUGH_COINS", "MessageDialogs"), QuaraVio.Core.Quavarel.Language.Get("OK"), QuaraVio.Core.Quavarel.Language.Get("CANCEL", "General"), true, ShowConfirmationCompleted);
                }
            }
        }

        /// <summary>
        /// Filtering must come first, because the RaceEvent setter redraws the slots from
        /// PointEvents. The selected event is the first asset passed, even if filtering drops it.
        /// EventTotalCups counts three per asset passed, so 4 assets give 12, while won cups are
        /// counted over the filtered list.
        /// </summary>
        public void UpdateEvent(List<RaceEventAsset> raceEventAsset)
        {
            FilterPoints(raceEventAsset);
            if (raceEventAsset.Count > 0)
            {
                RaceEvent = raceEventAsset[0].Definition;
            }
            EventTotalCups = raceEventAsset.Count * 3;
            this.GetCompleteCups();
            OnPropertyChanged("PointEvents");
        }

        public void RefreshEvent()
        {
        }

        /// <summary>
        /// Keeps the assets that CanShowEvent accepts, in their original order, and stores their
        /// definitions.
        /// </summary>
        public void FilterPoints(List<RaceEventAsset> raceEventAsset)
        {
            PointEvents.Clear();
            for (int i = 0; i < raceEventAsset.Count; i++)
            {
                if (this.CanShowEvent(raceEventAsset[i]))
                {
                    PointEvents.Add(raceEventAsset[i].Definition);
                }
            }
        }

        /// <summary>
        /// Tournament points list only their single tournament definition.
        /// </summary>
        public void FilterPoints(TournamentEventAsset tournamentEvent)
        {
            PointEvents.Clear();
            if (tournamentEvent != null)
            {
                PointEvents.Add(tournamentEvent.Definition);
            }
        }

        /// <summary>
        /// Marks the event as won at the gold level. It sets first place and writes a best score
        /// that passes the gold cap. Each medal flag not yet set adds one cup, so a profile that
        /// already has bronze gains 2. Newly setting gold also adds experience and reloads the
        /// experience table. The event's adjacent-point unlock flags are then copied into
        /// LevelInfo.
        /// </summary>
        public void CompleteEvent(QuaraVio.NitroChimpWTCore.Model.RaceEvent raceEvent)
        {
            if (ProfileManager != null)
            {
                QuaraVio.NitroChimpWTCore.Model.RaceEventProfile eventProfile = ProfileManager.GetEventProfileById(raceEvent.ProfileId, false);
                eventProfile.PlayerEventResult.EventPosition = 1;
                if (raceEvent is TournamentEvent || raceEvent.EventType == TrackEventType.StyleCup)
                {
                    if (raceEvent.EventType == TrackEventType.StyleCup)
                    {
                        // The stored points are one more than the gold cap, so a cap of 5000
                        // stores 5001 and passes the >= test.
                        eventProfile.BestScore = new QuaraVio.NitroChimpWTCore.Model.EventPointsScore { PointsScore = raceEvent.RewardCaps[2].ScoreCap + 1f };
                    }
                    else
                    {
                        eventProfile.BestScore = new QuaraVio.NitroChimpWTCore.Model.EventTimeScore { ScoreTime = raceEvent.RewardCaps[2].TimeCap };
                    }
                }
                else
                {
                    // The stored time equals the gold cap. For non-TimeAttack types,
                    // DateTime.Compare returns 0, which meets the at-or-before test.
                    eventProfile.BestScore = new QuaraVio.NitroChimpWTCore.Model.EventTimeScore { ScoreTime = raceEvent.RewardCaps[2].TimeCap };
                }
                if (!eventProfile.HasBronceMedal)
                {
                    eventProfile.HasBronceMedal = true;
                    ProfileManager.CurrentPlayerProfile.Resources.EventsCups.Quantity += 1f;
                }
                if (!eventProfile.HasSilverMedal)
                {
                    eventProfile.HasSilverMedal = true;
                    ProfileManager.CurrentPlayerProfile.Resources.EventsCups.Quantity += 1f;
                }
                if (!eventProfile.HasGoldMedal)
                {
                    eventProfile.HasGoldMedal = true;
                    ProfileManager.CurrentPlayerProfile.Resources.EventsCups.Quantity += 1f;
                    ProfileManager.CurrentPlayerProfile.Resources.Experience.Quantity += raceEvent.ExperienceReward;
                    ProfileExperiencieManager.ReloadProfileExperienceTable(ProfileManager.CurrentPlayerProfile.Resources.Experience.Quantity, true);
                }
                if (raceEvent.UnlockSomeAdjacentPoint)
                {
                    if (raceEvent.UnlockLeftPoint)
                    {
                        LevelInfo.UnlockLeftPointOnComplete = true;
                    }
                    if (raceEvent.UnlockRightPoint)
                    {
                        LevelInfo.UnlockRightPointOnComplete = true;
                    }
                    if (raceEvent.UnlockUpPoint)
                    {
                        LevelInfo.UnlockUpPointOnComplete = true;
                    }
                    if (raceEvent.UnlockDownPoint)
                    {
                        LevelInfo.UnlockDownPointOnComplete = true;
                    }
                }
                // Success is called when either the UnlockSomeAdjacentPoint or the
                // UnlockAnyAdjacentPoint flag is set, whether or not any direction flag was copied
                // above.
                if (MapController != null && (raceEvent.UnlockSomeAdjacentPoint || raceEvent.UnlockAnyAdjacentPoint))
                {
                    MapController.Success();
                }
            }
        }

        /// <summary>
        /// Completes every event currently in PointEvents, which is the filtered list, in order.
        /// </summary>
        public void CompleteAllEvents(List<RaceEventAsset> raceEventAsset)
        {
            for (int i = 0; i < PointEvents.Count; i++)
            {
                CompleteEvent(PointEvents[i]);
            }
        }

        /// <summary>
        /// An event unlocked by another event is shown only when the player finished first in that
        /// one; level and cups are not checked then. Any other event needs both the required level
        /// and cups. For example, level 5 with 12 cups against requirements of level 4 and 15 cups
        /// keeps it hidden.
        /// </summary>
        public bool CanShowEvent(RaceEventAsset eventToValidate)
        {
            bool result = false;
            if (eventToValidate.UnlockedByRaceEvent != null)
            {
                QuaraVio.NitroChimpWTCore.Model.RaceEventProfile unlockingEventProfile = ProfileManager.GetEventProfileById(eventToValidate.UnlockedByRaceEvent.Definition.ProfileId, false);
                if (unlockingEventProfile != null)
                {
                    if (unlockingEventProfile.PlayerEventResult != null)
                    {
                        QuaraVio.Core.Quavarel.Log(" Unlocked by event " + eventToValidate.UnlockedByRaceEvent.Definition.Name + " raceEventProfile.PlayerEventResult.EventPosition = " + unlockingEventProfile.PlayerEventResult.EventPosition);
                        if (unlockingEventProfile.PlayerEventResult.EventPosition == 1)
                        {
                            QuaraVio.Core.Quavarel.Log(" Adding " + eventToValidate.Definition.Name + " to event list");
                            result = true;
                        }
                    }
                    else
                    {
                        QuaraVio.Core.Quavarel.Log("raceEventProfile.PlayerEventResult == null");
                    }
                }
                else
                {
                    QuaraVio.Core.Quavarel.LogError("Could not get RaceEventProfile, the profile ID is non existent");
                }
            }
            else if (PlayerLevel >= eventToValidate.Definition.RequiredLevel && PlayerCups >= eventToValidate.Definition.RequiredCups)
            {
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Selecting goes through the RaceEvent setter. The flag then flips each call: it is true
        /// after odd calls and false after even ones.
        /// </summary>
        public void SelectRaceEvent(QuaraVio.NitroChimpWTCore.Model.RaceEvent raceEvent)
        {
            RaceEvent = raceEvent;
            if (!ReportedEventSelection)
            {
                ReportedEventSelection = true;
                return;
            }
            ReportedEventSelection = false;
        }

        /// <summary>
        /// A tournament point holds exactly one event worth three cups. PointEvents is filled
        /// before RaceEvent is set so the setter's slot redraw sees it. A null asset clears both
        /// the list and the selection.
        /// </summary>
        public void UpdateTournamentEvent(TournamentEventAsset tournamentEventAsset)
        {
            PointEvents.Clear();
            if (tournamentEventAsset != null)
            {
                PointEvents.Add(tournamentEventAsset.Definition);
                RaceEvent = tournamentEventAsset.Definition;
                EventTotalCups = 3;
            }
            else
            {
                RaceEvent = null;
            }
            OnPropertyChanged("PointEvents");
        }

        /// <summary>
        /// Returns 0 for a missing score or a time-based score.
        /// </summary>
        private float GetPointScore(QuaraVio.NitroChimpWTCore.Model.EventScore eventScore)
        {
            float result = 0f;
            if (eventScore != null)
            {
                QuaraVio.NitroChimpWTCore.Model.EventPointsScore eventPointsScore = eventScore as QuaraVio.NitroChimpWTCore.Model.EventPointsScore;
                if (eventPointsScore != null)
                {
                    result = eventPointsScore.PointsScore;
                }
            }
            return result;
        }

        /// <summary>
        /// DateTime.MinValue stands for "no time" both here and in the medal checks, so a missing
        /// score or a points-based score never meets a time cap.
        /// </summary>
        private DateTime GetTimeScore(EventScore eventScore)
        {
            QuaraVio.NitroChimpWTCore.Model.EventTimeScore eventTimeScore = eventScore as QuaraVio.NitroChimpWTCore.Model.EventTimeScore;
            if (eventTimeScore != null)
            {
                return eventTimeScore.ScoreTime;
            }
            return DateTime.MinValue;
        }

        /// <summary>
        /// Dialog callback that opens the store through LevelManager. It does so only after a
        /// confirmation, and only when the store lives in a separate scene.
        /// </summary>
        private void ShowConfirmationCompleted(bool confirmed)
        {
            if (confirmed && StoreViewModel != null && StoreViewModel.IsSeparateStoreScene && LevelManager != null)
            {
                LevelManager.LoadStore();
            }
        }

        private void BuyBikesConfirmationCompleted(bool success)
        {
            if (success)
            {
            }
        }

        private void CupsPanelConfirmation(bool confirmed)
        {
            if (confirmed)
            {
                DialogBox.CancelDialog();
            }
        }

        /// <summary>
        /// Returns false for a null event; otherwise it compares PlayerLevel with the event's
        /// required level.
        /// </summary>
        private bool CheckEventLevel(QuaraVio.NitroChimpWTCore.Model.RaceEvent raceEvent)
        {
            bool result = false;
            if (raceEvent != null && PlayerLevel >= raceEvent.RequiredLevel)
            {
                result = true;
            }
            return result;
        }

        private bool CheckEventCups(QuaraVio.NitroChimpWTCore.Model.RaceEvent raceEvent)
        {
            bool result = false;
            if (raceEvent != null && PlayerCups >= raceEvent.RequiredCups)
            {
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Refreshes the cup and level checks against LevelInfo's requirements. With both met, the
        /// point is unlocked through MapController.Success. A cup shortfall shows the cups message
        /// even when the level is also short, and only a level shortfall shows the level message.
        /// Without LevelInfo nothing happens.
        /// </summary>
        public void SuccesPoint()
        {
            if (LevelInfo != null)
            {
                UpdatePointUnlockRequirements();
                if (EnoughCups && EnoughLevel)
                {
                    if (MapController != null)
                    {
                        MapController.Success();
                        return;
                    }
                }
                else if (!EnoughCups)
                {
                    DialogBox.ShowDialog(string.Empty, QuaraVio.Core.Quavarel.Language.Get("NOT_ENOUGH_CUPS_TO_UNLOCK", "MessageDialogs"), true, true, QuaraVio.Core.Quavarel.Language.Get("OK"), false, QuaraVio.Core.Quavarel.Language.Get("CANCEL", "General"), true, CupsPanelConfirmation);
                }
                else
                {
                    DialogBox.ShowDialog(string.Empty, QuaraVio.Core.Quavarel.Language.Get("Under required level", "MessageDialogs"), true, true, QuaraVio.Core.Quavarel.Language.Get("OK"), false, QuaraVio.Core.Quavarel.Language.Get("CANCEL", "General"), true, CupsPanelConfirmation);
                }
            }
        }

        /// <summary>
        /// Handles the avatar reaching a map point. Several independent checks follow, and their
        /// order matters because the first one can republish a touch that changes CurrentTouchPoint
        /// and CurrentAvatarMapPoint.
        /// </summary>
        private void OnMapPointArrivalEvent(QuaraVio.Core.Map.MapPoint point)
        {
            // When the avatar reaches the point the player touched and the UI should open, that
            // point becomes the avatar's point. A TouchPointEvent is republished, which
            // OnMapPointTouch handles by opening details and selecting the first event.
            if (CurrentTouchPoint != null && CurrentTouchPoint == point && OpenUIOnMapPointArrival)
            {
                CurrentAvatarMapPoint = point;
                QuaraVio.Core.Quavarel.EventAggregator.GetEvent<TouchPointEvent>().Publish(point);
            }
            // A one-shot request: the camera moves only if the UI should open and no bike-upgrade
            // screen is shown, and the owner is cleared either way.
            if (PreEventPanelPointOwner != null && PreEventPanelPointOwner == point)
            {
                if (OpenUIOnMapPointArrival && !FsmVariables.GlobalVariables.GetFsmBool("isShowingBikeUpgrade").Value)
                {
                    MoveCameraToPoint();
                }
                PreEventPanelPointOwner = null;
            }
            // During normal zone travel, arriving at the touched point moves the camera. Clearing
            // the touch keeps later arrivals from reopening the panel.
            if (point == CurrentAvatarMapPoint && CurrentAvatarMapPoint == CurrentTouchPoint && LevelInfo.LoadMapFromSceneType == MapLevelInfo.LoadMapFrom.GoToZone)
            {
                if (OpenUIOnMapPointArrival && !FsmVariables.GlobalVariables.GetFsmBool("isShowingBikeUpgrade").Value)
                {
                    MoveCameraToPoint();
                }
                CurrentTouchPoint = null;
            }
            // Arrival after coming from the main screen switches the map into zone-travel mode.
            if (LevelInfo != null && LevelInfo.LoadMapFromSceneType == MapLevelInfo.LoadMapFrom.Main)
            {
                LevelInfo.LoadMapFromSceneType = MapLevelInfo.LoadMapFrom.GoToZone;
            }
            // After a race the unlock effect lists are kept for PlayBadgeEffectWithDelay. In every
            // other mode they are emptied and the unlock sequence is announced as complete at
            // once. The levelInfo field is usable here because the LevelInfo getter has just
            // filled it.
            if (LevelInfo != null && LevelInfo.LoadMapFromSceneType == MapLevelInfo.LoadMapFrom.Race)
            {
            }
            else if (LevelInfo != null)
            {
                LevelInfo.UnlockEffectList.Clear();
                levelInfo.UnlockPointEffectList.Clear();
                QuaraVio.Core.Quavarel.EventAggregator.GetEvent<EventUnlockSequenceComplete>().Publish();
            }
            if (point == CurrentAvatarMapPoint && point.endGame)
            {
                QuaraVio.Core.Quavarel.Log("-->> tournament end demo");
            }
        }

        /// <summary>
        /// Gestures are paused while the effects run. Each effect waits one second, pans the camera
        /// to its transform and plays "NewEventAvailable". Null entries are logged and skipped but
        /// still take the wait, so three entries last at least three seconds. The mode then goes
        /// back to GoToZone, the camera returns to the avatar after half a second, and the point
        /// effects follow.
        /// </summary>
        public IEnumerator PlayBadgeEffectWithDelay()
        {
            if (LevelInfo != null && LevelInfo.UnlockEffectList != null)
            {
                if (GesturesController != null)
                {
                    GesturesController.Pause(false);
                }
                for (int i = 0; i < LevelInfo.UnlockEffectList.Count; i++)
                {
                    yield return new WaitForSeconds(1f);
                    if (LevelInfo.UnlockEffectList[i] != null)
                    {
                        // Reads FingerGestureController without a null check. It is resolved
                        // separately from GesturesController, which was paused above.
                        if (FingerGestureController.CameraMapPan != null)
                        {
                            FingerGestureController.CameraMapPan.CalculateNewCameraPosition(LevelInfo.UnlockEffectList[i].MyTransform);
                        }
                        LevelInfo.UnlockEffectList[i].PlayEffect("NewEventAvailable");
                    }
                    else
                    {
                        Debug.Log("LevelInfo.UnlockEffectList at index = " + i + " == null, list count = " + LevelInfo.UnlockEffectList.Count);
                    }
                }
                LevelInfo.LoadMapFromSceneType = MapLevelInfo.LoadMapFrom.GoToZone;
                if (FingerGestureController.CameraMapPan != null && CurrentAvatarMapPoint != null)
                {
                    yield return new WaitForSeconds(0.5f);
                    FingerGestureController.CameraMapPan.CalculateNewCameraPosition(CurrentAvatarMapPoint.MyTransform);
                }
                StartCoroutine(PlayPointToUnlockEffectWithDelay());
            }
        }

        /// <summary>
        /// Plays "PointAvailable" on each point, one second apart, but only while CameraMapPan
        /// exists. The camera pans only to points in the Unlocked or Locked state. Afterwards the
        /// list is cleared, a final one-second wait passes, gestures are unpaused and the unlock
        /// sequence is announced complete. When LevelInfo or the list is missing, nothing is
        /// announced.
        /// </summary>
        private IEnumerator PlayPointToUnlockEffectWithDelay()
        {
            if (LevelInfo != null && LevelInfo.UnlockPointEffectList != null)
            {
                for (int i = 0; i < LevelInfo.UnlockPointEffectList.Count; i++)
                {
                    yield return new WaitForSeconds(1f);
                    if (FingerGestureController.CameraMapPan != null)
                    {
                        if (LevelInfo.UnlockPointEffectList[i].state == QuaraVio.Core.Map.MapPointState.Unlocked || LevelInfo.UnlockPointEffectList[i].state == QuaraVio.Core.Map.MapPointState.Locked)
                        {
                            FingerGestureController.CameraMapPan.CalculateNewCameraPosition(LevelInfo.UnlockPointEffectList[i].MyTransform);
                        }
                        LevelInfo.UnlockPointEffectList[i].PlayEffect("PointAvailable");
                    }
                }
                if (FingerGestureController.CameraMapPan != null && CurrentAvatarMapPoint != null)
                {
                    yield return new WaitForSeconds(0.5f);
                    FingerGestureController.CameraMapPan.CalculateNewCameraPosition(CurrentAvatarMapPoint.MyTransform);
                }
                LevelInfo.UnlockPointEffectList.Clear();
                yield return new WaitForSeconds(1f);
                if (GesturesController != null)
                {
                    GesturesController.Unpause();
                }
                QuaraVio.Core.Quavarel.EventAggregator.GetEvent<EventUnlockSequenceComplete>().Publish();
            }
        }

        /// <summary>
        /// Marks the first leaderboard request as done and publishes the selected event, which may
        /// be null, to leaderboard listeners.
        /// </summary>
        private void SocialFriends()
        {
            showFirstTimeLeaderboards = true;
            QuaraVio.Core.Quavarel.EventAggregator.GetEvent<LeaderboardEvent>().Publish(RaceEvent);
        }

        /// <summary>
        /// Every touch is remembered. Once the avatar is known, touching a distant point sets
        /// OpenUIOnMapPointArrival so the arrival handler opens the UI later. Touching the avatar's
        /// own point opens details now, hides the main panel and selects the first race event, or
        /// the tournament when there are no race events.
        /// </summary>
        private void OnMapPointTouch(QuaraVio.Core.Map.MapPoint point)
        {
            CurrentTouchPoint = point;
            if (CurrentAvatarMapPoint != null)
            {
                OpenUIOnMapPointArrival = true;
                if (point == CurrentAvatarMapPoint)
                {
                    GoToEventDetails();
                    MapViewModelInstance.HideMainPanel();
                    if (MapPointTouch.RaceEventList != null && MapPointTouch.RaceEventList.Count > 0 && MapPointTouch.RaceEventList[0] != null)
                    {
                        SelectRaceEvent(MapPointTouch.RaceEventList[0].Definition);
                    }
                    else if (MapPointTouch.TournamentEvent)
                    {
                        UpdateTournamentEvent(MapPointTouch.TournamentEvent);
                    }
                }
            }
        }

        /// <summary>
        /// Subscribes to arrival and touch events and creates PointEvents before anything that can
        /// fill it. It then registers the singleton, raises the initial change notices and records
        /// the marker's starting position.
        /// </summary>
        protected override void Awake()
        {
            QuaraVio.Core.Quavarel.EventAggregator.GetEvent<MapPointArrivalEvent>().Subscribe(OnMapPointArrivalEvent);
            QuaraVio.Core.Quavarel.EventAggregator.GetEvent<TouchPointEvent>().Subscribe(OnMapPointTouch);
            PointEvents = new List<QuaraVio.NitroChimpWTCore.Model.RaceEvent>();
            base.Awake();
            QuaraVio.Core.Quavarel.RegisterSingleton<EventViewModel>(this);
            NotifyPropertyChanged();
            if (rays)
            {
                rayInitPos = rays.localPosition;
            }
        }

        /// <summary>
        /// The touch starts on the avatar's point. Start also subscribes to the camera's
        /// move-finished and restore-finished events and gives each slot button its index as Data.
        /// </summary>
        protected override void Start()
        {
            base.Start();
            CurrentTouchPoint = CurrentAvatarMapPoint;
            QuaraVio.Core.Quavarel.EventAggregator.GetEvent<MapCameraMoveFinishedEvent>().Subscribe(MovementCameraFinished);
            QuaraVio.Core.Quavarel.EventAggregator.GetEvent<MapCameraRestorePositionFinishedEvent>().Subscribe(MovementCameraRestoreFinished);
            for (int i = 0; i < eventSelection.Length; i++)
            {
                if (eventSelection[i].button)
                {
                    eventSelection[i].button.SetValueChangedDelegate(SelectEvent);
                    eventSelection[i].button.Data = i;
                }
            }
        }

        /// <summary>
        /// Cleanup runs only once: all four subscriptions are removed, the singleton is
        /// unregistered and the pending unlock effects are dropped.
        /// </summary>
        protected override void OnDestroy()
        {
            if (!base.IsDisposed)
            {
                QuaraVio.Core.Quavarel.EventAggregator.GetEvent<MapCameraMoveFinishedEvent>().Unsubscribe(MovementCameraFinished);
                QuaraVio.Core.Quavarel.EventAggregator.GetEvent<MapCameraRestorePositionFinishedEvent>().Unsubscribe(MovementCameraRestoreFinished);
                QuaraVio.Core.Quavarel.EventAggregator.GetEvent<MapPointArrivalEvent>().Unsubscribe(OnMapPointArrivalEvent);
                QuaraVio.Core.Quavarel.EventAggregator.GetEvent<TouchPointEvent>().Unsubscribe(OnMapPointTouch);
                QuaraVio.Core.Quavarel.UnregisterSingleton<EventViewModel>();
                if (LevelInfo != null)
                {
                    LevelInfo.UnlockEffectList.Clear();
                    LevelInfo.UnlockPointEffectList.Clear();
                }
            }
            base.OnDestroy();
        }

        /// <summary>
        /// Disabling resets the map to Main mode, which the next arrival turns back into GoToZone.
        /// </summary>
        private void OnDisable()
        {
            CurrentTouchPoint = null;
            if (LevelInfo != null)
            {
                LevelInfo.LoadMapFromSceneType = MapLevelInfo.LoadMapFrom.Main;
            }
        }

        /// <summary>
        /// Tells every pre-event panel to dismiss, then removes this one through RemoveEvent.
        /// </summary>
        public void DismissAllPreEventPanel()
        {
            QuaraVio.Core.Quavarel.EventAggregator.GetEvent<DismissPreEventPanelsEVents>().Publish();
            RemoveEvent();
        }

        /// <summary>
        /// Gestures are paused only if the map pan is enabled. The camera target is the avatar's
        /// position plus a fixed offset; for example, (10, 0, 5) plus (0, 8, -6) gives (10, 8, -1).
        /// The finished move later sets ShowDetail through MovementCameraFinished.
        /// </summary>
        private void MoveCameraToPoint()
        {
            if (FingerGestureController != null && FingerGestureController.CameraMapPan != null && CurrentAvatarMapPoint != null)
            {
                if (FingerGestureController.CameraMapPan.enabled)
                {
                    FingerGestureController.Pause(true);
                }
                Vector3 position = CurrentAvatarMapPoint.MyTransform.position + FingerGestureController.CameraMapPan.MoveCameraToPointOffset;
                FingerGestureController.CameraMapPan.MoveToPoint(position);
            }
        }

        /// <summary>
        /// Fired by MapCameraMoveFinishedEvent. Opening details here also triggers the first-time
        /// leaderboard request in the ShowDetail setter.
        /// </summary>
        private void MovementCameraFinished()
        {
            ShowDetail = true;
        }

        /// <summary>
        /// Gestures are unpaused only when the camera pan is currently disabled, which mirrors the
        /// condition MoveCameraToPoint used when pausing.
        /// </summary>
        private void MovementCameraRestoreFinished()
        {
            if (FingerGestureController != null && FingerGestureController.CameraMapPan != null && !FingerGestureController.CameraMapPan.enabled)
            {
                FingerGestureController.Unpause();
            }
        }

        public int EventNumber
        {
            get
            {
                OnPropertyChanged("RaceEvent");
                return MapPointTouch.CurrentEventNumber;
            }
        }

        public int ZoneNumber
        {
            get
            {
                OnPropertyChanged("RaceEvent");
                return MapPointTouch.CurrentZoneNumber;
            }
        }

        /// <summary>
        /// Counts medals over every event at the touched point from MapPointTouch, not only the
        /// filtered PointEvents. Each event adds 0 to 3 cups through the chained medal checks.
        /// </summary>
        public int TotalPointCupsWon
        {
            get
            {
                int cups = 0;
                if (MapPointTouch.RaceEventList != null)
                {
                    for (int i = 0; i < MapPointTouch.RaceEventList.Count; i++)
                    {
                        if (this.CheckBronceMedal(MapPointTouch.RaceEventList[i].Definition))
                        {
                            cups++;
                            if (this.CheckSilverMedal(MapPointTouch.RaceEventList[i].Definition))
                            {
                                cups++;
                                if (this.CheckGoldMedal(MapPointTouch.RaceEventList[i].Definition))
                                {
                                    cups++;
                                }
                            }
                        }
                    }
                }
                OnPropertyChanged("RaceEvent");
                return cups;
            }
        }

        /// <summary>
        /// Three cups per event in the filtered PointEvents list, so two shown events give 6.
        /// </summary>
        public int TotalEventCups
        {
            get
            {
                OnPropertyChanged("RaceEvent");
                return PointEvents.Count * 3;
            }
        }

        /// <summary>
        /// Every slot is first reset to off. Each of the point's events that fits into a slot then
        /// lights its slot: if the event is in PointEvents, the button is enabled and the enabled
        /// icon shows, otherwise only the disabled icon shows. Events beyond the slot count are
        /// ignored, and MapPointTouch.RaceEventList must not be null.
        /// </summary>
        public void ShowEventSelection()
        {
            for (int i = 0; i < eventSelection.Length; i++)
            {
                EventButtonsEnable(i);
            }
            for (int j = 0; j < MapPointTouch.RaceEventList.Count; j++)
            {
                if (j < eventSelection.Length)
                {
                    bool eventIsListed = false;
                    TrackEventType eventType = MapPointTouch.RaceEventList[j].Definition.EventType;
                    for (int k = 0; k < PointEvents.Count; k++)
                    {
                        // Definitions are matched by reference, so a listed event must be the same
                        // instance that FilterPoints added.
                        if (MapPointTouch.RaceEventList[j].Definition == PointEvents[k])
                        {
                            eventIsListed = true;
                            break;
                        }
                    }
                    if (eventIsListed)
                    {
                        if (eventSelection[j].button)
                        {
                            eventSelection[j].button.controlIsEnabled = true;
                        }
                        if (eventSelection[j].eventButton)
                        {
                            eventSelection[j].eventButton.enabled = true;
                        }
                        // Icon index by type: Elimination 0, StyleCup 1, HeadToHead 2, SpeedCup 3,
                        // TimeAttack 4. Any other type shows no icon.
                        switch (eventType)
                        {
                            case TrackEventType.Elimination:
                                eventSelection[j].iconEnable[0].SetActive(true);
                                break;
                            case TrackEventType.StyleCup:
                                eventSelection[j].iconEnable[1].SetActive(true);
                                break;
                            case TrackEventType.HeadToHead:
                                eventSelection[j].iconEnable[2].SetActive(true);
                                break;
                            case TrackEventType.SpeedCup:
                                eventSelection[j].iconEnable[3].SetActive(true);
                                break;
                            case TrackEventType.TimeAttack:
                                eventSelection[j].iconEnable[4].SetActive(true);
                                break;
                        }
                    }
                    else
                    {
                        switch (eventType)
                        {
                            case TrackEventType.Elimination:
                                eventSelection[j].iconDisable[0].SetActive(true);
                                break;
                            case TrackEventType.StyleCup:
                                eventSelection[j].iconDisable[1].SetActive(true);
                                break;
                            case TrackEventType.HeadToHead:
                                eventSelection[j].iconDisable[2].SetActive(true);
                                break;
                            case TrackEventType.SpeedCup:
                                eventSelection[j].iconDisable[3].SetActive(true);
                                break;
                            case TrackEventType.TimeAttack:
                                eventSelection[j].iconDisable[4].SetActive(true);
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Puts one slot into its off state: both buttons are disabled and every enabled and
        /// disabled icon is hidden. ShowEventSelection then turns on what applies.
        /// </summary>
        private void EventButtonsEnable(int index)
        {
            if (eventSelection[index].eventButton)
            {
                eventSelection[index].eventButton.enabled = false;
            }
            if (eventSelection[index].button)
            {
                eventSelection[index].button.controlIsEnabled = false;
            }
            for (int i = 0; i < eventSelection[index].iconEnable.Length; i++)
            {
                eventSelection[index].iconEnable[i].SetActive(false);
            }
            for (int j = 0; j < eventSelection[index].iconDisable.Length; j++)
            {
                eventSelection[index].iconDisable[j].SetActive(false);
            }
        }

        /// <summary>
        /// Click handler registered in Start. The slot index comes from the button's Data, the
        /// marker moves to that button with z fixed at 0.1, and the event at the same index is
        /// selected.
        /// </summary>
        private void SelectEvent(IUIObject obj)
        {
            UIButton uibutton = (UIButton)obj;
            int index = (int)uibutton.Data;
            Vector3 localPosition = eventSelection[index].button.transform.localPosition;
            rays.localPosition = new Vector3(localPosition.x, localPosition.y, 0.1f);
            SelectRaceEvent(MapPointTouch.RaceEventList[index].Definition);
        }

        /// <summary>
        /// Positions the marker from buttonTransform, only when the slot exists and rays is set.
        /// The event list itself is indexed without a bounds check.
        /// </summary>
        public void SelectEvent(int index)
        {
            if (eventSelection != null && index < eventSelection.Length && eventSelection[index] != null)
            {
                Vector3 localPosition = eventSelection[index].buttonTransform.localPosition;
                if (rays)
                {
                    rays.localPosition = new Vector3(localPosition.x, localPosition.y, 0.1f);
                }
            }
            if (MapPointTouch.RaceEventList != null && MapPointTouch.RaceEventList[index] != null)
            {
                SelectRaceEvent(MapPointTouch.RaceEventList[index].Definition);
            }
        }

        /// <summary>
        /// Returns null when the point has no events or the entry is null. The index itself is not
        /// range-checked.
        /// </summary>
        public QuaraVio.NitroChimpWTCore.Model.RaceEvent GetRaceEvent(int index)
        {
            QuaraVio.NitroChimpWTCore.Model.RaceEvent result = null;
            if (MapPointTouch.RaceEventList.Count > 0 && MapPointTouch.RaceEventList[index] != null)
            {
                result = MapPointTouch.RaceEventList[index].Definition;
            }
            return result;
        }

        /// <summary>
        /// Preloads the event held in the raceEvent field. When the preload finishes, the map is
        /// paused and the store loader is pointed at that event.
        /// </summary>
        private void LoadEventFromMap()
        {
            QuaraVio.Core.Quavarel.Log("-->> load event from map");
            LevelManager.PreLoadEvent(raceEvent, () =>
            {
                Pause();
                Quavarel.Log("-->> currentRaceEvent asignation");
                StoreLoader.CurrentRaceEvent = this.raceEvent;
            });
        }

        /// <summary>
        /// Cups are truncated before comparison; for example, 11.6 cups count as 11 and fail a
        /// requirement of 12.
        /// </summary>
        public void UpdatePointUnlockRequirements()
        {
            EnoughCups = ((int)ProfileManager.CurrentPlayerProfile.Resources.EventsCups.Quantity >= LevelInfo.RequiredCups);
            EnoughLevel = (ProfileManager.CurrentPlayerProfile.CurrentLevel >= LevelInfo.RequiredLevel);
        }

        /// <summary>
        /// The leaderboard opens only when the event has a platform leaderboard with a non-empty ID
        /// and the manager is available.
        /// </summary>
        public void ShowPlatformLeaderboardUI()
        {
            QuaraVio.Core.Quavarel.Log(string.Format("Omega: Showing leaderboard for event {1} with ID: {0} and has Platform id: {2}",
                !string.IsNullOrEmpty(LeaderboardId) ? LeaderboardId : "NONE", RaceEvent.Name, RaceEvent.HasPlatformLeaderboard));
            if (RaceEvent != null && RaceEvent.HasPlatformLeaderboard && !string.IsNullOrEmpty(LeaderboardId))
            {
                QuaraVio.Core.Quavarel.Log("Showing leadeboard ID = " + LeaderboardId);
                if (PlatformLeaderboardManager != null)
                {
                    PlatformLeaderboardManager.ShowLeaderboard(LeaderboardId);
                }
            }
        }

        /// <summary>
        /// Each upgrade level falls back to its initial level when the stored level is 0 or less;
        /// for example, a stored 0 with an initial 1 gives 1. Character parts are classified by
        /// attachment point: SuitPosition is a suit, HeadPosition a helmet and NeckPosition an
        /// accessory.
        /// </summary>
        private void ReportNewStartAnalytics()
        {
            TraceContextParameterCollection items = new TraceContextParameterCollection();
            MotorcyleBaseDefinition playerSelectedVehicle = this.PlayerSelectedVehicle;
            CharacterBaseDefinition playerSelectedCharacter = this.PlayerSelectedCharacter;
            if (playerSelectedVehicle != null)
            {
                int speedLevel = 0;
                int accelerationLevel = 0;
                int handlingLevel = 0;
                int turboLevel = 0;
                if (playerSelectedVehicle.VehicleParameters != null)
                {
                    speedLevel = ((playerSelectedVehicle.SpeedParameter.ParameterLevel <= 0) ? playerSelectedVehicle.SpeedParameter.InitialLevel : playerSelectedVehicle.SpeedParameter.ParameterLevel);
                    accelerationLevel = ((playerSelectedVehicle.AccelerationParameter.ParameterLevel <= 0) ? playerSelectedVehicle.AccelerationParameter.InitialLevel : playerSelectedVehicle.AccelerationParameter.ParameterLevel);
                    handlingLevel = ((playerSelectedVehicle.HandlingParameter.ParameterLevel <= 0) ? playerSelectedVehicle.HandlingParameter.InitialLevel : playerSelectedVehicle.HandlingParameter.ParameterLevel);
                    turboLevel = ((playerSelectedVehicle.TurboParameter.ParameterLevel <= 0) ? playerSelectedVehicle.TurboParameter.InitialLevel : playerSelectedVehicle.TurboParameter.ParameterLevel);
                }
                items.Clear();
            }
            if (playerSelectedCharacter != null)
            {
                bool hasHelmet = false;
                bool hasAccessory = false;
                bool hasSuit = false;
                string suitEventName = "gameplay_start_suit";
                string helmetEventName = "gameplay_start_helmet";
                string accessoryEventName = "gameplay_start_accsessory";
                string itemIdParamName = "ItemID";
                string noItemId = "None";
                items.Clear();
                for (int i = 0; i < playerSelectedCharacter.Accesories.Length; i++)
                {
                    CharacterPart characterPart = playerSelectedCharacter.Accesories[i];
                    if (characterPart != null)
                    {
                        string partEventName = string.Empty;
                        string partReferencePointName = characterPart.PartReferencePointName;
                        if (partReferencePointName != null)
                        {
                            if (!(partReferencePointName == "SuitPosition"))
                            {
                                if (!(partReferencePointName == "HeadPosition"))
                                {
                                    if (partReferencePointName == "NeckPosition")
                                    {
                                        hasAccessory = true;
                                        partEventName = accessoryEventName;
                                    }
                                }
                                else
                                {
                                    hasHelmet = true;
                                    partEventName = helmetEventName;
                                }
                            }
                            else
                            {
                                hasSuit = true;
                                partEventName = suitEventName;
                            }
                        }
                        items.Clear();
                    }
                }
                items.Add(new TraceContextParameter(itemIdParamName, noItemId));
                if (!hasSuit)
                {
                }
                if (!hasHelmet)
                {
                }
                if (!hasAccessory)
                {
                }
                items.Clear();
            }
            PlayerResources resources = this.ProfileManager.CurrentPlayerProfile.Resources;
            if (resources != null)
            {
                items.Add(new TraceContextParameter("CoinsAtRaceStart", Mathf.RoundToInt(resources.SoftCurrency.Quantity).ToString()));
                items.Add(new TraceContextParameter("GemsAtRaceStart", Mathf.RoundToInt(resources.HardCurrency.Quantity).ToString()));
                items.Clear();
            }
        }

        /// <summary>
        /// Score-based events, or events without caps, return DateTime.MinValue. Time-based events
        /// return the gold TimeCap at RewardCaps[2].
        /// </summary>
        private DateTime GetFirstTrophyRequirementsTimed(QuaraVio.NitroChimpWTCore.Model.RaceEvent raceEvent)
        {
            if (raceEvent != null && raceEvent.RewardCaps != null)
            {
                if (raceEvent is QuaraVio.NitroChimpWTCore.Model.TournamentEvent || raceEvent.EventType == TrackEventType.StyleCup)
                {
                    return DateTime.MinValue;
                }
                return raceEvent.RewardCaps[2].TimeCap;
            }
            return DateTime.MinValue;
        }

        private DateTime GetSecondTrophyRequirementsTimed(QuaraVio.NitroChimpWTCore.Model.RaceEvent raceEvent)
        {
            if (raceEvent != null && raceEvent.RewardCaps != null)
            {
                if (raceEvent is QuaraVio.NitroChimpWTCore.Model.TournamentEvent || raceEvent.EventType == TrackEventType.StyleCup)
                {
                    return DateTime.MinValue;
                }
                return raceEvent.RewardCaps[1].TimeCap;
            }
            return DateTime.MinValue;
        }

        /// <summary>
        /// Returns only a localized label from the "HUD" table: the score text for score-based
        /// events or while a tournament is cached, and the timed text otherwise.
        /// </summary>
        private string GetThirdTrophyRequirementsTimed(QuaraVio.NitroChimpWTCore.Model.RaceEvent raceEvent)
        {
            if (raceEvent is QuaraVio.NitroChimpWTCore.Model.TournamentEvent || raceEvent.EventType == TrackEventType.StyleCup || LevelManager.LevelLoaderCache.CurrentTournamentEvent != null)
            {
                return QuaraVio.Core.Quavarel.Language.Get("BRONCE_CUP_REQUIREMENT_SCORE", "HUD");
            }
            return QuaraVio.Core.Quavarel.Language.Get("BRONCE_CUP_REQUIREMENT_TIMED", "HUD");
        }

        /// <summary>
        /// While the level loader cache holds a tournament, that tournament's gold cap is used
        /// instead of the event's own. Time-based events return 0.
        /// </summary>
        private float GetFirstTrophyRequirementsScore(QuaraVio.NitroChimpWTCore.Model.RaceEvent raceEvent)
        {
            if (raceEvent is QuaraVio.NitroChimpWTCore.Model.TournamentEvent || raceEvent.EventType == TrackEventType.StyleCup || LevelManager.LevelLoaderCache.CurrentTournamentEvent != null)
            {
                if (LevelManager.LevelLoaderCache.CurrentTournamentEvent != null)
                {
                    return LevelManager.LevelLoaderCache.CurrentTournamentEvent.RewardCaps[2].ScoreCap;
                }
                return raceEvent.RewardCaps[2].ScoreCap;
            }
            return 0f;
        }

        /// <summary>
        /// Same rule as the gold variant but at RewardCaps[1]. The log line reads the passed
        /// event's silver cap, while the returned value is the cached tournament's.
        /// </summary>
        private float GetSecondTrophyRequirementsScore(QuaraVio.NitroChimpWTCore.Model.RaceEvent raceEvent)
        {
            if (raceEvent is QuaraVio.NitroChimpWTCore.Model.TournamentEvent || raceEvent.EventType == TrackEventType.StyleCup || LevelManager.LevelLoaderCache.CurrentTournamentEvent != null)
            {
                if (LevelManager.LevelLoaderCache.CurrentTournamentEvent != null)
                {
                    QuaraVio.Core.Quavarel.Log("-->> silver cap " + raceEvent.RewardCaps[1].ScoreCap);
                    return LevelManager.LevelLoaderCache.CurrentTournamentEvent.RewardCaps[1].ScoreCap;
                }
                return raceEvent.RewardCaps[1].ScoreCap;
            }
            return 0f;
        }

        private string GetThirdTrophyRequirementsScore(QuaraVio.NitroChimpWTCore.Model.RaceEvent raceEvent)
        {
            return QuaraVio.Core.Quavarel.Language.Get("BRONCE_CUP_REQUIREMENT_SCORE", "HUD");
        }

        private enum UnlockPointMethod
        {
            None,
            Coins,
            CupsAndLevel
        }

        /// <summary>
        /// One selection slot in the inspector. For ShowEventSelection to light any handled event
        /// type, iconEnable and iconDisable each need at least five entries, at indices 0 to 4.
        /// </summary>
        [Serializable]
        public class EventSelection
        {
            public UIButton button;

            public UnityEngine.UI.Button eventButton;

            public Transform buttonTransform;

            public GameObject[] iconEnable;

            public GameObject[] iconDisable;
        }
    }
}
