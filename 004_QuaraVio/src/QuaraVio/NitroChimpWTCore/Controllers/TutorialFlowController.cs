/*
 * Steps a player through tutorial race stages by pausing the game, showing numbered instructions
 * and counting completed steps. Race events drive the flow. Restart resets the counters and arms a
 * one-shot countdown hook that schedules the first pause. Race start turns on per-frame stage
 * polling, and finish stops coroutines and polling. While polling runs, Update checks
 * stage-specific conditions and advances StageStepCount, which is mirrored into the results
 * controller's StageCount and used as the instruction index. Instruction panels call OnGameUnpause
 * to move on or resume play, while the Overall stage follows item instructions identified by code.
 */
using QuaraVio.Core;
using QuaraVio.NitroChimpWT;
using QuaraVio.NitroChimpWTCore.Controllers;
using QuaraVio.NitroChimpWTCore.Controllers.RaceEvents;
using QuaraVio.NitroChimpWTCore.Events;
using QuaraVio.NitroChimpWTCore.Interfaces;
using QuaraVio.NitroChimpWTCore.Model;
using System;
using System.Collections;
using UnityEngine;

namespace QuaraVio.NitroChimpWTCore.Controllers
{
    public class TutorialFlowController : MonoBehaviour
    {
        #region Fields
        private TutorialInstructionsIntegration instructionsIntegration;
        private ITrackController trackController;
        private TutorialResultsController tutorialResultsController;
        private GameHudView hudView;
        private int stageStepCount;
        private bool processStage;
        private bool isGamePaused;
        private bool enableCountdown;
        private bool shownCountdownTutorial;
        private bool startedCoroutine;
        private bool showItemInstruction;

        private bool registeredItemEvent;
        #endregion

        #region Constructor

        public TutorialFlowController()
        {
        }

        #endregion

        #region Properties

        public TutorialInstructionsIntegration InstructionsIntegration
        {
            get
            {
                // Resolved lazily from the container and cached once found; it stays null while
                // nothing is registered.
                if (instructionsIntegration == null && Quavarel.CanResolve<TutorialInstructionsIntegration>())
                {
                    instructionsIntegration = Quavarel.Resolve<TutorialInstructionsIntegration>();
                }

                return instructionsIntegration;
            }
        }

        public ITrackController TrackController
        {
            get
            {
                // Resolved lazily. A disposed instance is dropped, so the next access resolves
                // again instead of keeping a dead controller.
                if (trackController == null && Quavarel.CanResolve<ITrackController>())
                {
                    trackController = Quavarel.Resolve<ITrackController>();
                    if (trackController != null && trackController.IsDisposed)
                        trackController = null;
                }
                return trackController;
            }
        }

        public TutorialResultsController TutorialResultsController
        {
            get
            {
                // Uses the same lazy resolve-and-drop-if-disposed rule as TrackController.
                if (tutorialResultsController == null && Quavarel.CanResolve<TutorialResultsController>())
                {
                    tutorialResultsController = Quavarel.Resolve<TutorialResultsController>();
                    if (tutorialResultsController != null && tutorialResultsController.IsDisposed)
                        tutorialResultsController = null;
                }
                return tutorialResultsController;
            }
        }

        protected GameHudView HudView
        {
            get
            {
                return GameHudView.Instance;
            }
        }

        /// <summary>
        /// With reference on the race results controller, check which is the current stage type
        /// </summary>
        /// <value>The type of the current stage.</value>
        protected TutorialStageType CurrentStageType
        {
            get
            {
                // Requires TrackController and its TrackInfo. If they are not resolved, this
                // access throws NullReferenceException, and Update reaches it every frame.
                return TrackController.TrackInfo.TutorialStage;
            }
        }

        /// <summary>
        /// Keep count of how many times the tutorial stage step has been completed
        /// </summary>
        /// <value>The stage step count.</value>
        public int StageStepCount
        {
            get
            {
                return stageStepCount;
            }
            set
            {
                stageStepCount = value;
            }
        }

        /// <summary>
        /// When false, CountTutorialStep does nothing and OnGameUnpause skips its counting
        /// branches.
        /// </summary>
        public bool UpdateCount { get; set; }

        #endregion

        #region Methods

        public void CountTutorialStep()
        {
            // The Overall stage never counts steps. Both counters advance together, but the
            // results controller's counter is skipped when none resolves, after which the two can
            // differ.
            if (CurrentStageType != TutorialStageType.Overall && UpdateCount)
            {
                StageStepCount += 1;
                if (TutorialResultsController != null)
                {
                    TutorialResultsController.StageCount += 1;
                }
            }
        }

        /// <summary>
        /// Called when an instruction panel is dismissed. dismissPanelAction receives true when
        /// play resumes and false when the game stays paused for another instruction.
        /// </summary>
        public void OnGameUnpause(Action<bool> dismissPanelAction, int manualInstructionTypeCode = 0)
        {
            switch (CurrentStageType)
            {
                case TutorialStageType.Boost: // intercept each step
                    // At step 1 the game stays paused and the step-2 instruction is shown; when
                    // counting is enabled the step is first counted up to 2.
                    if (StageStepCount == 1)
                    {
                        if (UpdateCount)
                        {
                            CountTutorialStep();
                            InstructionsIntegration.EnableNextInstruction(CurrentStageType, StageStepCount, false);
                        }
                        else
                        {
                            InstructionsIntegration.EnableNextInstruction(CurrentStageType, 2, false);
                        }

                        if (dismissPanelAction != null)
                            dismissPanelAction(false);
                    }
                    else if (StageStepCount == 2)
                    {
                        // At step 2 play resumes. When counting, the step advances to 3 and
                        // another pause is scheduled 3 s later, unless a delayed pause is already
                        // pending.
                        if (UpdateCount)
                        {
                            CountTutorialStep();
                            if (!startedCoroutine)
                                StartCoroutine(PauseGameCR(3f));
                        }

                        PauseGame.Unpause();
                        isGamePaused = false;

                        if (dismissPanelAction != null)
                            dismissPanelAction(true);
                    }
                    else
                    {
                        // Any other step resumes play, and starts the results controller's clock
                        // once step 3 has set enableCountdown.
                        PauseGame.Unpause();
                        isGamePaused = false;

                        if (CurrentStageType == TutorialStageType.Boost && enableCountdown)
                            TutorialResultsController.UpdateTime = true;

                        if (dismissPanelAction != null)
                            dismissPanelAction(true);
                    }
                    break;
                case TutorialStageType.Overall:
                    bool dismiss = false;

                    Quavarel.Log(String.Format("Current instruction code: {0}",manualInstructionTypeCode));
                    // The code is cast to ItemInstructionState. The first item's two states chain
                    // to the next code while staying paused; all other states resume play.
                    switch ((ItemInstructionState)manualInstructionTypeCode) 
                    {
                        case ItemInstructionState.FirstItemAppear:
                        case ItemInstructionState.FirstItemDescription:
                            InstructionsIntegration.EnableInstructionOnDemand(manualInstructionTypeCode + 1, false);
                            break;
                        case ItemInstructionState.SecondItemAppear:
                        case ItemInstructionState.SecondItemDescription:
                        case ItemInstructionState.SelectSecondItem:
                            // Steps the instruction type back by one before resuming.
                            InstructionsIntegration.CurrentInstructionType -= 1;
                            dismiss = true;
                            break;
                        case ItemInstructionState.ActivateItem:
                        case ItemInstructionState.ActivateSecondItem:
                            dismiss = true;
                            break;
                        default:
                            dismiss = true;
                            break;
                    }

                    if (dismiss)
                    {
                        PauseGame.Unpause();
                        isGamePaused = false;
                    }

                    if (dismissPanelAction != null)
                        dismissPanelAction(dismiss);
                    break;
                default:
                    // Other stages simply resume play.
                    PauseGame.Unpause();
                    isGamePaused = false;

                    if (CurrentStageType == TutorialStageType.Boost && enableCountdown)
                        TutorialResultsController.UpdateTime = true;

                    if (dismissPanelAction != null)
                        dismissPanelAction(true);
                    break;
            }
        }

        public void PauseTutorial()
        {
            PauseGame.Pause();
            isGamePaused = true;
            // Clearing startedCoroutine here lets OnGameUnpause schedule a new delayed pause.
            startedCoroutine = false;
        }

        #endregion

        #region Event Handling

        private void Start()
        {
            // Registration happens in Start, so the singleton can only be resolved once Unity has
            // called Start on this object.
            Quavarel.RegisterSingleton<TutorialFlowController>(this);
            Quavarel.EventAggregator.GetEvent<RaceStartEvent>().Subscribe(OnRaceStarted);
            Quavarel.EventAggregator.GetEvent<RaceFinishedEvent>().Subscribe(OnRaceFinished);
            Quavarel.EventAggregator.GetEvent<RaceRestartEvent>().Subscribe(OnRaceRestart);
        }

        private void OnItemPickup(PickupDetailArguments args)
        {
            // For stages other than Overall, a pickup pauses the game once per arming;
            // OnRaceStarted and OnRaceRestart rearm showItemInstruction.
            if (TrackController != null && TrackController.TrackInfo != null)
            {
                if (TrackController.TrackInfo.TutorialStage != TutorialStageType.Overall)
                {
                    if (showItemInstruction)
                    {
                        showItemInstruction = false;
                        StartCoroutine(PauseGameCR());
                    }
                }
            }
        }

        private void OnRaceStarted()
        {
            processStage = true;

            // Items subscribes on every start, while Overall subscribes only the first time
            // because of registeredItemEvent.
            if (CurrentStageType == TutorialStageType.Items || (CurrentStageType == TutorialStageType.Overall && !registeredItemEvent))
            {
                registeredItemEvent = true;
                showItemInstruction = true;
                Quavarel.EventAggregator.GetEvent<SurpriseBoxPickedEvent>().Subscribe(OnItemPickup);
            }
        }

        private void OnRaceFinished(RaceFinishedEventArguments argument)
        {
            // Stopping coroutines cancels any pending delayed pause.
            StopAllCoroutines();
            processStage = false;
        }

        private void OnRaceCountdownStart()
        {
            if (TrackController != null && TrackController.TrackInfo != null)
            {
                // Items and Overall get no opening pause; the other stages pause one frame after
                // the countdown starts.
                if (TrackController.TrackInfo.TutorialStage != TutorialStageType.Items && TrackController.TrackInfo.TutorialStage != TutorialStageType.Overall)
                {
                    StartCoroutine(PauseGameCR());
                }
            }
            // The handler unsubscribes itself so it runs once per restart; OnRaceRestart
            // subscribes it again.
            Quavarel.EventAggregator.GetEvent<RaceStartCountdownEvent>().Unsubscribe(OnRaceCountdownStart);
        }

        private void OnRaceRestart()
        {
            Quavarel.EventAggregator.GetEvent<RaceStartCountdownEvent>().Subscribe(OnRaceCountdownStart);
            StageStepCount = 0;
            // StageCount is written without a null check, so TutorialResultsController must
            // resolve here.
            TutorialResultsController.StageCount = 0;
            processStage = false;
            enableCountdown = false;
            shownCountdownTutorial = false;
            // Only the item-driven stages arm the pickup pause.
            showItemInstruction = CurrentStageType == TutorialStageType.Items || CurrentStageType == TutorialStageType.Overall;
            StopAllCoroutines();
        }

        private void CheckNextStep()
        {
            // Runs only when all three dependencies resolve. Items and Overall have no per-frame
            // step here.
            if (TutorialResultsController != null && TrackController != null && TrackController.TrackInfo != null)
            {
                switch (TrackController.TrackInfo.TutorialStage)
                {
                    case TutorialStageType.Acceleration:
                        ProcessAccelerationStageStep();
                        break;

                    case TutorialStageType.Stunts:
                        ProcessStuntsStageStep();
                        break;

                    case TutorialStageType.Boost:
                        ProcessBoostStageStep();
                        break;
                }

            }
        }

        private void ProcessAccelerationStageStep()
        {
            switch (StageStepCount)
            {
                case 0:
                    // Step 0 counts up to 1 and pauses 3 s later. The next poll sees step 1 and
                    // stops polling, so this fires once per race.
                    CountTutorialStep();
                    StartCoroutine(PauseGameCR(3f));
                    break;

                default:
                    processStage = false;
                    break;
            }
        }

        private void ProcessStuntsStageStep()
        {
            // Each step waits for its completion flag in turn: wheelie, then flips, then the
            // combined stunts flag.
            switch (StageStepCount)
            {
                case 0:
                    if (TutorialResultsController.WheelieTutorialCompleted)
                    {
                        CountTutorialStep();
                    }
                    break;
                case 1:
                    if (TutorialResultsController.FlipsTutorialCompleted)
                    {
                        CountTutorialStep();
                    }
                    break;
                case 2:
                    if (TutorialResultsController.StuntsTutorialCompleted)
                    {
                        if (TrackController != null && TrackController.PlayerTrackVehicle != null && TrackController.TrackInfo != null)
                        {
                            // Forcing the lap count to the total marks all laps completed before
                            // the step is counted and polling stops.
                            TrackController.PlayerTrackVehicle.LapCount = TrackController.TrackInfo.TotalLaps;
                        }
                        CountTutorialStep();
                        processStage = false;
                    }
                    break;
                default:
                    break;
            }
        }

        private void ProcessBoostStageStep()
        {
            // Steps 0 to 2 advance through OnGameUnpause, not here; polling only waits for step 3
            // to allow the countdown and stop.
            switch (StageStepCount)
            {
                case 0:
                    if (TutorialResultsController != null)
                    {
                    }
                    break;
                case 1:
                    break;
                case 2:
                    break;

                case 3:
                    enableCountdown = true;
                    processStage = false;
                    break;
            }
        }

        private void ProcessItemsStageStep()
        {
            switch (StageStepCount)
            {
                default:
                    // Ends polling at every step.
                    processStage = false;
                    break;
            }
        }

        /// <summary>
        /// Pauses the game and enables the next instruction
        /// </summary>
        /// <returns>the coroutine</returns>
        private IEnumerator PauseGameCR(float time = 0f)
        {
            // Marked as started before waiting, so OnGameUnpause will not schedule a second pause;
            // PauseTutorial clears the flag.
            startedCoroutine = true;
            // Even a zero delay waits one frame before pausing.
            if (time == 0f)
                yield return null;
            else
                yield return new WaitForSeconds(time);

            PauseTutorial();
            if (InstructionsIntegration != null && CurrentStageType != TutorialStageType.Overall)
            {
                // A step is counted for a delayed pause at step 0, or for any pause at step 2.
                // Acceleration has already counted up to 1 before calling, so its pause counts
                // nothing here.
                if ((StageStepCount == 0 && time > 0f) || (StageStepCount == 2))
                {
                    CountTutorialStep();
                }

                // The instruction index comes from the results controller's StageCount, not
                // StageStepCount, so TutorialResultsController must resolve.
                int currentInstructionIndex = TutorialResultsController.StageCount;
                if (CurrentStageType == TutorialStageType.Boost && !enableCountdown)
                {
                    shownCountdownTutorial = true;
                }

                InstructionsIntegration.EnableNextInstruction(TrackController.TrackInfo.TutorialStage, currentInstructionIndex, true);
            }
        }
        #endregion

        private void OnDestroy()
        {
            // Clears the cached references, removes every handler and unregisters the singleton.
            instructionsIntegration = null;
            trackController = null;
            tutorialResultsController = null;
            hudView = null;
            Quavarel.EventAggregator.GetEvent<RaceStartEvent>().Unsubscribe(OnRaceStarted);
            Quavarel.EventAggregator.GetEvent<RaceFinishedEvent>().Unsubscribe(OnRaceFinished);
            Quavarel.EventAggregator.GetEvent<RaceRestartEvent>().Unsubscribe(OnRaceRestart);
            Quavarel.EventAggregator.GetEvent<SurpriseBoxPickedEvent>().Unsubscribe(OnItemPickup);

            Quavarel.UnregisterSingleton<TutorialFlowController>();
        }

        private void Update()
        {
            // Polls stage progress every frame while processStage is set; the Overall stage never
            // polls.
            if (CurrentStageType != TutorialStageType.Overall && processStage)
            {
                CheckNextStep();
            }
        }
    }
}
