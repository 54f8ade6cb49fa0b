/*
 * Runs a scripted tutorial over a live race: TogglePause(true, step) sets a localized label, shows
 * a gesture indicator and plays an animation, then pauses the game through TutorialInputSimulator.
 * When the simulator raises onInputComplete, the reported input type is checked against the
 * current step. A match dismisses the instruction, resumes play and replays the gesture through
 * TouchInput. A mismatch leaves the instruction up and the game paused. currentStep,
 * lastInputType, ShowingInstruction, receiveTrickData and the static
 * UnityTouchInputAdapter.enabledTouch flag are shared across these paths. Start must have run
 * first, because it caches the indicator transforms and makes the subscriptions.
 */
using QuaraVio.Core;
using QuaraVio.NitroChimpWTCore.Controllers;
using QuaraVio.NitroChimpWTCore.GameInput;
using QuaraVio.NitroChimpWTCore.Interfaces;
using QuaraVio.NitroChimpWTCore.Model;
using QuaraVio.NitroChimpWTCore.Events;
using QuaraVio.NitroChimpWT.Adapters.Input;
using System;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TutorialDemoIntegration : MonoBehaviour
{
    #region Public Class Variables

    /// <summary>
    /// Set in Start and cleared in OnDestroy, so it is null before the first Start and after this
    /// object is destroyed.
    /// </summary>
    public static TutorialDemoIntegration Instance
    {
        get { return instance; }
    }

    /// <summary>
    /// Becomes true when an item is used while an instruction is showing. OnItemUse then
    /// unsubscribes itself until OnRaceRestart clears this and subscribes again. While true,
    /// EnableTouchIndicator no longer turns on the slot machine indicator.
    /// </summary>
    public bool AlreadyUsedItem
    {
        get;
        private set;
    }

    /// <summary>
    /// True from TogglePause(true) until a matching input dismisses the step. RefreshArrowPosition
    /// and OnItemUse's one-time unsubscribe depend on it.
    /// </summary>
    public bool ShowingInstruction
    {
        get;
        private set;
    }

    /// <summary>
    /// Resolved lazily and cached. The disposal check runs only at resolution time: a disposed
    /// result is dropped so the next access tries again, but an instance that is already cached is
    /// returned without a further check.
    /// </summary>
    public ITrackController TrackController
    {
        get
        {
            if (trackController == null && C2gs.CanResolve<ITrackController>())
            {
                trackController = C2gs.Resolve<TrackController>();

                if (trackController != null && trackController.IsDisposed)
                    trackController = null;
            }

            return trackController;
        }
    }

    /// <summary>
    /// Stays null while it can't be resolved, and is retried on every access until it resolves.
    /// </summary>
    public PowerupSlotMachineView SlotMachineView
    {
        get
        {
            if (slotMachineView == null && C2gs.CanResolve<PowerupSlotMachineView>())
            {
                slotMachineView = C2gs.Resolve<PowerupSlotMachineView>();
            }
            return slotMachineView;
        }
    }

    /// <summary>
    /// Caches the first non-null player vehicle from the track controller. OnRaceRestart doesn't
    /// clear this cache; only OnDestroy does.
    /// </summary>
    public IVehicleActionObject PlayerVehicle
    {
        get
        {
            if (playerVehicleCache == null && TrackController != null && TrackController.PlayerVehicle != null)
            {
                playerVehicleCache = TrackController.PlayerVehicle;
            }
            return playerVehicleCache;
        }
    }

    /// <summary>
    /// The seven key getters index tutorialInstructionLocalizationKeys directly: 0 Acceleration, 1
    /// ChangeLanes, 2 Flips, 3 Wheelie, 4 UseItems, 5 Boost, 6 Stunts. This order differs from the
    /// TutorialStep order, and a shorter inspector array makes these getters throw.
    /// </summary>
    public string AccelerationLocalizationKey
    {
        get { return tutorialInstructionLocalizationKeys[0]; }
    }

    public string ChangeLanesLocalizationKey
    {
        get { return tutorialInstructionLocalizationKeys[1]; }
    }

    public string FlipsLocalizationKey
    {
        get { return tutorialInstructionLocalizationKeys[2]; }
    }

    public string WheelieLocalizationKey
    {
        get { return tutorialInstructionLocalizationKeys[3]; }
    }

    public string UseItemsLocalizationKey
    {
        get { return tutorialInstructionLocalizationKeys[4]; }
    }

    public string BoostLocalizationKey
    {
        get { return tutorialInstructionLocalizationKeys[5]; }
    }

    public string StuntsLocalizationKey
    {
        get { return tutorialInstructionLocalizationKeys[6]; }
    }

    /// <summary>
    /// None is the reset value. Acceleration gets a label in SetLabelText but has no animation
    /// case, no indicator case and no accepted input, so TogglePause(false) never completes it.
    /// </summary>
    public enum TutorialStep
    {
        None = 0,
        Acceleration,
        ChangeLanes,
        Flips,
        Wheelies,
        Stunts,
        Boost,
        Items
    }

    #endregion

    #region Public Inspector Variables
    /// <summary>
    /// indicatorParentGO gates all of ToggleInstructionIndication. indicatorGO must carry a
    /// RectTransform, which Start reads.
    /// </summary>
    [SerializeField]
    private GameObject indicatorGO, indicatorParentGO, swipeArrowParentGO, flipArrowParentGO;

    [SerializeField]
    private Transform indicatorAnchorTransform, swipeLeftTransformReference, swipeRightTransformReference, swipeUpTransformReference, swipeDownTransformReference, flipTransformReference, touchTransformReference;
    [SerializeField]
    private PlayMakerFSM mainFsm;

    [SerializeField]
    private Animator indicatorAnimation;

    [SerializeField]
    private ParticleSystem indicatorTrailParticle, successParticle;

    /// <summary>
    /// Animator state names passed to Animator.Play. The swipe state serves ChangeLanes, Wheelies,
    /// Stunts and Boost, and the flip state serves Flips.
    /// </summary>
    [SerializeField]
    private string swipeAnimationStateName, touchAnimationStateName, flipAnimationStateName;

    [SerializeField]
    private TextMeshProUGUI instructionLabelField;

    /// <summary>
    /// Must hold seven keys in the index order used by the key getters above.
    /// </summary>
    [SerializeField]
    private string[] tutorialInstructionLocalizationKeys = new string[7];

    #endregion

    #region Private Variables

    private static TutorialDemoIntegration instance;

    private TutorialStep currentStep;

    /// <summary>
    /// Written by OnTutorialInputComplete just before TogglePause(false) reads it to judge the
    /// step. Reset to None on race restart.
    /// </summary>
    private TutorialInputSimulator.InputType lastInputType;

    private RectTransform indicatorTransform, indicatorParentTransform;

    /// <summary>
    /// World rotation captured in Start and restored on every ToggleGestureIndicator call, so the
    /// indicator keeps its original orientation whichever way its parent is turned.
    /// </summary>
    private Quaternion indicatorTransformCacheRotation;

    /// <summary>
    /// Armed by TogglePause(true) for ChangeLanes, Flips, Wheelies and Stunts, but not Boost.
    /// OnTrickComplete consumes it once to turn touch back on.
    /// </summary>
    private bool receiveTrickData;

    private ITrackController trackController;

    private IVehicleActionObject playerVehicleCache;

    private PowerupSlotMachineView slotMachineView;

    private enum InstructionRotation
    {
        None = 0, Up, Down, Left, Right
    }
    #endregion

    #region Public Methods

    /// <summary>
    /// Both the FSM event and the indicator depend on mainFsm being assigned; without it, BringIn
    /// does nothing.
    /// </summary>
    public void BringIn()
    {
        if (mainFsm != null)
        {
            mainFsm.SendEvent("BringIn");
            ToggleInstructionIndication(true, currentStep);
        }
    }

    /// <summary>
    /// The indicator is hidden even when no FSM is assigned. Only the FSM event is conditional.
    /// </summary>
    public void Dismiss()
    {
        ToggleInstructionIndication(false, currentStep);
        if (mainFsm != null)
        {
            mainFsm.SendEvent("Dismiss");
        }
    }

    public void StopAnimation()
    {
        if (indicatorAnimation != null)
        {
            indicatorAnimation.Stop();
        }
    }

    public void ToggleSuccessParticles(bool val)
    {
        if (successParticle != null)
        {
            if (val)
            {
                successParticle.Play();
            }
            else
            {
                successParticle.Stop();
            }
        }
    }

    /// <summary>
    /// With val true, the instruction for tutorialStepCode is always shown, and the pause path
    /// below always runs with a true result. With val false, the step is judged against
    /// lastInputType. For example, in Wheelies only SwipeDown passes, while a SwipeUp leaves the
    /// instruction up, the game paused and actionResult uncalled. None and Acceleration keep
    /// resultBool false, so they can't be finished this way.
    /// </summary>
    public void TogglePause(bool val, TutorialStep tutorialStepCode, Action<bool> actionResult)
    {
        bool resultBool = val;
        // Success particles are stopped on both show and hide.
        ToggleSuccessParticles(false);

        if (val)
        {
            string animationTrigger = string.Empty;
            currentStep = tutorialStepCode;
            ShowingInstruction = true;

            // Items and Acceleration leave animationTrigger empty, which sends them to the hide
            // branch below.
            switch (tutorialStepCode)
            {
                case TutorialStep.ChangeLanes:
                    {
                        animationTrigger = swipeAnimationStateName;
                        receiveTrickData = val;
                        break;
                    }
                case TutorialStep.Flips:
                    {
                        animationTrigger = flipAnimationStateName;
                        receiveTrickData = val;
                        break;
                    }
                case TutorialStep.Wheelies:
                    {
                        animationTrigger = swipeAnimationStateName;
                        receiveTrickData = val;
                        break;
                    }
                case TutorialStep.Stunts:
                    {
                        animationTrigger = swipeAnimationStateName;
                        receiveTrickData = val;
                        break;
                    }
                case TutorialStep.Boost:
                    {
                        animationTrigger = swipeAnimationStateName;
                        break;
                    }
            }
        // Set before BringIn so the label already holds the step's text when the FSM brings the
        // panel in.
        SetLabelText(currentStep);

            BringIn();

            // The fallback branch runs only when an Animator is assigned. For Items, this hides
            // the indicator parent that BringIn just showed. EnableTouchIndicator ignores the
            // flag, so the slot machine's own indicator stays on.
            if (indicatorAnimation != null)
            {
                if (!string.IsNullOrEmpty(animationTrigger) && currentStep != TutorialStep.Items)
                {
                    indicatorAnimation.Play(animationTrigger);
                }
                else
                {
                    ToggleInstructionIndication(false, currentStep);
                    StopAnimation();
                }
            }
        }
        else
        {
            // Accepted inputs: ChangeLanes takes SwipeLeft or SwipeRight, Flips takes FlipLeft or
            // FlipRight, Stunts takes SwipeUp or SwipeDown, Wheelies takes SwipeDown, Boost takes
            // SwipeUp, and Items takes Touch.
            switch (currentStep)
            {
                case TutorialStep.ChangeLanes:
                    {
                        resultBool = lastInputType == TutorialInputSimulator.InputType.SwipeRight || lastInputType == TutorialInputSimulator.InputType.SwipeLeft;
                        break;
                    }
                case TutorialStep.Flips:
                    {
                        resultBool = lastInputType == TutorialInputSimulator.InputType.FlipRight || lastInputType == TutorialInputSimulator.InputType.FlipLeft;
                        break;
                    }
                case TutorialStep.Stunts:
                    {
                        resultBool = lastInputType == TutorialInputSimulator.InputType.SwipeUp || lastInputType == TutorialInputSimulator.InputType.SwipeDown;
                        break;
                    }
                case TutorialStep.Wheelies:
                    {
                        resultBool = lastInputType == TutorialInputSimulator.InputType.SwipeDown;
                        break;
                    }
                case TutorialStep.Boost:
                    {
                        resultBool = lastInputType == TutorialInputSimulator.InputType.SwipeUp;
                        break;
                    }
                case TutorialStep.Items:
                    {
                        resultBool = lastInputType == TutorialInputSimulator.InputType.Touch;
                        break;
                    }
            }

            if (resultBool)
            {
                ShowingInstruction = false;
                Dismiss();
            }
        }

        // Reached on every show and on every matching hide.
        if (resultBool)
        {
            // The component is enabled only while an instruction is showing; Start leaves it
            // disabled.
            enabled = val;

            // The canvas flag is the inverse of val, so it is turned off while the tutorial pauses
            // and back on when the step completes.
            if(SlotMachineView != null)
                SlotMachineView.ToggleCanvasForTutorial(currentStep, !val);

            if (TutorialInputSimulator.Instance != null)
            {
                // The static step is assigned before ToggleGamePause. The second argument is true
                // only for the Items step.
                TutorialInputSimulator.CurrentStep = currentStep;
                TutorialInputSimulator.Instance.ToggleGamePause(val, currentStep == TutorialStep.Items);
            }

            // Invoked only on success, so OnTutorialInputComplete replays the gesture only for a
            // matching input.
            if (actionResult != null)
                actionResult(resultBool);
        }
    }
    /// <summary>
    /// None maps to no key, so the label keeps its previous text. A key is looked up through
    /// C2gs.Language with "Tutorial" as the second argument.
    /// </summary>
    public void SetLabelText(TutorialStep tutorialStep)
	{
        string instructionLocalization = string.Empty;
        
        switch (tutorialStep)
        {
            case TutorialStep.Acceleration:
                {
                    instructionLocalization = AccelerationLocalizationKey;
                    break;
                }
            case TutorialStep.ChangeLanes:
                {
                    instructionLocalization = ChangeLanesLocalizationKey;
                    break;
                }
            case TutorialStep.Flips:
                {
                    instructionLocalization = FlipsLocalizationKey;
                    break;
                }
            case TutorialStep.Stunts:
                {
                    instructionLocalization = StuntsLocalizationKey;
                    break;
                }
            case TutorialStep.Wheelies:
                {
                    instructionLocalization = WheelieLocalizationKey;
                    break;
                }
            case TutorialStep.Boost:
                {
                    instructionLocalization = BoostLocalizationKey;
                    break;
                }
            case TutorialStep.Items:
                {
                    instructionLocalization = UseItemsLocalizationKey;
                    break;
                }
        }

        if(instructionLabelField != null && !string.IsNullOrEmpty(instructionLocalization))
        {
            instructionLabelField.text = C2gs.Language.Get(instructionLocalization, "Tutorial");
        }
    }
    #endregion

    #region Private class Methods

    /// <summary>
    /// The rotation and placement helpers run whether val is true or false. Only the active states
    /// follow val. Each step toggles only its own arrow parent, and None or Acceleration hide both
    /// arrows.
    /// </summary>
    private void ToggleInstructionIndication(bool val, TutorialStep tutorialStep)
    {
        if (indicatorParentGO != null)
        {
            indicatorParentGO.SetActive(val);

            switch (tutorialStep)
            {
                case TutorialStep.ChangeLanes:
                    {
                        if (swipeArrowParentGO != null)
                            swipeArrowParentGO.SetActive(val);

                        RotateIndicatorRight();
                        break;
                    }
                case TutorialStep.Boost:
                    {
                        if (swipeArrowParentGO != null)
                            swipeArrowParentGO.SetActive(val);
                        RotateIndicatorUp();
                        break;
                    }
                case TutorialStep.Stunts:
                    {
                        if (swipeArrowParentGO != null)
                            swipeArrowParentGO.SetActive(val);
                        RotateIndicatorDown();
                        break;
                    }
                case TutorialStep.Wheelies:
                    {
                        if (swipeArrowParentGO != null)
                            swipeArrowParentGO.SetActive(val);
                        RotateIndicatorDown();
                        break;
                    }
                case TutorialStep.Flips:
                    {
                        if (flipArrowParentGO != null)
                            flipArrowParentGO.SetActive(val);
                        EnableFlipIndicator();
                        break;
                    }
                case TutorialStep.Items:
                    {
                        EnableTouchIndicator();
                        break;
                    }
                default:
                    {
                        if (swipeArrowParentGO != null)
                            swipeArrowParentGO.SetActive(false);

                        if (flipArrowParentGO != null)
                            flipArrowParentGO.SetActive(false);
                        break;
                    }
            }

            // The trail particle follows val, but like everything else here it only does so when
            // indicatorParentGO exists.
            if (indicatorTrailParticle != null)
            {
                if (val)
                {
                    indicatorTrailParticle.Play();
                }
                else
                {
                    indicatorTrailParticle.Stop();
                }
            }
        }
    }

    /// <summary>
    /// The initial ToggleInstructionIndication with None hides the indicator, both arrows and the
    /// trail before any step is shown.
    /// </summary>
    private void Start()
    {
        instance = this;
        OrientationCheck.OnOrientationChange += RefreshArrowPosition;

        if (indicatorGO != null)
        {
            indicatorTransform = indicatorGO.GetComponent<RectTransform>();
            indicatorTransformCacheRotation = indicatorTransform.rotation;
        }

        if (indicatorParentGO != null)
            indicatorParentTransform = indicatorParentGO.GetComponent<RectTransform>();

        ToggleInstructionIndication(false, TutorialStep.None);

        C2gs.EventAggregator.GetEvent<QuaraVio.Core.SubActions.SubActionActivatedEvent>().Subscribe(OnItemUse);
        C2gs.EventAggregator.GetEvent<RaceRestartEvent>().Subscribe(OnRaceRestart);
        C2gs.EventAggregator.GetEvent<TrickCompletedEvent>().Subscribe(OnTrickComplete);

        // onInputComplete is subscribed only if the simulator instance already exists when Start
        // runs. OnDestroy removes the handler unconditionally, which is harmless for a C# event
        // that doesn't contain it.
        if (TutorialInputSimulator.Instance != null)
        {
            TutorialInputSimulator.onInputComplete += OnTutorialInputComplete;
        }

        // The component stays disabled until TogglePause(true) enables it.
        enabled = false;
    }

    /// <summary>
    /// Sets the static touch flag back to true so touch input isn't left blocked after this object
    /// goes away.
    /// </summary>
    private void OnDestroy()
    {
        instance = null;
        indicatorTransform = null;
        indicatorParentTransform = null;
        trackController = null;
        playerVehicleCache = null;
        slotMachineView = null;
        UnityTouchInputAdapter.enabledTouch = true;

        OrientationCheck.OnOrientationChange -= RefreshArrowPosition;
        C2gs.EventAggregator.GetEvent<QuaraVio.Core.SubActions.SubActionActivatedEvent>().Unsubscribe(OnItemUse);
        C2gs.EventAggregator.GetEvent<RaceRestartEvent>().Unsubscribe(OnRaceRestart);
        C2gs.EventAggregator.GetEvent<TrickCompletedEvent>().Unsubscribe(OnTrickComplete);

        TutorialInputSimulator.onInputComplete -= OnTutorialInputComplete;
    }

    /// <summary>
    /// Records the input before judging the step, because TogglePause(false) reads lastInputType.
    /// The gesture is replayed only when the callback reports a match.
    /// </summary>
    private void OnTutorialInputComplete(int actionCode, TutorialInputSimulator.InputType inputType)
    {
        C2gs.Log(string.Format("[TutorialInput] Finishing tutorial step: [{0}]", currentStep));
        lastInputType = inputType;

        TogglePause(false, currentStep, (result) =>
        {
            if (result)
            {
                ExecuteAction(actionCode);
            }
        });
    }

    /// <summary>
    /// Touch is disabled while the gesture is replayed. ChangeLanes turns it back on after
    /// changeLanesWait, and Boost and the default case turn it back on at once. Flips, Stunts and
    /// Wheelies wait for OnTrickComplete.
    /// </summary>
    private void ExecuteAction(int actionCode)
    {
        UnityTouchInputAdapter.enabledTouch = false;
        switch (currentStep)
        {
            case TutorialStep.ChangeLanes:
                {
                    // actionCode 1 changes lanes down, and any other code, including 0, changes
                    // lanes up.
                    if (actionCode != 1)
                    {
                        TouchInput.ChangeLanesUp();
                    }
                    else
                    {
                        TouchInput.ChangeLanesDown();
                    }

                    StartCoroutine(ReenableInputCR());
                    break;
                }
            case TutorialStep.Flips:
                {
                    // actionCode 1 does a back flip, and any other code does a front flip.
                    if (actionCode == 1)
                    {
                        TouchInput.DoBackFlip();
                    }
                    else
                    {
                        TouchInput.DoFrontFlip();
                    }

                    break;
                }
            case TutorialStep.Boost:
                {
                    TouchInput.EnableTurbo();
                    UnityTouchInputAdapter.enabledTouch = true;
                    break;
                }
            case TutorialStep.Stunts:
                {
                    // actionCode 1 does a Surf stunt, and any other code does a HandStand.
                    if (actionCode == 1)
                    {
                        TouchInput.DoStunt(TrickType.Surf);
                    }
                    else
                    {
                        TouchInput.DoStunt(TrickType.HandStand);
                    }

                    break;
                }
            case TutorialStep.Wheelies:
                {
                    TouchInput.DoWheelie();
                    break;
                }
            // Covers Items, Acceleration and None, which replay no gesture and turn touch back on
            // immediately.
            default:
                {
                    UnityTouchInputAdapter.enabledTouch = true;
                    break;
                }
        }
    }

    /// <summary>
    /// Clears the step on both this component and the simulator. ShowingInstruction and
    /// receiveTrickData are not touched here.
    /// </summary>
    private void OnRaceRestart()
    {
        lastInputType = TutorialInputSimulator.InputType.None;
        currentStep = TutorialStep.None;
        TutorialInputSimulator.CurrentStep = TutorialStep.None;

        // OnItemUse unsubscribed itself when it set AlreadyUsedItem, so it must be subscribed
        // again for the next race.
        if (AlreadyUsedItem)
        {
            AlreadyUsedItem = false;
            C2gs.EventAggregator.GetEvent<QuaraVio.Core.SubActions.SubActionActivatedEvent>().Subscribe(OnItemUse);
        }
    }
    #endregion

    #region Private Event Methods
    /// <summary>
    /// Runs on every SubActionActivatedEvent and forwards it as a Touch input with action code 0.
    /// Outside the Items step, Touch doesn't match, so only the slot machine indicator change and
    /// the touch re-enable take effect.
    /// </summary>
    private void OnItemUse()
    {
        if (SlotMachineView != null)
            SlotMachineView.ToggleTutorialIndicator(false, tweenScaleVector);

        // When an instruction is up, later item uses in the same race are ignored until
        // OnRaceRestart subscribes again.
        if (ShowingInstruction)
        {
            AlreadyUsedItem = true;
            C2gs.EventAggregator.GetEvent<QuaraVio.Core.SubActions.SubActionActivatedEvent>().Unsubscribe(OnItemUse);
        }

        UnityTouchInputAdapter.enabledTouch = true;
        OnTutorialInputComplete(0, TutorialInputSimulator.InputType.Touch);
    }

    /// <summary>
    /// WaitForSeconds counts scaled time, so the delay depends on Time.timeScale when it runs.
    /// </summary>
    private IEnumerator ReenableInputCR()
    {
        yield return new WaitForSeconds(changeLanesWait);
        UnityTouchInputAdapter.enabledTouch = true;
    }

    /// <summary>
    /// Acts only for the player's own vehicle and only once per armed step, because
    /// receiveTrickData is cleared here.
    /// </summary>
    private void OnTrickComplete(TrickCompletedEventArguments arg)
    {
        if (receiveTrickData && PlayerVehicle != null && arg.Vehicle == PlayerVehicle)
        {
            UnityTouchInputAdapter.enabledTouch = true;
            receiveTrickData = false;
        }
    }

    /// <summary>
    /// Delay in seconds before touch is turned back on after a lane change replay.
    /// </summary>
    [SerializeField]
    private float changeLanesWait = 0.5f;

    /// <summary>
    /// Scale passed to the slot machine's tutorial indicator and used as the punch amount in
    /// AnimateItemTutorialIndicator.
    /// </summary>
    [SerializeField]
    private Vector3 tweenScaleVector = new Vector3(1.5f, 1.5f, 1f);

    /// <summary>
    /// Range limits the inspector value to 0.5–10.
    /// </summary>
    [Range(0.5f, 10)]
    [SerializeField]
    private float tweenSpeed = 2f;

    [SerializeField]
    private iTween.LoopType tweenLoopType;

    [SerializeField]
    private float tweenPauseWait = 2f;

    /// <summary>
    /// The ContextMenu attributes let these helpers be run from the component's inspector menu in
    /// the editor.
    /// </summary>
    [ContextMenu("Rotate Up")]
    private void RotateIndicatorUp()
    {
        RotateInstructionIndicator(InstructionRotation.Up);
    }

    [ContextMenu("Rotate Down")]
    private void RotateIndicatorDown()
    {
        RotateInstructionIndicator(InstructionRotation.Down);
    }

    [ContextMenu("Rotate Left")]
    private void RotateIndicatorLeft()
    {
        RotateInstructionIndicator(InstructionRotation.Left);
    }

    [ContextMenu("Rotate Right")]
    private void RotateIndicatorRight()
    {
        RotateInstructionIndicator(InstructionRotation.Right);
    }

    private void EnableFlipIndicator()
    {
        ToggleGestureIndicator(flipTransformReference);
    }

    private void EnableTouchIndicator()
    {
         if (SlotMachineView != null && !AlreadyUsedItem)
            SlotMachineView.ToggleTutorialIndicator(true, tweenScaleVector);
    }

    /// <summary>
    /// Each direction takes its rotation from that direction's reference and its position from the
    /// opposite reference. For example, Up copies swipeUp's rotation and swipeDown's position. Some
    /// checks use Unity's implicit bool conversion, which also treats destroyed objects as missing.
    /// </summary>
    private void PositionSwipeArrow(InstructionRotation instructionRotation)
    {
        if (swipeArrowParentGO != null)
        {
            switch(instructionRotation)
            {
                case InstructionRotation.Up:
                    {
                        if (swipeUpTransformReference != null)
                            swipeArrowParentGO.transform.rotation = swipeUpTransformReference.rotation;
                        if (swipeDownTransformReference)
                            swipeArrowParentGO.transform.position = swipeDownTransformReference.position;
                        break;
                    }
                case InstructionRotation.Down:
                    {
                        if (swipeDownTransformReference != null)
                            swipeArrowParentGO.transform.rotation = swipeDownTransformReference.rotation;
                        if (swipeUpTransformReference != null)
                            swipeArrowParentGO.transform.position = swipeUpTransformReference.position;
                        break;
                    }
                case InstructionRotation.Left:
                    {
                        if (swipeLeftTransformReference != null)
                            swipeArrowParentGO.transform.rotation = swipeLeftTransformReference.rotation;
                        if (swipeRightTransformReference)
                            swipeArrowParentGO.transform.position = swipeRightTransformReference.position;
                        break;
                    }
                case InstructionRotation.Right:
                    {
                        if (swipeRightTransformReference != null)
                            swipeArrowParentGO.transform.rotation = swipeRightTransformReference.rotation;
                        if (swipeLeftTransformReference)
                            swipeArrowParentGO.transform.position = swipeLeftTransformReference.position;
                        break;
                    }
            }
        }
    }
    /// <summary>
    /// Moves the indicator parent onto the reference pose, then recentres the child and restores
    /// its cached world rotation. With applyRotationAdd true, the child follows the reference
    /// rotation instead. Nothing happens if either cached transform or the reference is missing.
    /// </summary>
    private void ToggleGestureIndicator(Transform referenceTransform, bool applyRotationAdd = false)
    {
        if (indicatorParentTransform != null && indicatorTransform != null && referenceTransform != null)
        {
            indicatorParentTransform.position = referenceTransform.position;
            indicatorParentTransform.rotation = referenceTransform.rotation;

            indicatorTransform.localPosition = Vector3.zero;
            indicatorTransform.rotation = indicatorTransformCacheRotation;

            if (applyRotationAdd)
            {
                indicatorTransform.rotation = referenceTransform.rotation;
            }

            if( indicatorAnchorTransform != null)
                indicatorAnchorTransform.transform.localPosition = Vector3.zero;
        }
    }

    /// <summary>
    /// The gesture indicator moves only when both cached transforms exist, but the swipe arrow is
    /// positioned regardless.
    /// </summary>
    private void RotateInstructionIndicator(InstructionRotation rotation)
    {
        if (indicatorParentTransform != null && indicatorTransform != null)
        {
            switch (rotation)
            {
                case InstructionRotation.Up:
                    {
                        ToggleGestureIndicator(swipeUpTransformReference);
                        break;
                    }
                case InstructionRotation.Down:
                    {
                        ToggleGestureIndicator(swipeDownTransformReference);
                        break;
                    }
                case InstructionRotation.Left:
                    {
                        ToggleGestureIndicator(swipeLeftTransformReference);
                        break;
                    }
                case InstructionRotation.Right:
                    {
                        ToggleGestureIndicator(swipeRightTransformReference);
                        break;
                    }
            }
        }

        PositionSwipeArrow(rotation);
    }

    /// <summary>
    /// Only acts when portrait is enabled and an instruction is showing, and only ChangeLanes is
    /// re-placed. Other steps keep the placement from when they were shown.
    /// </summary>
    private void RefreshArrowPosition(DeviceOrientation orientation)
	{
        if (!OrientationCheck.IsPortraitEnabled) return;

        if (ShowingInstruction)
        {
            switch (currentStep)
            {
                case TutorialStep.ChangeLanes:
                    {
                        RotateIndicatorRight();
                        break;
                    }
            }
        }
    }

    /// <summary>
    /// Stops any running tween on indicatorGO first so punches don't stack. ignoretimescale lets
    /// the punch run independently of Time.timeScale.
    /// </summary>
    [ContextMenu("Apply tween")]
    private void AnimateItemTutorialIndicator()
    {
        iTween.Stop(indicatorGO);

        iTween.PunchScale(indicatorGO, iTween.Hash(
            "amount", tweenScaleVector,
            "looptype", tweenLoopType,
            "ignoretimescale", true
        ));
    }
#endregion
}
