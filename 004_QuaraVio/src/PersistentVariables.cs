/*
 * Keeps race bookkeeping in a single MonoBehaviour that other code reaches through Instance and
 * the Quavarel container. It tracks which kind of event was last completed, a count of consecutive
 * losses, and flags the map scene reads when it loads. Start subscribes to race, tournament,
 * map-arrival and reward-sequence events, and OnDestroy removes the same four. When the rewards
 * sequence ends, EvaluateGoToStoreOffer may show a buy-bike dialog. Accepting it sets
 * OpenStoreOnMapLoad and returns to the map after a short timer. Controllers are resolved lazily
 * and cached until the next map point arrival clears them.
 */
using System;
using QuaraVio.Contracts.UI;
using QuaraVio.Core;
using QuaraVio.Core.Map;
using QuaraVio.Core.Map.Events;
using QuaraVio.NitroChimpWT;
using QuaraVio.NitroChimpWT.UI.Store.ViewModels;
using QuaraVio.NitroChimpWTCore.Controllers;
using QuaraVio.NitroChimpWTCore.Controllers.Tournament;
using QuaraVio.NitroChimpWTCore.Events;
using UnityEngine;
using QuaraVio.NitroChimpWTCore.Interfaces;

public class PersistentVariables : MonoBehaviour
{
    /// <summary>
    /// REBOOT shares the value 0 with NONE, so the two compare equal.
    /// </summary>
    public enum LAST_COMPLETED_EVENT {NONE, TUTORIAL, RACE_EVENT, TOURNAMENT_EVENT, REBOOT = NONE}

    private static string BIKE_TO_AWARD_AFTER_TUTORIAL = "Circus Bike";
    private static PersistentVariables instance;
    private bool openStoreOnMapLoad = false;
    private bool openStoreInTutorialMode = false;
    /// <summary>
    /// Loss count at which the store offer appears even after FIRST_RACE_LOST is set; being public,
    /// Unity serializes it, so a scene value can override the default of 2.
    /// </summary>
    public int showGoToStoreLostCount = 2;
    private IRaceRewardsController raceResultsController;
    private TournamentResultsController tournamentResultsController;
    private TutorialResultsController tutorialResultsController;
    private LAST_COMPLETED_EVENT lastCompletedEvent = LAST_COMPLETED_EVENT.NONE;
    /// <summary>
    /// Reset on map point arrival and whenever the store offer is shown.
    /// </summary>
    private int consecutiveLoses = 0;
    private StoreViewModel storeViewModel;
    private IDialogBox dialogBox;
    private bool showMapHUDOnMapLoad = true;

    /// <summary>
    /// Assigned only in Start and cleared in OnDestroy, so it is null before this component has
    /// started.
    /// </summary>
    public static PersistentVariables Instance
    {
        get
        {
            return instance;
        }
    }

    public bool ShowMapHUDOnMapLoad
    {
        get
        {
            return showMapHUDOnMapLoad;
        }
        set
        {
            showMapHUDOnMapLoad = value;
        }
    }

    public bool OpenStoreOnMapLoad
    {
        get
        {
            return openStoreOnMapLoad;
        }
        set
        {
            openStoreOnMapLoad = value;
        }
    }

    public bool OpenStoreInTutorialMode
    {
        get
        {
            return openStoreInTutorialMode;
        }
        set
        {
            openStoreInTutorialMode = value;
        }
    }

    public IRaceRewardsController RaceResultsController
    {
        get
        {
            // Resolves from the container only while nothing is cached; if the type is not
            // registered the getter returns null and retries on the next access. The getters below
            // follow the same pattern.
            if (raceResultsController == null && Quavarel.CanResolve<IRaceRewardsController>())
            {
                raceResultsController = Quavarel.Resolve<IRaceRewardsController>();
            }

            return raceResultsController;
        }
    }

    public TournamentResultsController TournamentRaceResultsController
    {
        get
        {

            if (tournamentResultsController == null && Quavarel.CanResolve<TournamentResultsController>())
            {
                tournamentResultsController = Quavarel.Resolve<TournamentResultsController>();
            }

            return tournamentResultsController;
        }
    }

    public TutorialResultsController TutorialResultsControllerInstance
    {
        get
        {
            if (tutorialResultsController == null && Quavarel.CanResolve<TutorialResultsController>())
            {
                tutorialResultsController = Quavarel.Resolve<TutorialResultsController>();
            }

            return tutorialResultsController;
        }
    }

    public StoreViewModel StoreViewModelInstance
    {
        get
        {
            if (storeViewModel == null && Quavarel.CanResolve<StoreViewModel>())
            {
                storeViewModel = Quavarel.Resolve<StoreViewModel>();
            }

            return storeViewModel;
        }
    }

    public IDialogBox DialogBox
    {
        get
        {
            if (dialogBox == null && Quavarel.CanResolve<IDialogBox>())
            {
                dialogBox = Quavarel.Resolve<IDialogBox>();
            }

            return dialogBox;
        }
    }

    public GameHudViewModel GameHudViewModel
    {
        get
        {
            return GameHudViewModel.Instance;
        }
    }

    public LAST_COMPLETED_EVENT LastCompletedEvent
    {
        get
        {
            return lastCompletedEvent;
        }
    }

    private void Start()
    {
        instance = this;

        Quavarel.RegisterSingleton(this);

        Quavarel.EventAggregator.GetEvent<RaceFinishedEvent>().Subscribe(OnRaceFinished);

        Quavarel.EventAggregator.GetEvent<TournamentFinishedEvent>().Subscribe(OnTournamentFinished);

        Quavarel.EventAggregator.GetEvent<MapPointArrivalEvent>().Subscribe(OnMapPointArrival);

        Quavarel.EventAggregator.GetEvent<RaceRewardsSequenceCompleteEvent>().Subscribe(OnRaceRewardSequenceComplete);
    }

    private void OnDestroy()
    {
        Quavarel.UnregisterSingleton<PersistentVariables>();

        Quavarel.EventAggregator.GetEvent<RaceFinishedEvent>().Unsubscribe(OnRaceFinished);

        Quavarel.EventAggregator.GetEvent<MapPointArrivalEvent>().Unsubscribe(OnMapPointArrival);

        Quavarel.EventAggregator.GetEvent<TournamentFinishedEvent>().Unsubscribe(OnTournamentFinished);

        Quavarel.EventAggregator.GetEvent<RaceRewardsSequenceCompleteEvent>().Unsubscribe(OnRaceRewardSequenceComplete);

        instance = null;
    }

    private void OnRaceFinished(RaceFinishedEventArguments args)
    {
        // A resolvable tutorial controller is what marks the finished race as the tutorial.
        if (TutorialResultsControllerInstance != null)
        {
            lastCompletedEvent = LAST_COMPLETED_EVENT.TUTORIAL;

            // On the first tutorial finish the map loads without its HUD and the store opens in
            // tutorial mode.
            if (PlayerPrefs.GetInt("TutorialComplete", 0) == 0)
            {
                ShowMapHUDOnMapLoad = false;

                OpenStoreInTutorialMode = true;
            }
        }
        else
        {
            // A race run within a current tournament event counts as a tournament event; any other
            // race is recorded as a plain race.
            if (TournamentRaceResultsController.LevelManager.CurrentTournamentEvent != null)
            {
                lastCompletedEvent = LAST_COMPLETED_EVENT.TOURNAMENT_EVENT;
            }
            else
            {
                lastCompletedEvent = LAST_COMPLETED_EVENT.RACE_EVENT;
            }

            // Any non-tutorial race marks the tutorial as complete, so later tutorial finishes
            // skip the store setup above.
            PlayerPrefs.SetInt("TutorialComplete", 1);
        }

        // Only plain races count losses here; tournament losses are counted in
        // OnTournamentFinished, so a tournament race is not counted twice.
        if (LastCompletedEvent == LAST_COMPLETED_EVENT.RACE_EVENT)
        {
            if (RaceResultsController != null && !RaceResultsController.IsVictory)
            {
                consecutiveLoses++;
            }

        }

    }

    private void OnTournamentFinished(TournamentFinishedEventArguments args)
    {
        if (LastCompletedEvent == LAST_COMPLETED_EVENT.TOURNAMENT_EVENT)
        {
            if (TournamentRaceResultsController != null && !TournamentRaceResultsController.WonTournament)
            {
                consecutiveLoses++;
            }
        }
    }

    private void OnMapPointArrival(MapPoint point)
    {
        // Clearing the caches makes the next access resolve the controllers again, which decides
        // whether the following race is treated as the tutorial.
        consecutiveLoses = 0;
        tutorialResultsController = null;

        raceResultsController = null;

        tournamentResultsController = null;
    }

    private void OnRaceRewardSequenceComplete()
    {
        EvaluateGoToStoreOffer();
    }

    public void EvaluateGoToStoreOffer()
    {
        // && binds tighter than ||, so this reads as (no tutorial, inside a tournament event and
        // tournament not won) or (race controller present and race not won).
        if (TutorialResultsControllerInstance == null && TournamentRaceResultsController.LevelManager.CurrentTournamentEvent != null && !TournamentRaceResultsController.WonTournament || (RaceResultsController != null && !RaceResultsController.IsVictory))
        {

            // Example: with FIRST_RACE_LOST still 0, one loss shows the offer; once it is 1 and
            // showGoToStoreLostCount is 2, a count of 1 does nothing and 2 shows it.
            if ((consecutiveLoses > 0 && PlayerPrefs.GetInt("FIRST_RACE_LOST", 0) == 0) ||
                (consecutiveLoses >= showGoToStoreLostCount))
            {
                string title = Language.Get("BUY_NEW_BIKE_OFFER_TITTLE", "MessageDialogs");
                string body = Language.Get("BUY_NEW_BIKE_OFFER_BODY", "MessageDialogs");
                string yesButtonCaption = Language.Get("YES", "General");
                string noButtonCaption = Language.Get("NO", "General");

                DialogBox.ShowDialog(title, body, yesButtonCaption, noButtonCaption, false, VisitBikeStoreInvitationResult);

                // The count restarts whether the player accepts or declines.
                consecutiveLoses = 0;
            }
        }
    }

    private void VisitBikeStoreInvitationResult(bool result)
    {
        if (result)
        {
            // Only accepting closes the first-loss path; after a decline the next single loss
            // offers the store again.
            PlayerPrefs.SetInt("FIRST_RACE_LOST", 1);
            OpenStoreOnMapLoad = true;

            // LoadMap runs after a 0.5 delay on the Quavarel timer rather than straight from the
            // dialog callback.
            Quavarel.Timer.ScheduleTimeEvent(LoadMap, 0.5f);
        }
    }

    private void LoadMap()
    {
        // Switches to the map only when the HUD view model instance exists; the map scene then
        // reads OpenStoreOnMapLoad.
        if(GameHudViewModel != null)
            GameHudViewModel.Map();
    }
}
