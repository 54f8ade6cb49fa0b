/*
 * Runs the pre-race camera intro by tweening the main camera along a waypoint path and then fading
 * into race view. SetCurve stores the path first, then StartIntro parents the main camera under
 * animationParent and tweens that parent along it. SplineComplete is handed to the animation
 * helper as the completion action and starts a timed fade followed by camera effects.
 * SkipCameraEffects (called by touch, by a caller, or when no camera effects are assigned) runs
 * DoFade, which cancels that fade, stops the tween, reparents the camera to mainCameraParent and
 * publishes StartAnimationFinishedEvent. The shared doFade flag keeps the tween-finished fade from
 * starting once a skip has begun, and StartIntro clears it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using QuaraVio.Core;
using QuaraVio.Core.Effects;
using QuaraVio.Contracts.Animation;
using QuaraVio.NitroChimpWTCore.Events;
using QuaraVio.NitroChimpWTCore.Controllers;
using QuaraVio.NitroChimpWT.Adapters.Spline;
using QuaraVio.NitroChimpWTCore.Model;
using QuaraVio.NitroChimpWTCore.Interfaces;

namespace QuaraVio.NitroChimpWT.Cameras
{

	[AddComponentMenu("NitroChimpWT/Camera/Race start animator")]
	public class RaceStartCameraAnimator : BaseBehaviour,IRaceStartCameraAnimator
	{
		/// <summary>
		/// Assigned in Awake and cleared in OnDestroy, so Instance is null before Awake and after
		/// destruction.
		/// </summary>
		private static RaceStartCameraAnimator instance;
		public static RaceStartCameraAnimator Instance
		{
			get
			{
				return RaceStartCameraAnimator.instance;
			}
		}
		/// <summary>
		/// Set true when DoFade begins and back to false by StartIntro;
		/// OnTranslationCameraAnimationFinished reads it so the transition fade does not start
		/// during a skip fade.
		/// </summary>
		private bool useHotkeyToSkip = false;
		private bool doFade = false;

		public float FollowTime
		{
			get
			{
				return this.followTime;
			}
			set
			{
				this.followTime = value;
			}
		}

		public float FollowSpeed
		{
			get
			{
				return this.followSpeed;
			}
			set
			{
				this.followSpeed = value;
			}
		}
	
		/// <summary>
		/// Lazy lookup: while the field is null and a track controller resolves, it takes the
		/// player vehicle's first distance lane and uses its spline only when the lane's type
		/// string is the assembly-qualified MegaShapeSplineProcessor name. Otherwise it returns
		/// null and retries on the next access, and it logs an error when the name matches but the
		/// spline is not a MegaShape.
		/// </summary>
		public MegaShape MegaShape
		{
			get
			{
				if (this.megaShape == null)
				{
					if (this.TrackController != null)
					{
						List<TrackLaneBase> distLanes = this.TrackController.GetDistanceLanesVehicle(this.TrackController.PlayerVehicle);
						if (distLanes!=null && distLanes.Count > 0 && distLanes[0].ISplineTypeString == "QuaraVio.NitroChimpWT.Adapters.Spline.MegaShapeSplineProcessor, Assembly-CSharp")
						{
							this.megaShape = distLanes[0].Spline as MegaShape;
							if (this.megaShape == null)
							{
								C2gs.LogError("Spline for animation not a megashape.");
							}
						}
					}
				}
				return this.megaShape;
			}
			set
			{
				this.megaShape = value;
			}
		}

		private IAnimationHelper animationHelper;
		public IAnimationHelper AnimationHelper
		{
			get
			{
				if (this.animationHelper == null)
				{
					this.animationHelper = C2gs.Resolve<IAnimationHelper>();
				}
				return this.animationHelper;
			}
		}

		/// <summary>
		/// Re-resolves whenever the cached controller is null or disposed, and returns null when
		/// none is registered or the resolved one is already disposed, so every caller must
		/// null-check.
		/// </summary>
		protected TrackController TrackController
		{
			get
			{
				if (this.trackController == null || this.trackController != null && this.trackController.IsDisposed)
				{
					if (C2gs.CanResolve<TrackController>())
					{
						this.trackController = C2gs.Resolve<TrackController>();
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
	
		[SerializeField]
		private Transform animationParent;

		[SerializeField]
		private VisualEffectBase cameraEffects;

		[SerializeField]
		private ToggleCameras cameraToggler;

		[SerializeField]
		private VisualEffectBase dialogEffect;

		[SerializeField]
		private UIPanel fadePanel;

		[SerializeField]
		private SpriteRoot fadeSprite;

		/// <summary>
		/// Applied to this transform's local position and local rotation (as Euler degrees) at the
		/// start of each path animation; RaceIntroAnimationController overwrites both before
		/// calling StartIntro.
		/// </summary>
		public Vector3 cameraPositionOffset;
		public Vector3 cameraAlignmentOffset;
		/// <summary>
		/// How far away from the car the start should be at.
		/// </summary>
		[SerializeField]
		private float startAnimationDistance = 300;
		
		[SerializeField]
		private float animationCameraDepth = 11;
		
		/// <summary>
		/// Length in seconds of each fade wait step: DoCameraTransitionFade waits it twice and
		/// DoFade three times, so with the default 2 those take about 4 s and 6 s.
		/// </summary>
		[SerializeField]
		private float fadeTransitionTime = 2;

		[SerializeField]
		private Transform mainCameraParent;
		
		
		[SerializeField]
		private float followTime = 5f;

		/// <summary>
		/// Passed to the tween as its "speed" with linear easing.
		/// </summary>
		[SerializeField]
		private float followSpeed = 45f;
		/// <summary>
		/// Passed to the tween as "looktime", together with a fixed lookahead of 0.02 and
		/// orienttopath enabled.
		/// </summary>
		[SerializeField]
		private float lookTime=0.6f;
		
		private MegaShape megaShape;
		/// <summary>
		/// Waypoints from SetCurve; when null or empty, AnimateCameraPosition starts no tween, so
		/// the completion action and the transition fade never run.
		/// </summary>
		Vector3[] curveControllPoints;
		private TrackController trackController;



		public void OnCameraAnimationFinished()
		{
		}
		
		/// <summary>
		/// Does nothing unless started as a coroutine; the half-second pause separates the two
		/// broadcasts.
		/// </summary>
		public IEnumerator DismissPanels()
		{
			PlayMakerFSM.BroadcastEvent("HidePreRace");
			yield return new WaitForSeconds(0.5f);
			PlayMakerFSM.BroadcastEvent("HideConsumablePanel");
		}
		
		public void OnTranslationCameraAnimationFinished()
		{
			// Started by string name so DoFade can cancel it with
			// StopCoroutine("DoCameraTransitionFade").
			if (!this.doFade)
			{
				StartCoroutine ("DoCameraTransitionFade");
			}
		}

		public void PlayCameraEffects()
		{
			// The main camera's depth is raised before the tween starts, so it renders over
			// cameras with a lower depth during the intro.
			cameraToggler.mainCamera.depth = animationCameraDepth;
			AnimateCameraPosition();
		}
		public void PlayDialogEffects()
		{
			if (this.dialogEffect != null)
			{
				this.dialogEffect.PlayIntro();
			}
			else
			{
				// Callers must assign a dialog effect or handle this exception; there is no silent
				// fallback.
				throw new System.NotImplementedException("No dialog effects are currently implemented or added");
			}
		}
		
		public void SkipCameraEffects()
		{
			StartCoroutine("DoFade");
			// DoFade runs its first statements at once, so doFade is already true before the tween
			// is stopped here.
			this.AnimationHelper.Stop(animationParent.gameObject);
		}
		
		protected override void Awake()
		{
			base.Awake();
			instance = this;
			C2gs.RegisterSingleton(this);
			// Hidden at startup so the fade sprite is only visible while a fade coroutine has
			// shown it.
			if (this.fadeSprite!=null)
				this.fadeSprite.Hide(true);

		}
		
		protected override void OnDestroy()
		{
			// References are cleared only when not already disposed, but singleton unregistration
			// and clearing the static instance happen in either case.
			if (!this.IsDisposed)
			{
				this.cameraEffects = null;
				this.dialogEffect = null;
				this.fadePanel = null;
				this.fadeSprite = null;
				this.cameraToggler = null;
			}
			C2gs.UnregisterSingleton<RaceStartCameraAnimator>();
			instance = null;
			base.OnDestroy();
		}
		
		private void AnimateCameraPosition()
		{
			if (this.AnimationHelper != null && this.curveControllPoints != null && this.curveControllPoints.Length > 0)
			{
				this.transform.localPosition = this.cameraPositionOffset;
				this.transform.localRotation = Quaternion.Euler(this.cameraAlignmentOffset);
				// Stops any tween still running on animationParent, so a restarted intro does not
				// stack a second movement on top of the first.
				this.AnimationHelper.Stop(animationParent.gameObject);
				this.AnimationHelper.MoveTo(this.animationParent.gameObject, this.AnimationHelper.Hash(new Action(SplineComplete), "path", curveControllPoints,"movetopath",false, "orienttopath",true,"lookahead",0.02f ,"looktime",lookTime, "speed", this.FollowSpeed, "easetype", EaseType.linear, "oncomplete", "OnCompleteTween", "oncompleteparams", string.Empty, "oncompletetarget", this.AnimationHelper.MyGameObject));
			}
		}

		public void SetCurve(Vector3[] points)
		{
			this.curveControllPoints = points;
		}

		/// <summary>
		/// Fades in, waits, then plays the camera effects or falls back to SkipCameraEffects, then
		/// fades out and hides the sprite after a second wait.
		/// </summary>
		private IEnumerator DoCameraTransitionFade()
		{
			// The fade-in is shown only when both the sprite and the panel are assigned; the waits
			// still happen without them.
			if (this.fadeSprite != null && this.fadePanel != null)
			{
				this.fadeSprite.Hide(false);
				this.fadePanel.BringIn();
			}
			yield return new WaitForSeconds(this.fadeTransitionTime);
			if (this.cameraEffects != null)
			{
				this.cameraEffects.PlayEffect();

			}
			else
			{
				SkipCameraEffects();
			}
			if (this.fadePanel != null)
			{
				this.fadePanel.Dismiss();
			}
			yield return new WaitForSeconds(this.fadeTransitionTime);
			if (this.fadeSprite != null)
			{
				this.fadeSprite.Hide(true);
			}
			
		}

		private IEnumerator DoFade()
		{
			// Set before anything else so a tween that completes during this fade cannot start
			// DoCameraTransitionFade.
			this.doFade = true;
            C2gs.EventAggregator.GetEvent<RaceFadePreCountdownEvent>().Publish();
            // This works only because DoCameraTransitionFade is always started by its string name.
            this.StopCoroutine("DoCameraTransitionFade");
			// Disabling the component stops Update, so further touches cannot restart the skip
			// while the fade runs.
			this.enabled = false;

			if (this.fadeSprite != null && this.fadePanel != null)
			{
				this.fadeSprite.Hide(false);
				this.fadePanel.BringIn();
			}
			yield return new WaitForSeconds(this.fadeTransitionTime);

			if (megaShape!=null && this.AnimationHelper != null && this.animationParent != null)
			{
				// With the screen covered, the tween is stopped and the animated parent is
				// returned to its local origin.
				this.AnimationHelper.Stop(animationParent.gameObject);
				this.animationParent.localPosition = Vector3.zero;
				this.animationParent.localRotation = Quaternion.identity;
			}
			if (this.cameraEffects != null)
			{
				this.cameraEffects.StopEffect();
			}
			
			if (this.dialogEffect!=null)
				this.dialogEffect.StopEffect();
			
			yield return new WaitForSeconds(this.fadeTransitionTime);

			if (this.cameraToggler != null)
			{
				//Link up the camera with its correct shake parent controller
				this.cameraToggler.mainCamera.transform.parent = mainCameraParent;
				this.cameraToggler.UpdateCameraParameters();
			}

			
			this.MyTransform.localPosition = Vector3.zero;
			

			if (this.fadePanel != null)
			{
				this.fadePanel.Dismiss();
			}
			yield return new WaitForSeconds(this.fadeTransitionTime);
			if (this.fadeSprite != null)
			{
				this.fadeSprite.Hide(true);
			}

            // Published only after the last wait, about three fade times after the skip began (6 s
            // with the default 2).
            C2gs.EventAggregator.GetEvent<StartAnimationFinishedEvent>().Publish();
        }
		
		private void Reset()
		{
		}

		/// <summary>
		/// SetCurve must be called first, because PlayCameraEffects tweens straight away from the
		/// stored points. Resetting doFade, re-enabling the component and stopping a pending DoFade
		/// make a restart after a skip behave like a fresh intro.
		/// </summary>
		public void StartIntro()
		{
			doFade = false;
			this.enabled = true;
			
			this.StopCoroutine("DoFade");
			this.cameraToggler.mainCamera.transform.parent = animationParent;
			PlayCameraEffects();
		}

		void SplineComplete()
		{
			OnTranslationCameraAnimationFinished();
			if (this.cameraEffects != null)
			{
				this.cameraEffects.PlayIntro(0, true);
			}
		}

		void Update()
		{
			if (this.useHotkeyToSkip)
			{
				// Each touch that begins this frame calls SkipCameraEffects.
				for (int i = 0; i < Input.touchCount; ++i)
				{
					if (Input.GetTouch(i).phase == TouchPhase.Began)
					{
						SkipCameraEffects();
					}
				} 
				
			}
		}

	}
}
