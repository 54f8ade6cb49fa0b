/*
 * Feeds the pre-race intro panel's PlayMaker FSM from the PreRaceView's view model and shows or
 * hides the panel around the race. Start looks up each FSM variable by name, subscribes to race
 * start and restart events and hands ToggleHierarchy to RaceUIFlowIntegration. The FSM fields stay
 * null until Start runs, so the other methods depend on it having run first. BringIn and Refresh
 * push the view model's name, type and tournament counts into the FSM before sending it an event,
 * and Update repeats that copy every frame while the FSM's isShowing flag is true. A race start
 * deactivates the GameObject and a restart activates it again.
 */
using HutongGames.PlayMaker;
using System;
using System.Collections;
using QuaraVio.Core;
using QuaraVio.NitroChimpWT.Cameras;
using QuaraVio.NitroChimpWTCore.Controllers;
using QuaraVio.NitroChimpWTCore.Events;
using QuaraVio.NitroChimpWTCore.Model;
using UnityEngine;
// ReSharper disable InconsistentNaming

public class PreRacePanelIntegration : MonoBehaviour
{
    /// <summary>
    /// Last race event read from the view model. CheckRaceType keeps using it when the view model
    /// is absent, so the type flags reflect the most recent event seen.
    /// </summary>
    private RaceEvent item;

    /// <summary>
    /// Resolves the animator from the Quavarel container on demand and re-resolves whenever the
    /// cached one is null or disposed. Returns null when nothing is registered or when the resolved
    /// instance is already disposed.
    /// </summary>
    public RaceStartCameraAnimator RaceStartCameraAnimatior
    {
        get
        {
            if (raceStartCameraAnimator == null || (raceStartCameraAnimator != null && raceStartCameraAnimator.IsDisposed))
            {
                if (Quavarel.CanResolve<RaceStartCameraAnimator>())
                {
                    raceStartCameraAnimator = Quavarel.Resolve<RaceStartCameraAnimator>();
                    if (raceStartCameraAnimator != null && raceStartCameraAnimator.IsDisposed)
                    {
                        raceStartCameraAnimator = null;
                    }
                }
                else
                {
                    raceStartCameraAnimator = null;
                }
            }
            return raceStartCameraAnimator;
        }
    }

  

    /// <summary>
    /// Unpauses the game and tells the FSM to bring the panel in, then runs Refresh so the FSM gets
    /// current race data and a Refresh event right after BringIn.
    /// </summary>
    public void BringIn()
    {
        PauseGame.Unpause();

        mainFSM.SendEvent("BringIn");
        Refresh();
    }

    public void Dismiss()
    {
        StopCoroutine(DismissPanel());
        mainFSM.SendEvent("Dismiss");
    }

    public void SkipCameraEffects()
    {
        // The countdown is started here only in tutorial races, and only when a live camera
        // animator can be resolved; otherwise nothing happens.
        if (isTutorialVariable.Value && RaceStartCameraAnimatior != null)
        {
            LevelManager.Instance.StartRaceCountDown();
        }
    }
    /// <summary>
    /// Only waits dismissTimer seconds and then clears timeOutStarted so DismissPanelWithDelay can
    /// start another wait; it sends no event to the FSM.
    /// </summary>
    private IEnumerator DismissPanel()
    {
        Quavarel.Log("-->> dismiss panel delay");
        yield return new WaitForSeconds(dismissTimer);
        timeOutStarted = false;
    }
    [ContextMenu("Refresh")]
    public void Refresh()
    {
        UpdateVariables();

        mainFSM.SendEvent("Refresh");
    }

    /// <summary>
    /// Skipped entirely when the view or its model is null, which leaves the FSM with its previous
    /// values. Counts are passed as strings, so race 2 of 5 becomes "2" and "5".
    /// </summary>
    private void UpdateVariables()
    {
        if (preRaceView != null && preRaceView.raceIntroViewModel != null)
        {
            raceNameVariable.Value = preRaceView.raceIntroViewModel.EventName;
            raceTypeVariable.Value = preRaceView.raceIntroViewModel.RaceEvent.Name;
            isTournamentVariable.Value = preRaceView.raceIntroViewModel.IsTournament;
            currentCountVariable.Value = preRaceView.raceIntroViewModel.TournamentCurrentRaceNumber.ToString();
            maxCountVariable.Value = preRaceView.raceIntroViewModel.TournamentMaxRaceCount.ToString();

            CheckRaceType();
        }
    }

    void Start()
    {
        raceNameVariable = mainFSM.FsmVariables.GetFsmString(raceNameVariableName);
        raceTypeVariable = mainFSM.FsmVariables.GetFsmString(raceTypeVariableName);
        isTournamentVariable = mainFSM.FsmVariables.GetFsmBool(isTournamentVariableName);
        currentCountVariable = mainFSM.FsmVariables.GetFsmString(currentCountVariableName);
        maxCountVariable = mainFSM.FsmVariables.GetFsmString(maxCountVariableName);

        isEliminationVariable = mainFSM.FsmVariables.GetFsmBool(isEliminationVariableName);
        isEnduroVariable = mainFSM.FsmVariables.GetFsmBool(isEnduroVariableName);
        isSpeedVariable = mainFSM.FsmVariables.GetFsmBool(isSpeedVariableName);
        isStyleVariable = mainFSM.FsmVariables.GetFsmBool(isStyleVariableName);
        isTimeAttackVariable = mainFSM.FsmVariables.GetFsmBool(isTimeAttackVariableName);
        isVersusVariable = mainFSM.FsmVariables.GetFsmBool(isVersusVariableName);
        typeNameVariable = mainFSM.FsmVariables.GetFsmString(typeNameVariableName);
        isShowing = mainFSM.FsmVariables.GetFsmBool(isShowingVariableName);
        isTutorialVariable = mainFSM.FsmVariables.GetFsmBool(isTutorualVariableName);

        // Subscriptions made here are removed in OnDestroy. ToggleHierarchy lets other race UI
        // code show or hide this panel, and the static slot holds whichever instance assigned it
        // last.
        Quavarel.EventAggregator.GetEvent<RaceStartEvent>().Subscribe(OnRaceStart);
        Quavarel.EventAggregator.GetEvent<RaceRestartEvent>().Subscribe(OnRaceRestart);
        RaceUIFlowIntegration.preRaceToggleDelegate = ToggleHierarchy;
    }

    /// <summary>
    /// Ignores calls while a wait is running, so the first delay wins. Calling with 2 and then 5
    /// gives one 2-second wait, and a new wait can start only after it ends.
    /// </summary>
    public void DismissPanelWithDelay(float delay)
    {
        if (!timeOutStarted)
        {
            timeOutStarted = true;
            dismissTimer = delay;
            StartCoroutine(DismissPanel());
        }
    }

    private void CheckRaceType()
    {
        if (preRaceView != null
            && preRaceView.raceIntroViewModel != null
        )
        {
            item = preRaceView.raceIntroViewModel.RaceEvent;
        }

        // These six type flags are cleared on every call, so a type change between refreshes does
        // not leave the old flag set.
        isEnduroVariable.Value = false;
        isEliminationVariable.Value = false;
        isSpeedVariable.Value = false;
        isStyleVariable.Value = false;
        isTimeAttackVariable.Value = false;
        isVersusVariable.Value = false;

        // With no event, or with an event type not listed below, every flag cleared above stays
        // false and the type label keeps its previous text. Elimination and EnduroCross reuse the
        // speed-race label key.
        if (item != null)
        {
            switch (item.EventType)
            {
                case TrackEventType.SpeedCup:
                    isSpeedVariable.Value = true;
                    typeNameVariable.Value = Quavarel.Language.Get("SPEED_RACE", "InRace");
                    break;
                case TrackEventType.HeadToHead:
                    isVersusVariable.Value = true;
                    typeNameVariable.Value = Quavarel.Language.Get("VERSUS", "InRace");
                    break;
                case TrackEventType.TimeAttack:
                    isTimeAttackVariable.Value = true;
                    typeNameVariable.Value = Quavarel.Language.Get("TIME_ATTACK", "InRace");
                    break;
                case TrackEventType.Elimination:
                    isEliminationVariable.Value = true;
                    typeNameVariable.Value = Quavarel.Language.Get("SPEED_RACE", "InRace");
                    break;
                case TrackEventType.EnduroCross:
                    isEnduroVariable.Value = true;
                    typeNameVariable.Value = Quavarel.Language.Get("SPEED_RACE", "InRace");
                    break;
                case TrackEventType.StyleCup:
                    isStyleVariable.Value = true;
                    typeNameVariable.Value = Quavarel.Language.Get("STYLE_CUP", "InRace");
                    break;
                case TrackEventType.Tutorial:
                    isTutorialVariable.Value = true;
                    typeNameVariable.Value = Quavarel.Language.Get("TUTORIAL", "InRace");
                    break;

            }
        }
    }

    /// <summary>
    /// Polls every frame while the FSM reports the panel as showing. Each frame it re-copies the
    /// view model and re-runs CheckRaceType.
    /// </summary>
    private void Update()
    {
        if (isShowing.Value)
        {
            UpdateVariables();
        }
    }

    private void OnRaceRestart()
    {
        ToggleHierarchy(true);
    }
    private void OnRaceStart()
    {
        ToggleHierarchy(false);
    }

    private void DisableHierarchy()
    {
        ToggleHierarchy(false);
    }

    /// <summary>
    /// Mirrors the subscriptions made in Start, so the aggregator no longer calls back into a
    /// destroyed component.
    /// </summary>
    private void OnDestroy()
    {
        Quavarel.EventAggregator.GetEvent<RaceStartEvent>().Unsubscribe(OnRaceStart);
        Quavarel.EventAggregator.GetEvent<RaceRestartEvent>().Unsubscribe(OnRaceRestart);
    }

    /// <summary>
    /// Deactivating the GameObject also stops Update and any coroutine started on this component,
    /// such as a pending DismissPanel wait.
    /// </summary>
    void ToggleHierarchy(bool val)
    {
        gameObject.SetActive(val);
    }
    #region variables
    private FsmString raceNameVariable;
    private FsmString raceTypeVariable;
    private FsmBool isTournamentVariable;
    private FsmString currentCountVariable;
    private FsmString maxCountVariable;
    private FsmBool isStyleVariable;
    private FsmBool isEliminationVariable;
    private FsmBool isEnduroVariable;
    private FsmBool isSpeedVariable;
    private FsmBool isTimeAttackVariable;
    private FsmBool isVersusVariable;
    private FsmString typeNameVariable;
    private FsmBool isTutorialVariable;


    /// <summary>
    /// Each name must match a variable declared in mainFSM, because Start looks them up by these
    /// exact strings.
    /// </summary>
    private const string raceNameVariableName = "raceName";
    private const string raceTypeVariableName = "RaceType";
    private const string isTournamentVariableName = "isTournament";
    private const string currentCountVariableName = "CurrentCount";
    private const string maxCountVariableName = "MaxCount";
    private const string isEliminationVariableName = "isElimination";
    private const string isEnduroVariableName = "isEnduro";
    private const string isSpeedVariableName = "isSpeed";
    private const string isStyleVariableName = "isStyle";
    private const string isTimeAttackVariableName = "isTimeAttack";
    private const string isVersusVariableName = "isVersus";
    private const string typeNameVariableName = "TypeName";
    private const string isShowingVariableName = "isShowing";
    private const string isTutorualVariableName = "isTutorial";
    #endregion

    #region fields
    public PlayMakerFSM mainFSM;
    public PreRaceView preRaceView;
    #endregion

    /// <summary>
    /// Seconds that DismissPanel waits; DismissPanelWithDelay overwrites it with its delay
    /// argument.
    /// </summary>
    public float dismissTimer = 0f;

    /// <summary>
    /// True while a DismissPanel wait is running; it guards DismissPanelWithDelay against
    /// overlapping waits.
    /// </summary>
    private bool timeOutStarted = false;

    private RaceStartCameraAnimator raceStartCameraAnimator;

    #region cachedVariables

    private FsmBool isShowing;

    #endregion
}
