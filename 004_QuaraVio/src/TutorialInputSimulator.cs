/*
 * Turns raw touches into tutorial gesture reports. While enableTouch is set, each Update runs
 * DetectTouch to track at most one finger that began in the left third of the screen and one that
 * began elsewhere, then feeds those TouchCache objects to the lane, swipe and rotation
 * recognizers. Each recognizer checks the static CurrentStep, and when it sees its gesture it
 * invokes the static onInputComplete delegate with an action code and an InputType. Acceleration,
 * tilt steering and releases go straight to TouchInput instead. Start disables the component, and
 * ToggleGamePause switches it and touch recognition on or off together with the game pause. The
 * static instance, profile manager and swipe-direction flag are shared, and OnDestroy clears or
 * unsubscribes them.
 */
using System;
using System.Collections.Generic;
using QuaraVio.Core;
using QuaraVio.NitroChimpWT.Adapters.Input;
using QuaraVio.NitroChimpWTCore.Controllers;
using QuaraVio.NitroChimpWTCore.Events;
using QuaraVio.NitroChimpWTCore.GameInput;
using QuaraVio.NitroChimpWTCore.Interfaces;
using UnityEngine;

public class TutorialInputSimulator : MonoBehaviour
{

    #region Constants

    /// <summary>
    /// Delay in RestoreInputCR, 0.3 seconds, between unpausing and handing touch back to
    /// UnityTouchInputAdapter.
    /// </summary>
    private const float ACTIVATE_ITEM_COOLDOWN = 0.3f;
    /// <summary>
    /// Upper bound on the absolute x of the normalized initial press delta for a vertical lane
    /// swipe. For example, a delta of (20,150) normalizes to about 0.13 in x and passes, while
    /// (120,150) gives about 0.62 and is ignored.
    /// </summary>
    private const float SWIPE_X_DEADZONE = 0.6f;

	/// <summary>
	/// Same bound on the y component, used by UpdateChangeLanesInverted when lane swipes run along
	/// the x axis.
	/// </summary>
	private const float SWIPE_Y_DEADZONE = 0.6f;

    #endregion

    #region Delegates

    /// <summary>
    /// Subscribers receive an action code and the recognized InputType. The code is 0 or 1, chosen
    /// at each call site by direction.
    /// </summary>
    public delegate void InputCompleteDelegate(int actionCode, InputType inputType);

    /// <summary>
    /// Static, so every recognizer, static or not, reports through this one delegate. Each call
    /// site checks it for null first, so with no subscriber a recognized gesture is dropped without
    /// even being logged.
    /// </summary>
    public static InputCompleteDelegate onInputComplete;

    #endregion

    #region Enums

    /// <summary>
    /// None is only the starting value in ProcessSwipes before a direction is chosen.
    /// </summary>
    public enum InputType
    {
        None = 0,
        SwipeUp = 1,
        SwipeDown = 2,
        SwipeLeft = 3,
        SwipeRight = 4,
        FlipLeft = 5,
        FlipRight = 6,
        Touch = 7
    }

    #endregion

    #region Members

    // Instance

    private static TutorialInputSimulator instance;

    // Config
    private static bool analogControlMode = true;
    /// <summary>
    /// Pixel distance a lane drag must exceed along its axis. Awake replaces this 50 with screen
    /// height times swipeDeadZoneRate, for example 1080 * 0.1 = 108.
    /// </summary>
    private static float changeLaneDeadZone = 50f;
    /// <summary>
    /// Minimum DragMagnitude for ProcessChangeLaneSwipes to evaluate a finished touch, half the 200
    /// that ProcessSwipes needs.
    /// </summary>
    private static float laneSwipeMinimumMagnitude = 100f;
    /// <summary>
    /// Capacity of each TouchCache sample queue. ApplyRotationGesture dequeues before enqueueing
    /// once this many are held, so RepositionAnchor averages at most three points.
    /// </summary>
    private static int maxTouchSamples = 3;
    /// <summary>
    /// Degrees the latest movement must turn away from the direction to the anchor before a flip is
    /// reported.
    /// </summary>
    private static float rotAngleMinimum = 5f;
    /// <summary>
    /// Pixels of frame-to-frame movement needed to start a rotation. It is compared squared, so 5
    /// means a squared step length above 25.
    /// </summary>
    private static float rotGestureWidth = 5f;
    /// <summary>
    /// DragMagnitude a touch must exceed when it ends for ProcessSwipes to classify it.
    /// </summary>
    private static float swipeMinimumMagnitude = 200f;

    // Rects
    private static Rect changeLanesRect;
    /// <summary>
    /// Set by SwitchedInputSwipes. When true, UpdateChangeLanes measures lane swipes on the x axis
    /// instead of y.
    /// </summary>
    private static bool invertSwipeDirection;

    // Misc
    private static ProfileManager profileManager;
    /// <summary>
    /// Trail handle from BeginTrail for the left slot, passed back to UpdateTrailPosition and
    /// StopTrail for that finger.
    /// </summary>
    private int idTouchTrailLeft;
    /// <summary>
    /// Same handle for the right slot.
    /// </summary>
    private int idTouchTrailRight;
    private float itemActivatedTime;
    private bool rotating;
    private int rotationGestureStationaryCount;
    private ITouchTrail touchTrail;
    private TrackController trackController;
    private int trickTypeCounter;
    private bool validSwipeGesture;
    private bool enableTouch;

    /// <summary>
    /// Fraction of screen height that Awake turns into changeLaneDeadZone.
    /// </summary>
    [SerializeField] private float swipeDeadZoneRate = .1f;

    #endregion

    #region Properties

    // Instance

    public static TutorialInputSimulator Instance { get { return instance; } }

    // Current step

    public static TutorialDemoIntegration.TutorialStep CurrentStep { get; set; }

    public TrackController TrackController
    {
        get
        {
            // Re-resolves whenever the cached controller is null or disposed. It returns null when
            // none can be resolved or the resolved one is already disposed, so callers must
            // null-check.
            if (trackController == null || (trackController != null && trackController.IsDisposed))
            {
                if (C2gs.CanResolve<TrackController>())
                {
                    trackController = C2gs.Resolve<TrackController>();
                    if (trackController != null && trackController.IsDisposed)
                    {
                        trackController = null;
                    }
                }
                else
                {
                    trackController = null;
                }
            }
            return trackController;
        }
    }

    // Touch Trail
    public ITouchTrail TouchTrail
    {
        get
        {
            // Same lazy re-resolution as TrackController. DetectTouch checks for null before every
            // trail call, so touch tracking still works with no trail registered.
            if (touchTrail == null || (touchTrail != null && touchTrail.IsDisposed))
            {
                if (C2gs.CanResolve<ITouchTrail>())
                {
                    touchTrail = C2gs.Resolve<ITouchTrail>();
                    if (touchTrail != null && touchTrail.IsDisposed)
                    {
                        touchTrail = null;
                    }
                }
                else
                {
                    touchTrail = null;
                }
            }
            return touchTrail;
        }
    }


    // Profile manager
    protected static ProfileManager ProfileManager
    {
        get
        {
            // Resolved once and cached with no disposal check, and null while nothing is
            // registered. OnDestroy clears the cache so a later instance resolves again.
            if (profileManager == null && C2gs.CanResolve<ProfileManager>())
            {
                profileManager = C2gs.Resolve<ProfileManager>();
            }
            return profileManager;
        }
    }

    // Rot gesture width
    protected static float RotGestureWidth { get { return rotGestureWidth; } set { rotGestureWidth = value; } }

    // Auto accelerate
    protected bool AutoAccelerate
    {
        get
        {
            // False whenever the profile manager or current profile is missing, which makes Update
            // fall back to ProcessAccelerate on the right touch.
            return (ProfileManager != null
                    && ProfileManager.CurrentPlayerProfile != null
                    && ProfileManager.CurrentPlayerProfile.Settings.AutoAccelerate);
        }
    }

    // Left touch
    protected TouchCache LeftTouch { get; set; }

    // Right touch
    protected TouchCache RightTouch { get; set; }

    #endregion

    #region Methods

    // Public methods

    public void ActivateOvertake()
    {
        // Publishes straight to the event aggregator and does not pass through onInputComplete.
        C2gs.EventAggregator.GetEvent<OvertakeEvent>().Publish();
    }

    public void ChangeLanesDown()
    {
        // Forwards to TouchInput with no tutorial step check.
        TouchInput.ChangeLanesDown();
    }

    public void ChangeLanesUp()
    {
        TouchInput.ChangeLanesUp();
    }

    public void ToggleGamePause(bool val, bool overrideEnable = false)
    {
        // Both the component's enabled flag and enableTouch follow val, or both become false with
        // overrideEnable. Update does nothing unless both are true, so passing true pauses the
        // game and turns tutorial touch recognition on.
        enabled = overrideEnable ? false : val;
        enableTouch = overrideEnable ? false : val;

        if (val)
        {
            PauseGame.Pause();
        }
        else
        {
            PauseGame.Unpause();
            // Started before CancelAllInput runs. After ACTIVATE_ITEM_COOLDOWN it clears
            // enableTouch again and re-enables UnityTouchInputAdapter touch.
            StartCoroutine(RestoreInputCR());
            // Releases wheelie, flip and lane input and drops both tracked touches, so no gesture
            // carries over after unpausing.
            CancelAllInput();
        }
    }

    protected void CancelAllInput()
    {
        TouchInput.CancelWheelie();
        // DoFlipNone is called directly here, so the flip is released even if both touches were
        // rotating, which the End methods alone would not do.
        TouchInput.DoFlipNone();
        TouchInput.ChangeLanesNone();
        EndLeftTouch();
        EndRightTouch();
    }

    protected System.Collections.IEnumerator RestoreInputCR()
    {
        yield return new WaitForSeconds(ACTIVATE_ITEM_COOLDOWN);

        // Clearing enableTouch again after the wait keeps tutorial touch off even if it was turned
        // on during the delay.
        enableTouch = false;
        
        UnityTouchInputAdapter.enabledTouch = true;
    }

    // Protected static methods

    protected static void ApplyRotationGesture(TouchCache tcache)
    {
        // Flip gestures are only recognized during the Flips tutorial step; in any other step the
        // touch is ignored here.
        if (CurrentStep == TutorialDemoIntegration.TutorialStep.Flips)
        {
            Touch t = tcache.Value;

            if (t.phase == TouchPhase.Moved)
            {
                // Reset
                tcache.rotationGestureStationaryCount = 0;

                Vector2 newTouchPosition = t.position;

                // Movement since the previous Moved frame. previousTouch is only updated in this
                // branch, so Stationary frames do not shorten the next step.
                Vector2 movingVector = newTouchPosition - tcache.previousTouch;

                // The anchor is reset to the current point only when the queue is empty at this
                // moment, for example after the stationary branch below has cleared it.
                if (tcache.touchSamples.Count == 0)
                {
                    tcache.gestureAnchorPosition = newTouchPosition;
                }

                // Until a rotation starts, every Moved frame re-tests the latest step against
                // RotGestureWidth and clears the samples. A 4 px step gives 16, not above 25, so
                // Rotating stays false. Once Rotating is true this method never sets it back, so
                // it holds until the touch ends.
                if (tcache.Rotating == false)
                {
                    tcache.startVector = movingVector;
                    tcache.Rotating = tcache.startVector.sqrMagnitude > RotGestureWidth * RotGestureWidth;
                    tcache.prevAngleOffset = 0;
                    tcache.touchSamples.Clear();
                }

                // Keeps at most maxTouchSamples points by dropping the oldest first, so
                // RepositionAnchor averages only the latest three.
                if (tcache.touchSamples.Count >= maxTouchSamples)
                {
                    tcache.touchSamples.Dequeue();
                }

                tcache.touchSamples.Enqueue(newTouchPosition);

                // startVector is overwritten with the latest step, so the angle below compares the
                // current movement direction with the direction from the anchor to the finger.
                tcache.startVector = movingVector;

                Vector2 touchVector = newTouchPosition - tcache.gestureAnchorPosition;

                // The angle is unsigned, from 0 to 180 degrees. The z of the cross product, x1*y2
                // - y1*x2 with both vectors widened to z 0, gives the turn side. For example, a
                // step of (1,0) against an anchor offset of (0,1) gives 90 degrees and z = 1,
                // which reports FlipRight with code 0.
                float angleOffset = Vector2.Angle(tcache.startVector, touchVector);
                Vector3 cross = Vector3.Cross(tcache.startVector, touchVector);

                // Flips are reported on every Moved frame that passes this test, so subscribers
                // can receive the same flip several times during one gesture.
                if (angleOffset > rotAngleMinimum)
                {
                    if (cross.z > 0)
                    {
                        if (onInputComplete != null)
                        {
                            C2gs.Log(string.Format("[TutorialInput] Performing [{0}]", InputType.FlipRight));

                            onInputComplete(0, InputType.FlipRight);
                        }
                    }
                    else if (cross.z < 0)
                    {
                        angleOffset *= -1;

                        if (onInputComplete != null)
                        {
                            C2gs.Log(string.Format("[TutorialInput] Performing [{0}]", InputType.FlipLeft));

                            onInputComplete(1, InputType.FlipLeft);
                        }
                    }
                    else if (tcache.Rotating)
                    {
                        TouchInput.DoFlipNone();
                    }

                    // Stores the signed angle, negative for a left turn. It is only reset to zero
                    // while a rotation has not started.
                    tcache.prevAngleOffset = angleOffset;
                }

                tcache.previousTouch = newTouchPosition;
            }
            else if (t.phase == TouchPhase.Stationary)
            {
                // Clean bounce if they stop moving
                tcache.rotationGestureStationaryCount++;
                // More than five Stationary frames since the last Moved frame clear the samples,
                // so the next Moved frame re-anchors at the finger. Rotating itself is left as it
                // is.
                if (tcache.rotationGestureStationaryCount > 5)
                {
                    tcache.touchSamples.Clear();
                    if (tcache.Rotating)
                    {
                        TouchInput.DoFlipNone();
                    }
                }
            }
        }
    }

    protected static void ProcessChangeLaneSwipes(TouchCache t)
    {
        // Needs both the ChangeLanes step and a drag longer than laneSwipeMinimumMagnitude.
        // DetectTouch uses this as the on-release path for finished touches.
        if (CurrentStep == TutorialDemoIntegration.TutorialStep.ChangeLanes && t.DragMagnitude > laneSwipeMinimumMagnitude)
        {
            UpdateChangeLanes(t);
        }
    }

    protected static void ProcessSwipes(TouchCache t)
    {
        // Only the Stunts, Boost and Wheelies steps classify directional swipes here.
        if (CurrentStep == TutorialDemoIntegration.TutorialStep.Stunts || CurrentStep == TutorialDemoIntegration.TutorialStep.Boost || CurrentStep == TutorialDemoIntegration.TutorialStep.Wheelies)
        {
            Vector2 initialPressDelta = t.InitialPressDelta;

            float mag = initialPressDelta.magnitude;

            // Unit vector of the initial press delta as TouchCache reports it. Only its direction
            // is used below, while the length test uses DragMagnitude.
            Vector2 tcacheInitialPressDelta = t.InitialPressDelta / mag;

            if (t.DragMagnitude > swipeMinimumMagnitude)
            {
                // Every directional swipe reports action code 0.
                int idx = 0;

                InputType inputType = InputType.None;

                // Determining up/down/left/right can be deferred to a single float comparison owing to the thresholds on the x/y of the normalized swipe vector
                if (tcacheInitialPressDelta.x > -0.5f && tcacheInitialPressDelta.x < 0.5f)
                {
                    // note that up is measured on the y axis (-90, 90 from x axis)

                    if (tcacheInitialPressDelta.y > 0.5f && tcacheInitialPressDelta.y <= 1f)
                    {
                        // For a unit vector with |x| below 0.5, |y| is above about 0.87, so the
                        // sign of y alone decides. For example, a (100,400) delta normalizes to
                        // about (0.24,0.97) and is SwipeUp.
                        inputType = InputType.SwipeUp;
                    }
                    else
                    {
                        // Any other y in this band is at or below about -0.87, so the swipe is
                        // downward.
                        inputType = InputType.SwipeDown;
                    }
                }
                else if (tcacheInitialPressDelta.x <= -0.5f)
                {
                    // think of the way about the 180 degree axis to visualize this
                    inputType = InputType.SwipeLeft;
                }
                else
                {
                    // Here x is 0.5 or more. A (300,400) delta normalizes to (0.6,0.8) and is
                    // SwipeRight even though its y part is larger.
                    inputType = InputType.SwipeRight;
                }

                C2gs.Log(string.Format("[TutorialInput] Swipe vector: [{0},{1}]" , tcacheInitialPressDelta.x, tcacheInitialPressDelta.y));

                if (onInputComplete != null)
                {
                    C2gs.Log(string.Format("[TutorialInput] Performing [{0}]", inputType));

                    onInputComplete(idx, inputType);
                }

            }
        }
    }

    /// <summary>
    /// Chooses the axis from invertSwipeDirection. Then, unless the profile uses steering buttons,
    /// it turns the drag distance into lane reports. It runs every Update during ChangeLanes when
    /// analogControlMode is set, and once on release through ProcessChangeLaneSwipes.
    /// </summary>
    protected static void UpdateChangeLanes(TouchCache t)
    {
        if (invertSwipeDirection)
        {
            UpdateChangeLanesInverted(t);
        }
        else
        {
            // With no profile manager or profile, or with steering buttons on, nothing happens at
            // all, not even ChangeLanesNone.
            if (ProfileManager != null
            && ProfileManager.CurrentPlayerProfile != null && ProfileManager.CurrentPlayerProfile.Settings.UseSteeringButtons == false)
            {
                // Positive when the finger is now lower on screen than where it was pressed, since
                // Unity touch y grows upward.
                float dist = t.InitialPressPosition.y - t.Value.position.y;

                // Share of the initial press delta that is horizontal: 0 for a straight vertical
                // drag, 1 for a horizontal one.
                float normalizedSwipeX = Mathf.Abs(t.InitialPressDelta.x / t.InitialPressDelta.magnitude);

                // Began and Canceled phases match no case and do nothing.
                switch (t.Value.phase)
                {
                    case TouchPhase.Stationary:
                        // A resting finger inside the dead zone releases lane input; outside it,
                        // the previous lane input stays in place.
                        if (Mathf.Abs(dist) < changeLaneDeadZone)
                        {
                            TouchInput.ChangeLanesNone();
                        }

                        break;

                    case TouchPhase.Moved:
                        float analogMag = Mathf.Abs(dist) / 100f * 2f;

                        // Worked case on a 1080 px tall screen: the dead zone is 108. Pressing at
                        // y 600 and dragging to y 450 gives dist 150. With an initial delta of x
                        // 20 and length about 151, the horizontal share is about 0.13, so
                        // SwipeRight with code 1 is reported. The report repeats on each Moved
                        // frame while the finger stays beyond the dead zone.
                        if (Mathf.Abs(dist) > changeLaneDeadZone)
                        {
                            if ((t.Value.position.y < t.InitialPressPosition.y) && normalizedSwipeX < SWIPE_X_DEADZONE)
                            {
                                if (onInputComplete != null)
                                {
                                    C2gs.Log(string.Format("[TutorialInput] Performing [{0}]", InputType.SwipeRight));

                                    onInputComplete(1, InputType.SwipeRight);
                                }
                            }
                            else
                            {
                                // Drags with a horizontal share of 0.6 or more fail both tests and
                                // report nothing, without releasing lane input.
                                if ((t.Value.position.y > t.InitialPressPosition.y) && normalizedSwipeX < SWIPE_X_DEADZONE)
                                {
                                    if (onInputComplete != null)
                                    {
                                        C2gs.Log(string.Format("[TutorialInput] Performing [{0}]", InputType.SwipeLeft));

                                        onInputComplete(0, InputType.SwipeLeft);
                                    }
                                }
                            }
                        }
                        else
                        {
                            TouchInput.ChangeLanesNone();
                        }

                        break;
                    case TouchPhase.Ended:

                        // Ended is only acted on when analogControlMode is false. That flag starts
                        // true, so by default a release changes nothing here. This branch skips
                        // the horizontal-share test.
                        if (analogControlMode == false)
                        {
                            float analogDist = t.InitialPressPosition.y - t.Value.position.y;

                            if (Mathf.Abs(dist) > changeLaneDeadZone)
                            {
                                if (t.Value.position.y < t.InitialPressPosition.y)
                                {
                                    if (onInputComplete != null)
                                    {
                                        C2gs.Log(string.Format("[TutorialInput] Performing [{0}]", InputType.SwipeRight));

                                        onInputComplete(1, InputType.SwipeRight);
                                    }
                                }
                                else
                                {
                                    if (t.Value.position.y > t.InitialPressPosition.y)
                                    {
                                        if (onInputComplete != null)
                                        {
                                            C2gs.Log(string.Format("[TutorialInput] Performing [{0}]", InputType.SwipeLeft));

                                            onInputComplete(0, InputType.SwipeLeft);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                TouchInput.ChangeLanesNone();
                            }
                        }

                        break;
                }
            }
        }
    }

    protected static void UpdateChangeLanesInverted(TouchCache t)
    {
        // Mirror of UpdateChangeLanes on the x axis. dist is positive when the finger moved left;
        // a left move reports SwipeLeft with code 0 and a right move SwipeRight with code 1.
        // SWIPE_Y_DEADZONE limits how vertical the initial press delta may be.
        if (ProfileManager != null
            && ProfileManager.CurrentPlayerProfile != null && ProfileManager.CurrentPlayerProfile.Settings.UseSteeringButtons == false)
        {

            float dist = t.InitialPressPosition.x - t.Value.position.x;

            float normalizedSwipeY = Mathf.Abs(t.InitialPressDelta.y / t.InitialPressDelta.magnitude);

            switch (t.Value.phase)
            {
                case TouchPhase.Stationary:
                    if (Mathf.Abs(dist) < changeLaneDeadZone)
                    {
                        TouchInput.ChangeLanesNone();
                    }

                    break;

                case TouchPhase.Moved:
                    float analogMag = Mathf.Abs(dist) / 100f * 2f;

                    if (Mathf.Abs(dist) > changeLaneDeadZone)
                    {
                        if ((t.Value.position.x < t.InitialPressPosition.x) && normalizedSwipeY < SWIPE_Y_DEADZONE)
                        {
                            if (onInputComplete != null)
                            {
                                C2gs.Log(string.Format("[TutorialInput] Performing [{0}]", InputType.SwipeLeft));

                                onInputComplete(0, InputType.SwipeLeft);
                            }
                        }
                        else
                        {
                            if ((t.Value.position.x > t.InitialPressPosition.x) && normalizedSwipeY < SWIPE_Y_DEADZONE)
                            {
                                if (onInputComplete != null)
                                {
                                    C2gs.Log(string.Format("[TutorialInput] Performing [{0}]", InputType.SwipeRight));

                                    onInputComplete(1, InputType.SwipeRight);
                                }
                            }
                        }
                    }
                    else
                    {
                        TouchInput.ChangeLanesNone();
                    }

                    break;
                case TouchPhase.Ended:

                    // As in UpdateChangeLanes, a release is only handled when analogControlMode is
                    // false, and without the vertical-share test.
                    if (analogControlMode == false)
                    {
                        float analogDist = t.InitialPressPosition.x - t.Value.position.x;

                        if (Mathf.Abs(dist) > changeLaneDeadZone)
                        {
                            if (t.Value.position.x < t.InitialPressPosition.x)
                            {
                                if (onInputComplete != null)
                                {
                                    C2gs.Log(string.Format("[TutorialInput] Performing [{0}]", InputType.SwipeLeft));

                                    onInputComplete(0, InputType.SwipeLeft);
                                }
                            }
                            else
                            {
                                if (t.Value.position.x > t.InitialPressPosition.x)
                                {
                                    if (onInputComplete != null)
                                    {
                                        C2gs.Log(string.Format("[TutorialInput] Performing [{0}]", InputType.SwipeRight));

                                        onInputComplete(1, InputType.SwipeRight);
                                    }
                                }
                            }
                        }
                        else
                        {
                            TouchInput.ChangeLanesNone();
                        }
                    }

                    break;
            }
        }
    }

    // Protected Instance Methods

    protected virtual void Awake()
    {
        float screenW = Screen.width;
        float screenH = Screen.height;

        // Touches that begin in the left third of the screen, at any height, become LeftTouch in
        // DetectTouch; all others become RightTouch.
        changeLanesRect = new Rect(0, 0, screenW / 3f, screenH);
        // Replaces the default dead zone with a share of the screen height, so lane swipes scale
        // with resolution. Screen size is read only here.
        changeLaneDeadZone = screenH * swipeDeadZoneRate;
        Input.multiTouchEnabled = true;

        LeftTouch = null;
        RightTouch = null;

        // Paired with the Unsubscribe in OnDestroy. The handler updates the static
        // invertSwipeDirection.
        C2gs.EventAggregator.GetEvent<SwitchInputSwipesEvent>().Subscribe(SwitchedInputSwipes);

        enableTouch = false;

        // instance is static, so the last Awake wins when more than one simulator exists.
        // OnDestroy sets it back to null.
        instance = this;
    }

    /// <summary>
    /// The first pass claims new Began touches into empty slots, at most one per slot per frame.
    /// The second pass updates tracked touches by fingerId and ends them on Ended or Canceled. A
    /// slot filled in the first pass is marked handled, so its touch is not updated again until the
    /// next frame.
    /// </summary>
    protected void DetectTouch()
    {
        bool rightHandled = false;
        bool leftHandled = false;

        // check for touch to start with
        for (int i = 0; i < Input.touchCount && (!rightHandled || !leftHandled) && ((RightTouch == null || LeftTouch == null)); i++)
        {
            Touch t = Input.GetTouch(i);
            if (t.phase == TouchPhase.Began)
            {
                if (changeLanesRect.Contains(t.position))
                {
                    if (LeftTouch == null && !leftHandled)
                    {
                        leftHandled = true;
                        LeftTouch = new TouchCache(maxTouchSamples);
                        LeftTouch.SetTouch(t);

                        if (Input.touchPressureSupported)
                        {
                            LeftTouch.MaxPressureApplied = t.pressure;
                        }


                        // Any new touch restarts a 0.5 s window. Once SwipeGestureTimeout runs,
                        // touches that end later are dropped without swipe or lane processing. The
                        // flag is shared, so a second finger starting also refreshes the window
                        // for the first.
                        validSwipeGesture = true;
                        CancelInvoke("SwipeGestureTimeout");
                        Invoke("SwipeGestureTimeout", .5f);

                        // The left trail only runs when the profile does not use steering buttons;
                        // the same test guards its update and stop below.
                        if (TouchTrail != null && ProfileManager != null && ProfileManager.CurrentPlayerProfile != null && ProfileManager.CurrentPlayerProfile.Settings.UseSteeringButtons == false)
                        {
                            idTouchTrailLeft = TouchTrail.BeginTrail();
                        }
                    }
                }
                else
                {
                    if (RightTouch == null && !rightHandled)
                    {
                        rightHandled = true;
                        RightTouch = new TouchCache(maxTouchSamples);
                        RightTouch.SetTouch(t);

                        if (Input.touchPressureSupported)
                        {
                            RightTouch.MaxPressureApplied = t.pressure;
                        }


                        validSwipeGesture = true;
                        CancelInvoke("SwipeGestureTimeout");
                        Invoke("SwipeGestureTimeout", .5f);

                        // The right-side trail starts whenever a TouchTrail is available, whatever
                        // the steering setting.
                        if (TouchTrail != null)
                        {
                            idTouchTrailRight = TouchTrail.BeginTrail();
                        }
                    }
                }
            }
        }

        // handle movement
        for (int i = 0; i < Input.touchCount && (!rightHandled || !leftHandled) && ((RightTouch != null || LeftTouch != null)); i++)
        {
            Touch t = Input.GetTouch(i);
            if (RightTouch != null && RightTouch.Id == t.fingerId && !rightHandled)
            {
                rightHandled = true;
                switch (t.phase)
                {
                    case TouchPhase.Ended:
                    case TouchPhase.Canceled:
                        if (validSwipeGesture)
                        {
                            // The final touch state is stored before processing, so the swipe
                            // tests see the release position.
                            RightTouch.SetTouch(t);
                            // The right touch is tested for directional swipes before lane swipes;
                            // the left touch below uses the opposite order.
                            ProcessSwipes(RightTouch);
                            ProcessChangeLaneSwipes(RightTouch);
                        }
                        // The touch is dropped even when the swipe window has already passed.
                        EndRightTouch();

                        if (TouchTrail != null)
                        {
                            TouchTrail.StopTrail(idTouchTrailRight);
                        }

                        break;
                    default:
                        RightTouch.SetTouch(t);

                        if (Input.touchPressureSupported)
                        {
                            // Keeps the highest pressure seen during the touch, on devices that
                            // report pressure.
                            RightTouch.MaxPressureApplied = Mathf.Max(t.pressure, RightTouch.MaxPressureApplied);
                        }

                        if (TouchTrail != null)
                        {
                            TouchTrail.UpdateTrailPosition(idTouchTrailRight, t.position);
                        }

                        break;
                }
            }
            if (LeftTouch != null && LeftTouch.Id == t.fingerId && !leftHandled)
            {
                leftHandled = true;
                switch (t.phase)
                {
                    case TouchPhase.Ended:
                    case TouchPhase.Canceled:
                        if (validSwipeGesture)
                        {
                            LeftTouch.SetTouch(t);
                            ProcessChangeLaneSwipes(LeftTouch);
                            ProcessSwipes(LeftTouch);
                        }
                        EndLeftTouch();

                        if (TouchTrail != null && ProfileManager != null && ProfileManager.CurrentPlayerProfile != null && ProfileManager.CurrentPlayerProfile.Settings.UseSteeringButtons == false)
                        {
                            TouchTrail.StopTrail(idTouchTrailLeft);
                        }

                        break;
                    default:
                        LeftTouch.SetTouch(t);

                        if (Input.touchPressureSupported)
                        {
                            LeftTouch.MaxPressureApplied = Mathf.Max(t.pressure, LeftTouch.MaxPressureApplied);
                        }

                        if (TouchTrail != null && ProfileManager != null && ProfileManager.CurrentPlayerProfile != null && ProfileManager.CurrentPlayerProfile.Settings.UseSteeringButtons == false)
                        {
                            TouchTrail.UpdateTrailPosition(idTouchTrailLeft, t.position);
                        }

                        break;
                }
            }
        }
    }

    /// <summary>
    /// Releases the flip only when the other slot is empty or not rotating, so lifting one of two
    /// rotating fingers keeps the flip going. The slot is cleared either way.
    /// </summary>
    protected void EndLeftTouch()
    {
        if (LeftTouch != null && LeftTouch.Rotating)
        {
            if (RightTouch == null || (RightTouch != null && !RightTouch.Rotating))
            {
                TouchInput.DoFlipNone();
            }
        }
        LeftTouch = null;
    }

    /// <summary>
    /// Same rule as EndLeftTouch with the slots swapped.
    /// </summary>
    protected void EndRightTouch()
    {
        if (RightTouch != null && RightTouch.Rotating)
        {
            if (LeftTouch == null || (LeftTouch != null && !LeftTouch.Rotating))
            {
                TouchInput.DoFlipNone();
            }
        }
        RightTouch = null;
    }

    /// <summary>
    /// The touch passed in drives the throttle. Null or a Began, Ended or Canceled phase
    /// decelerates, while Moved or Stationary accelerates, so a fresh touch only accelerates from
    /// its next frame.
    /// </summary>
    protected void ProcessAccelerate(TouchCache t)
    {
        if (t == null)
        {
            // Not touching screen, de-accelerate
            TouchInput.Deaccelerate();
        }
        else
        {
            switch (t.Value.phase)
            {
                case TouchPhase.Moved:
                case TouchPhase.Stationary:

                    TouchInput.Accelerate();
                    break;

                default:
                    TouchInput.Deaccelerate();
                    break;
            }
        }
    }
    protected virtual void Start()
    {
        // RepositionAnchor runs every 0.2 s, starting 0.1 s after start. The component is then
        // disabled, so Update stays idle until ToggleGamePause turns it on.
        InvokeRepeating("RepositionAnchor", .1f, .2f);
        enabled = false;
    }

    protected virtual void Update()
    {
        // enableTouch must be set as well as enabled. Awake, ToggleGamePause and RestoreInputCR
        // are where it changes.
        if (enableTouch)
        {
            bool proceed = true;

            DetectTouch();

            if (AutoAccelerate)
            {
                // With auto accelerate on, the right touch is ignored for throttle.
                TouchInput.Accelerate();
            }
            else
            {
                ProcessAccelerate(RightTouch);
            }

            // Tilt steering runs every active frame regardless of CurrentStep.
            ApplyManualSteering();

            if (proceed)
            {
                // Analog lane tracking: during the ChangeLanes step, both tracked touches feed
                // UpdateChangeLanes every frame.
                if (analogControlMode && CurrentStep == TutorialDemoIntegration.TutorialStep.ChangeLanes)
                {
                    if (LeftTouch != null)
                    {
                        UpdateChangeLanes(LeftTouch);
                    }

                    if (RightTouch != null)
                    {
                        UpdateChangeLanes(RightTouch);
                    }
                }
                
                // Each touch drives rotation only while the other is not rotating, so once one
                // finger starts a rotation the other is ignored. If both are marked rotating,
                // neither is processed.
                if (RightTouch != null && (LeftTouch == null || (LeftTouch != null && !LeftTouch.Rotating)))
                {
                    ApplyRotationGesture(RightTouch);
                }
                
                if (LeftTouch != null && (RightTouch == null || (RightTouch != null && !RightTouch.Rotating)))
                {
                    ApplyRotationGesture(LeftTouch);
                }
            }
        }
    }

    private void OnDestroy()
    {
        // Stops a pending RestoreInputCR. The statics are cleared so a later instance resolves its
        // own profile manager.
        StopAllCoroutines();
        profileManager = null;
        instance = null;

        C2gs.EventAggregator.GetEvent<SwitchInputSwipesEvent>().Unsubscribe(SwitchedInputSwipes);
    }

    // Private methods

    private void RepositionAnchor()
    {
        // Every 0.2 s the rotation anchor moves to the mean of the latest samples. For example,
        // samples (0,0), (30,0) and (30,30) give (20,10).
        if (LeftTouch != null && LeftTouch.touchSamples.Count > 0)
        {
            Vector2 averagePosition = Vector2.zero;
            foreach (Vector2 v in LeftTouch.touchSamples)
            {
                averagePosition += v;
            }
            averagePosition /= LeftTouch.touchSamples.Count;
            LeftTouch.gestureAnchorPosition = averagePosition;
        }

        if (RightTouch != null && RightTouch.touchSamples.Count > 0)
        {
            Vector2 averagePosition = Vector2.zero;
            foreach (Vector2 v in RightTouch.touchSamples)
            {
                averagePosition += v;
            }
            averagePosition /= RightTouch.touchSamples.Count;
            RightTouch.gestureAnchorPosition = averagePosition;
        }
    }

    private void SwipeGestureTimeout()
    {
        // Invoked 0.5 s after the latest touch began; after that, touches that end are not
        // processed as swipes.
        validSwipeGesture = false;
    }

    private void SwitchedInputSwipes(bool invertDirection)
    {
        // This fires in the default track when the player switches input method
        // this delegate listens and updates the swipe direction
        invertSwipeDirection = invertDirection;
    }

    private void ApplyManualSteering()
    {
        // Passes the device's raw tilt along x to TouchInput on every active frame.
        TouchInput.ApplyManualSteering(Input.acceleration.x);
    }
    #endregion
}
