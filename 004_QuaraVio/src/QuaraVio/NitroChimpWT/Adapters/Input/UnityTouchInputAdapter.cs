/*
 * Turns Unity touch, pressure and tilt input into driving commands on TouchInput every frame.
 * Awake splits the screen into a left third, whose new touches become LeftTouch, and the
 * remainder, whose new touches become RightTouch; each slot holds at most one TouchCache. Update
 * calls DetectTouch to start, refresh or end those caches, then drives acceleration, accelerometer
 * steering, lane changes and flip gestures from them. A touch that ends less than half a second
 * after the latest touch start is also read as a stunt swipe or lane swipe. A repeating
 * RepositionAnchor call averages recent samples into the anchor that flip detection measures
 * against.
 */
namespace QuaraVio.NitroChimpWT.Adapters.Input
{
	using System;
	using System.Linq;
	using System.Runtime;

	using UnityEngine;


	using QuaraVio.ActionProcessing;
	using QuaraVio.Core;
	using QuaraVio.Core.SubActions;
	using QuaraVio.NitroChimpWTCore.Events;
	using NitroChimpWTCore.Controllers;
	using NitroChimpWTCore.GameInput;
	using NitroChimpWTCore.Interfaces;


	public class UnityTouchInputAdapter : MonoBehaviour
	{
		public static bool enabledTouch = true;

		[SerializeField]
		private float swipeDeadZoneRate = 0.03f;

		/// <summary>
		/// Minimum seconds between two item activations, checked against Time.time in ActivateItem.
		/// </summary>
		private const float ACTIVATE_ITEM_COOLDOWN = 0.3f;

		/// <summary>
		/// Largest share of a swipe's length that may be horizontal for a vertical lane change to
		/// count; a press delta of (30, 80) gives 30/85.4 ≈ 0.35, which passes.
		/// </summary>
		private const float SWIPE_X_DEADZONE = 0.6f;

		private const float SWIPE_Y_DEADZONE = 0.6f;

		/// <summary>
		/// When true, lane changes are read continuously in Update and the Ended branches of the
		/// lane-change methods do nothing; when false, the result is decided only when the finger
		/// lifts.
		/// </summary>
		private static bool analogControlMode = true;
													 
		/// <summary>
		/// Pixel distance along the lane axis a finger must travel from its press point before a
		/// lane step is sent; Awake replaces this default with a value derived from the screen
		/// height.
		/// </summary>
		private static float changeLaneDeadZone = 50.0f;

		/// <summary>
		/// Left third of the screen in touch coordinates; a touch that begins inside it is assigned
		/// to LeftTouch.
		/// </summary>
		private static Rect changeLanesRect;

		/// <summary>
		/// A finished touch must have a DragMagnitude above this before its release is treated as a
		/// lane swipe.
		/// </summary>
		private static float laneSwipeMinimumMagnitude = 80.0f;

		/// <summary>
		/// Capacity of each TouchCache sample queue; ApplyRotationGesture dequeues the oldest
		/// sample once this count is reached.
		/// </summary>
		private static int maxTouchSamples = 3;

		/// <summary>
		/// Static, so a SwitchInputSwipesEvent received by any instance switches lane changes to
		/// the horizontal axis for all of them.
		/// </summary>
		private static bool invertSwipeDirection;

		/// <summary>
		/// Angle in degrees between the latest movement and the offset from the anchor that must be
		/// exceeded before a flip is sent.
		/// </summary>
		private static float rotAngleMinimum = 5.0f;

		/// <summary>
		/// Movement length in pixels a single frame must exceed to start a rotation; it is compared
		/// squared, so 5 becomes 25.
		/// </summary>
		private static float rotGestureWidth = 5.0f;

		/// <summary>
		/// A finished touch needs a DragMagnitude above this before its release is sent as a stunt.
		/// </summary>
		private static float swipeMinimumMagnitude = 100.0f;

		/// <summary>
		/// Cached once resolved and not rechecked afterwards; OnDestroy clears it so that a later
		/// instance resolves it again.
		/// </summary>
		private static ProfileManager profileManager;

		/// <summary>
		/// Identifier returned by BeginTrail, passed back to UpdateTrailPosition and StopTrail for
		/// the left-hand touch.
		/// </summary>
		private int idTouchTrailLeft;

		private int idTouchTrailRight;

		/// <summary>
		/// Time.time of the last accepted item activation, used for the cooldown.
		/// </summary>
		private float itemActivatedTime;

		private bool rotating;

		private int rotationGestureStationaryCount;

		private ITouchTrail touchTrail;

		private TrackController trackController;

		private int trickTypeCounter;

		/// <summary>
		/// Shared by both touches: set whenever any touch begins and cleared by SwipeGestureTimeout
		/// 0.5 seconds after the most recent start, so a release after that window sends no swipe.
		/// </summary>
		private bool validSwipeGesture;

		public ITouchTrail TouchTrail
		{
			get
			{
				// Resolves again whenever the cached trail is missing or has been disposed, and
				// returns null when none can be resolved or the resolved one is already disposed,
				// so callers must null-check.
				if (this.touchTrail == null || this.touchTrail != null && this.touchTrail.IsDisposed)
				{
					if (Quavarel.CanResolve<ITouchTrail>())
					{
						this.touchTrail = Quavarel.Resolve<ITouchTrail>();
						if (this.touchTrail != null && this.touchTrail.IsDisposed)
						{
							this.touchTrail = null;
						}
					}
					else
					{
						this.touchTrail = null;
					}
				}
				
				return this.touchTrail;
			}
		}

		public TrackController TrackController
		{
			get
			{
				// Uses the same re-resolve rule as TouchTrail: a disposed controller is never
				// returned.
				if (this.trackController == null || this.trackController != null && this.trackController.IsDisposed)
				{
					if (Quavarel.CanResolve<TrackController>())
					{
						this.trackController = Quavarel.Resolve<TrackController>();
						if (this.trackController != null && this.trackController.IsDisposed)
						{
							this.trackController = null;
						}
					}
					else
					{
						this.trackController = null;
					}
				}
				
				return this.trackController;
			}
		}

		protected static ProfileManager ProfileManager
		{
			get
			{
				if (profileManager == null &&  Quavarel.CanResolve<ProfileManager>())
				{
					profileManager = Quavarel.Resolve<ProfileManager>();
				}

				return profileManager;
			}
		}

		protected static float RotGestureWidth
		{
			get
			{
				return rotGestureWidth;
			}
			set
			{
				rotGestureWidth = value;
			}
		}

		protected bool AutoAccelerate
		{
			get
			{
				// Reads false whenever no profile manager or player profile is available.
				return ProfileManager != null && ProfileManager.CurrentPlayerProfile != null && ProfileManager.CurrentPlayerProfile.Settings.AutoAccelerate;
			}
		}
		
		protected TouchCache LeftTouch
		{
			get;
			set;
		}

		protected TouchCache RightTouch
		{
			get;
			set;
		}

		public void ActivateOvertake()
		{
			Quavarel.EventAggregator.GetEvent<OvertakeEvent>().Publish();
		}

		public void ChangeLanesDown()
		{
			TouchInput.ChangeLanesDown();
		}

		public void ChangeLanesUp()
		{
			TouchInput.ChangeLanesUp();
		}

		protected static void ApplyRotationGesture(TouchCache tcache)
		{
			// Touch is a struct, so the phase and position read below reflect the frame stored by
			// the last SetTouch.
			Touch touch = tcache.Value;
			
			if (touch.phase == TouchPhase.Moved)
			{
				tcache.rotationGestureStationaryCount = 0;
				Vector2 newTouchPos = touch.position;
				// Movement since the previous Moved frame, not since the press.
				Vector2 currentSwipe = newTouchPos - tcache.previousTouch;
	
				if (tcache.touchSamples.Count == 0)
				{
					// With no samples yet, the current position becomes the anchor;
					// RepositionAnchor later moves it to the average of the queued samples.
					tcache.gestureAnchorPosition = newTouchPos;
				}
				
				if (!tcache.Rotating)
				{
					tcache.startVector = currentSwipe;
					// A rotation starts only when one frame's movement is longer than
					// RotGestureWidth; samples from before that point are discarded.
					tcache.Rotating = tcache.startVector.sqrMagnitude > RotGestureWidth * RotGestureWidth;
					tcache.prevAngleOffset = 0;
					tcache.touchSamples.Clear();
				}
			
				if (tcache.touchSamples.Count >= maxTouchSamples)
				{
					tcache.touchSamples.Dequeue();
				}

				tcache.touchSamples.Enqueue(newTouchPos);
	
				tcache.startVector = currentSwipe;
				Vector2 newTouchPosDelta = newTouchPos - tcache.gestureAnchorPosition;
	
				// The flip direction comes from the z of the cross product of two planar vectors,
				// x1*y2 - y1*x2: positive sends a front flip, negative a back flip. With movement
				// (0, 10) and anchor offset (-10, 10), the angle is 45 degrees and z is 100, so it
				// is a front flip.
				float angle = Vector2.Angle(tcache.startVector, newTouchPosDelta);
				Vector3 cross = Vector3.Cross(tcache.startVector, newTouchPosDelta);
	
				if (angle > rotAngleMinimum)
				{
					if (cross.z > 0)
					{
						TouchInput.DoFrontFlip();
					}
					else if (cross.z < 0)
					{
						angle = -angle;
						TouchInput.DoBackFlip();
					}
					else if (tcache.Rotating)
					{
						TouchInput.DoFlipNone();
					}

					tcache.prevAngleOffset = angle;
				}
	
				tcache.previousTouch = newTouchPos;
			}
			else if (touch.phase == TouchPhase.Stationary)
			{
				// Counts consecutive stationary frames; after more than five the samples are
				// cleared and an active rotation is told to stop flipping.
				tcache.rotationGestureStationaryCount++;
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

		protected static void ProcessChangeLaneSwipes(TouchCache t)
		{
			// Called only when a touch is released inside the swipe window.
			if (t.DragMagnitude > laneSwipeMinimumMagnitude)
			{
				UpdateChangeLanes(t);
			}
		}

		protected static void ProcessSwipes(TouchCache t)
		{
			float mag;
			// The direction is the press delta divided by its own length; the same length is
			// passed to DoStunt as the swipe strength.
			Vector2 direction = t.InitialPressDelta;
			mag = direction.magnitude;
			Vector2 normalized = (t.InitialPressDelta / mag);
			
			if (t.DragMagnitude > swipeMinimumMagnitude)
			{
				TouchInput.DoStunt(normalized, mag, t.MaxPressureApplied);
			}
		}
		
		protected static void UpdateChangeLanes(TouchCache t)
		{
			// When inversion is active, the horizontal version replaces the vertical one entirely.
			if (invertSwipeDirection)
			{
				UpdateChangeLanesInverted(t);
				return;
			}

			// Lane gestures are ignored while the player profile uses steering buttons, and also
			// when no profile is available.
			if (ProfileManager != null && ProfileManager.CurrentPlayerProfile != null && !ProfileManager.CurrentPlayerProfile.Settings.UseSteeringButtons)
			{
				// Signed vertical distance in pixels from the press point. For example, pressing
				// at y 500 and moving to y 420 gives 80; with a 32.4 dead zone and a mostly
				// vertical swipe, a down step is sent.
				float normalizedYDeltaPos = t.InitialPressPosition.y - t.Value.position.y;
				float normalizedSwipeX = Mathf.Abs(t.InitialPressDelta.x / t.InitialPressDelta.magnitude);

				switch (t.Value.phase)
				{
					case TouchPhase.Stationary:
						// A finger resting near its press point cancels any pending lane change; a
						// finger resting farther away leaves the last step in place.
						if (Mathf.Abs(normalizedYDeltaPos) < changeLaneDeadZone)
						{
							TouchInput.ChangeLanesNone();
						}

						break;
					case TouchPhase.Moved:
						if (Mathf.Abs(normalizedYDeltaPos) > changeLaneDeadZone)
						{
							if (t.Value.position.y < t.InitialPressPosition.y && normalizedSwipeX < SWIPE_X_DEADZONE)
							{
								TouchInput.ChangeLanesDownStep();
							}
							else if (t.Value.position.y > t.InitialPressPosition.y && normalizedSwipeX < SWIPE_X_DEADZONE)
							{
								TouchInput.ChangeLanesUpStep();
							}
						}
						else
						{
							TouchInput.ChangeLanesNone();
						}

						break;
					case TouchPhase.Ended:
						// On release the horizontal share is not checked, so any release far
						// enough vertically from the press point steps a lane.
						if (!analogControlMode)
						{
							if (Mathf.Abs(normalizedYDeltaPos) > changeLaneDeadZone)
							{
								if (t.Value.position.y < t.InitialPressPosition.y)
								{
									TouchInput.ChangeLanesDownStep();
								}
								else if (t.Value.position.y > t.InitialPressPosition.y)
								{
									TouchInput.ChangeLanesUpStep();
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

		protected static void UpdateChangeLanesInverted(TouchCache t)
		{
			if (ProfileManager != null && ProfileManager.CurrentPlayerProfile != null && !ProfileManager.CurrentPlayerProfile.Settings.UseSteeringButtons)
			{
				// Mirrors UpdateChangeLanes on the X axis: moving left of the press point steps up
				// and moving right steps down, with SWIPE_Y_DEADZONE limiting the vertical share.
				float normalizedXDeltaPos = t.InitialPressPosition.x - t.Value.position.x;
				float normalizedSwipeY = Mathf.Abs(t.InitialPressDelta.y / t.InitialPressDelta.magnitude);

				switch (t.Value.phase)
				{
					case TouchPhase.Stationary:
						if (Mathf.Abs(normalizedXDeltaPos) < changeLaneDeadZone)
						{
							TouchInput.ChangeLanesNone();
						}

						break;
					case TouchPhase.Moved:
						if (Mathf.Abs(normalizedXDeltaPos) > changeLaneDeadZone)
						{
							if (t.Value.position.x < t.InitialPressPosition.x && normalizedSwipeY < SWIPE_Y_DEADZONE)
							{
								TouchInput.ChangeLanesUpStep();
							}
							else if (t.Value.position.x > t.InitialPressPosition.x && normalizedSwipeY < SWIPE_Y_DEADZONE)
							{
								TouchInput.ChangeLanesDownStep();
							}
						}
						else
						{
							TouchInput.ChangeLanesNone();
						}

						break;
					case TouchPhase.Ended:
						if (!analogControlMode)
						{
							if (Mathf.Abs(normalizedXDeltaPos) > changeLaneDeadZone)
							{
								if (t.Value.position.x < t.InitialPressPosition.x)
								{
									TouchInput.ChangeLanesUpStep();
								}
								else if (t.Value.position.x > t.InitialPressPosition.x)
								{
									TouchInput.ChangeLanesDownStep();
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

		protected virtual void Awake()
		{
			// The split rect and dead zone use the screen size at Awake, in the same pixel
			// coordinates as Touch.position.
			float worldWidth = Screen.width;
			float worldHeight = Screen.height;

			changeLanesRect = new Rect(0.0f, 0.0f, worldWidth / 3.0f, worldHeight);
			changeLaneDeadZone = worldHeight * swipeDeadZoneRate;

			Input.multiTouchEnabled = true;
			this.LeftTouch = null;
			this.RightTouch = null;

			// Matched by the Unsubscribe in OnDestroy.
			Quavarel.EventAggregator.GetEvent<SwitchInputSwipesEvent>().Subscribe(this.SwitchedInputSwipes);
		}
		/// <summary>
		/// Runs in two passes. The first pass fills empty slots from touches in the Began phase;
		/// the second updates or ends the cached touches by fingerId. A touch claimed in the first
		/// pass sets its found flag, so it is not processed again in the second pass during the
		/// same frame.
		/// </summary>
		protected void DetectTouch()
		{
			bool rightTouchFound = false;
			bool leftTouchFound = false;

			for (int i = 0; i < Input.touchCount && (!rightTouchFound || !leftTouchFound) && (RightTouch == null || LeftTouch == null); i++)
			{
				Touch t = UnityEngine.Input.GetTouch(i);
				if (t.phase == TouchPhase.Began)
				{
					if (changeLanesRect.Contains(t.position))
					{
						if (LeftTouch == null && !leftTouchFound)
						{
							leftTouchFound = true;
							LeftTouch = new TouchCache(maxTouchSamples);
							LeftTouch.SetTouch(t);

							// On devices that don't support touch pressure we do not apply any pressure on the touch.
							if (Input.touchPressureSupported)
							{
								LeftTouch.MaxPressureApplied = t.pressure;
							}

							validSwipeGesture = true;
							this.CancelInvoke("SwipeGestureTimeout");
							// Restarts the 0.5-second window for both touches, since
							// validSwipeGesture is shared.
							this.Invoke("SwipeGestureTimeout", 0.5f);

							// create widget
							if (this.TouchTrail != null  && (ProfileManager == null || ProfileManager.CurrentPlayerProfile == null || !ProfileManager.CurrentPlayerProfile.Settings.UseSteeringButtons))
							{
								idTouchTrailLeft = this.TouchTrail.BeginTrail();
							}
						}
					}
					else if (RightTouch == null && !rightTouchFound)
					{
						rightTouchFound = true;
						RightTouch = new TouchCache(maxTouchSamples);
						RightTouch.SetTouch(t);

						// On devices that don't support touch pressure we do not apply any pressure on the touch.
						if (Input.touchPressureSupported)
						{
							RightTouch.MaxPressureApplied = t.pressure;
						}

						validSwipeGesture = true;
						this.CancelInvoke("SwipeGestureTimeout");
						this.Invoke("SwipeGestureTimeout", 0.5f);

						// create widget
						if (this.TouchTrail != null)
						{
							idTouchTrailRight = this.TouchTrail.BeginTrail();
						}
					}
				}
			}


			for (int i = 0; i < Input.touchCount && (!rightTouchFound || !leftTouchFound) && (RightTouch != null || LeftTouch != null); i++)
			{
				Touch t = UnityEngine.Input.GetTouch(i);
				if (RightTouch != null && RightTouch.Id == t.fingerId && !rightTouchFound) 
				{
					rightTouchFound = true;
					switch (t.phase)
					{
						case TouchPhase.Ended:
						case TouchPhase.Canceled:

							if (validSwipeGesture)
							{
								// The final frame is stored before swipe processing, so the drag
								// and press deltas include the release position.
								RightTouch.SetTouch(t);

								// For the right touch the stunt is checked before the lane swipe;
								// the left touch uses the reverse order.
								ProcessSwipes(RightTouch);

								ProcessChangeLaneSwipes(RightTouch);
							}

							EndRightTouch();

							// end trail
							if (this.TouchTrail != null)
							{
								this.TouchTrail.StopTrail(idTouchTrailRight);
							}

							break;
						default:
							{
								RightTouch.SetTouch(t);

								// On devices that don't support touch pressure we do not apply any pressure on the touch.
								if (Input.touchPressureSupported)
								{
									// Keeps the highest pressure seen during the touch, which is
									// later passed to DoStunt.
									RightTouch.MaxPressureApplied = Mathf.Max(t.pressure, RightTouch.MaxPressureApplied);
								}

								// update widget
								if (this.TouchTrail != null)
								{
									this.TouchTrail.UpdateTrailPosition(this.idTouchTrailRight, t.position);
								}
							}
							break;
					}
				}

				if (LeftTouch != null && LeftTouch.Id == t.fingerId && !leftTouchFound) 
				{
					leftTouchFound = true;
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

							// end trail
							if (this.TouchTrail != null && (ProfileManager == null || ProfileManager.CurrentPlayerProfile == null || ! ProfileManager.CurrentPlayerProfile.Settings.UseSteeringButtons))
							{
								this.TouchTrail.StopTrail(idTouchTrailLeft);
							}

							break;
						default:
							{
								LeftTouch.SetTouch(t);

								// On devices that don't support touch pressure we do not apply any pressure on the touch.
								if (Input.touchPressureSupported)
								{
									LeftTouch.MaxPressureApplied = Mathf.Max(t.pressure, LeftTouch.MaxPressureApplied);
								}

								// update widget
								if (this.TouchTrail != null && (ProfileManager == null || ProfileManager.CurrentPlayerProfile == null || !ProfileManager.CurrentPlayerProfile.Settings.UseSteeringButtons))
								{
									this.TouchTrail.UpdateTrailPosition(this.idTouchTrailLeft, t.position);
								}
							}
							break;
					}
				}
			}
		}

		protected void EndLeftTouch()
		{
			// Flipping is stopped only if the other touch is not rotating, so a flip held by the
			// other finger continues.
			if (this.LeftTouch != null && this.LeftTouch.Rotating)
			{
				if (this.RightTouch == null || (this.RightTouch != null && !RightTouch.Rotating))
				{
					TouchInput.DoFlipNone();
				}
			}

			this.LeftTouch = null;
		}

		protected void EndRightTouch()
		{
			if (this.RightTouch != null && this.RightTouch.Rotating)
			{
				if (this.LeftTouch == null || (this.LeftTouch != null && !LeftTouch.Rotating))
				{
					TouchInput.DoFlipNone();
				}
			}

			this.RightTouch = null;
		}

		/// <summary>
		/// A null cache, which is the case right after DetectTouch ends the right touch, also
		/// decelerates, as do the Began, Ended and Canceled phases.
		/// </summary>
		protected void ProcessAccelerate(TouchCache t)
		{
			if (t == null)
			{
				TouchInput.Deaccelerate();
				return;
			}

			Touch touch = t.Value;
			
			if (touch.phase == TouchPhase.Stationary || touch.phase == TouchPhase.Moved)
			{
				TouchInput.Accelerate();
			}
			else
			{
				TouchInput.Deaccelerate();
			}
		}

		protected virtual void Start()
		{
			// Reaverages the gesture anchors every 0.2 seconds, starting after 0.1 seconds.
			this.InvokeRepeating("RepositionAnchor", 0.1f, 0.2f);
		}

		protected virtual void Update()
		{
			if (enabledTouch)
            {
                bool showWidget = true;

                // Touches must be detected first, since every step below reads the caches this
                // call creates, updates or clears.
                DetectTouch();

                if (AutoAccelerate)
                {
                    // With auto-accelerate on, the right touch no longer controls speed, though it
                    // still drives lane changes and flips.
                    TouchInput.Accelerate();
                }
                else
                {
                    ProcessAccelerate(this.RightTouch);
                }

                ApplyManualSteering();

                if (showWidget)
                {
                    if (analogControlMode && this.LeftTouch != null)
                    {
                        UpdateChangeLanes(this.LeftTouch);
                    }

                    if (analogControlMode && RightTouch != null)
                    {
                        UpdateChangeLanes(this.RightTouch);
                    }

                    if (this.RightTouch != null)
                    {
                        // Only one touch feeds the rotation gesture while the other is rotating;
                        // the right touch is checked first, so its rotation can block the left
                        // touch in the same frame.
                        if (this.LeftTouch == null || (this.LeftTouch != null && !LeftTouch.Rotating))
                        {
                            ApplyRotationGesture(this.RightTouch);
                        }
                    }
                    
                    if (this.LeftTouch != null)
                    {
                        if (this.RightTouch == null || (this.RightTouch != null && !RightTouch.Rotating))
                        {
                            ApplyRotationGesture(this.LeftTouch);  
                        }
                    }
                    
                }
            }
		}

		private void ActivateItem()
		{
			// Ignored when no track controller or player vehicle is available, or when less than
			// 0.3 seconds have passed since the last accepted activation.
			if ((TrackController != null) && (TrackController.PlayerVehicle != null) && (Time.time - itemActivatedTime > ACTIVATE_ITEM_COOLDOWN))
			{
				TrackController.PlayerVehicle.ActionProcessor.ActionObjectEventAggregator.GetEvent<SubActionActivatedEvent>().Publish();
				this.itemActivatedTime = Time.time;
			}
		}

		private void OnDestroy()
		{
			this.StopAllCoroutines();
			profileManager = null;
			Quavarel.EventAggregator.GetEvent<SwitchInputSwipesEvent>().Unsubscribe(this.SwitchedInputSwipes);
		}

		private void RepositionAnchor()
		{
			// Replaces the anchor with the mean of the queued samples; for example, samples (0,0),
			// (10,0) and (20,30) give (10,10).
			if (this.LeftTouch != null && this.LeftTouch.touchSamples.Count > 0)
			{
				Vector2 gestureAnchorPos;
				gestureAnchorPos = new Vector2();
				
				foreach (Vector2 pos in this.LeftTouch.touchSamples)
				{
					gestureAnchorPos += pos;
				}
				
				gestureAnchorPos = gestureAnchorPos / this.LeftTouch.touchSamples.Count;
				
				this.LeftTouch.gestureAnchorPosition = gestureAnchorPos;
			}
			
			if (this.RightTouch != null && this.RightTouch.touchSamples.Count > 0)
			{
				Vector2 gestureAnchorPos;
				gestureAnchorPos = new Vector2();
				
				foreach (Vector2 pos in this.RightTouch.touchSamples)
				{
					gestureAnchorPos += pos;
				}
				
				gestureAnchorPos = gestureAnchorPos / this.RightTouch.touchSamples.Count;
				
				this.RightTouch.gestureAnchorPosition = gestureAnchorPos;
			}
		}

		private void SwipeGestureTimeout()
		{
			// Called through Invoke 0.5 seconds after the latest touch start; a touch released
			// afterwards skips swipe and lane-swipe processing.
			this.validSwipeGesture = false;
		}

		private void SwitchedInputSwipes(bool invertDirection)
		{
		  	invertSwipeDirection = invertDirection;
		}

		private void ApplyManualSteering()
		{
			// Passes the device's tilt along its x axis every frame, whether or not any touch is
			// active.
			TouchInput.ApplyManualSteering(Input.acceleration.x);
		}
	}
}
