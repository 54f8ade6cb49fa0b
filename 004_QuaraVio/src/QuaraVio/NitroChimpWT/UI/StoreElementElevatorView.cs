/*
 * Moves this object between a hidden and a shown position in step with the store preview. A
 * display request records which element kinds (character, vehicle, part) must finish loading and
 * lowers the elevator at once. Each preview-loaded event clears the flag for the kind it carries.
 * When no flag is left and the request had something to show, the elevator rises after a short
 * delay. Handlers are subscribed in Start and removed in OnDestroy, and the animation helper is
 * resolved lazily and cached between those calls.
 */
using System;
using System.Collections.Generic;
using QuaraVio.Contracts;
using QuaraVio.Contracts.Animation;
using QuaraVio.Core;
using QuaraVio.NitroChimpWTCore.Controllers;
using QuaraVio.NitroChimpWTCore.Events;
using UnityEngine.Assertions;
using UnityEngine.EventSystems;
using Random = UnityEngine.Random;
using QuaraVio.NitroChimpWTCore.Model;

namespace QuaraVio.NitroChimpWT.UI
{
	[UnityEngine.AddComponentMenu("NitroChimpWT/UI/Store elevator")]	
	public class StoreElementElevatorView : BaseView {
		#region Protected Properties
		
		/// <summary>
		/// Resolves the helper from the container on first use and caches it; OnDestroy clears the
		/// cache, so any access after teardown resolves again.
		/// </summary>
		protected IAnimationHelper AnimationHelper
		{
			get
			{
				if (animationHelper == null)
				{
					animationHelper = Quavarel.Resolve<IAnimationHelper>();
				}

				return animationHelper;
			}
		}
		#endregion Protected Properties
		#region Protected Methods
		
		protected override void OnDestroy()
		{
			// The tween is stopped and coroutines are halted before the handlers added in Start
			// are removed, so no running move keeps driving the object during teardown.
			if (!this.IsDisposed)
			{
				if (AnimationHelper != null)
				{
					AnimationHelper.Stop(MyGameObject);
				}

				StopAllCoroutines();
				
				this.animationHelper = null;
				
				Quavarel.EventAggregator.GetEvent<DisplayStoreElementEvent>().Unsubscribe(this.DisplayElementEvent);
				Quavarel.EventAggregator.GetEvent<PreviewStoreElementLoadedEvent>().Unsubscribe(this.ElementLoadedEvent);
			}

			base.OnDestroy();
		} // OnDestroy
		#endregion Protected Methods
		#region Private Methods
		
		/// <summary>
		/// Example: an argument with a character and a vehicle sets waitCharacter and waitVehicle,
		/// leaves waitPart false, sets waitShowElevator and lowers the elevator, which then waits
		/// for both loaded events. An empty argument clears every flag, so the elevator lowers and
		/// stays down. While the object is inactive, events are ignored and the flags keep their
		/// old values.
		/// </summary>
		private void DisplayElementEvent(DisplayStoreElementArgument displayArguments)
		{
			Quavarel.Log("Display element");
			
			if (MyGameObject.activeInHierarchy&& displayArguments != null)
			{
				waitCharacter = displayArguments.Character != null;
				waitVehicle = displayArguments.Vehicle != null;
				waitPart = displayArguments.Part != null;
				
				// A request that holds only a prefab path still counts as something to show,
				// though it sets none of the three wait flags.
				this.waitShowElevator = this.waitVehicle 
				                        || this.waitCharacter 
				                        || displayArguments.Part != null
				                        || !string.IsNullOrEmpty(displayArguments.PrefabAbsolutePath);

				HideElevator();
			}
		} // DisplayElementEvent
		
		/// <summary>
		/// Each loaded event clears only the flags for the kinds it carries. Continuing the
		/// character-and-vehicle example: a character event clears waitCharacter, but waitVehicle
		/// still blocks the show. The later vehicle event clears it, every condition holds, and
		/// ShowElevator runs.
		/// </summary>
		private void ElementLoadedEvent(DisplayStoreElementArgument displayArguments)
		{
			Quavarel.Log("Element Loaded");
			
			if (MyGameObject.activeInHierarchy && displayArguments != null)
			{
				// A loaded event carrying nothing never raises the elevator, even when no flag is
				// pending.
				var element = displayArguments.Character != null ||
				              displayArguments.Vehicle != null ||
				              displayArguments.Part != null ||
				              !string.IsNullOrEmpty(displayArguments.PrefabAbsolutePath);
				
				if (waitVehicle && displayArguments.Vehicle != null)
				{
					waitVehicle = false;
				} // if

				if (waitCharacter && displayArguments.Character != null)
				{
					waitCharacter = false;
				} // if

				if (waitPart && displayArguments.Part != null)
				{
					waitPart = false;
				} // if

				if (element && waitShowElevator && !waitVehicle && !waitPart && !waitCharacter)
				{
					ShowElevator();
				} // if
			} // if
		} // ElementLoadedEvent

		[UnityEngine.ContextMenu("Hide Elevator")]
		private void HideElevator()
		{
			// An unassigned transform tests false through Unity's object bool conversion, so the
			// hide becomes a no-op.
			if (positionHidden)
			{
				List<UnityEngine.Vector3> wayPoints = new List<UnityEngine.Vector3>();
				
				wayPoints.Add(MyTransform.position);
				wayPoints.Add(positionHidden.position);
				
				// Stopping first keeps a show tween that is still running from competing with this
				// move.
				AnimationHelper.Stop(MyGameObject);
				AnimationHelper.MoveTo(
					MyGameObject,
					AnimationHelper.Hash(
						"path", wayPoints.ToArray(),
						"movetopath", false,
						"orienttopath", false,
						"looktime", 0f, 
						"time", this.hideAnimationTime,
						"easetype", hideInterpolation, 
						"oncomplete", "OnCompleteTween",
						"oncompleteparams", string.Empty,
						"oncompletetarget", AnimationHelper.MyGameObject));
			} // if
		} // HideElevator
		
		[UnityEngine.ContextMenu("Show Elevator")]
		private void ShowElevator()
		{
			// Same guard as the hide: with no show target assigned, nothing moves.
			if (positionShow)
			{
				List<UnityEngine.Vector3> wayPoints = new List<UnityEngine.Vector3>();
				
				wayPoints.Add(MyTransform.position);
				wayPoints.Add(positionShow.position);
				
				// With the defaults, the rise waits showElevatorDelay (0.3) and then runs for
				// showAnimationTime (0.5) with an ease-out-back curve. The hide has no delay.
				AnimationHelper.Stop(MyGameObject);
				AnimationHelper.MoveTo(
					MyGameObject,
					AnimationHelper.Hash(
						"path", wayPoints.ToArray(),
						"movetopath", false,
						"orienttopath", false,
						"looktime", 0f, 
						"time", this.showAnimationTime,
						"easetype", showInterpolation, 
						"oncomplete", "OnCompleteTween",
						"oncompleteparams", string.Empty,
						"oncompletetarget", AnimationHelper.MyGameObject,
						"delay",this.showElevatorDelay));
			} // if
		} // ShowElevator

		private void Start()
		{
			// Subscribing in Start means any display or loaded event published before this
			// component's Start is not seen.
			Quavarel.EventAggregator.GetEvent<DisplayStoreElementEvent>().Subscribe(DisplayElementEvent);
			Quavarel.EventAggregator.GetEvent<PreviewStoreElementLoadedEvent>().Subscribe(ElementLoadedEvent);
		} // Start
		#endregion Private Methods
		#region Fields
		
		private IAnimationHelper animationHelper;
		
		[UnityEngine.SerializeField] 
		private UnityEngine.Transform positionHidden;

		[UnityEngine.SerializeField] 
		private UnityEngine.Transform positionShow;

		/// <summary>
		/// Set when the last display request had anything to show; it gates ShowElevator.
		/// </summary>
		private bool waitShowElevator;
		
		/// <summary>
		/// Cleared by the matching loaded event; while any of these three is set, the elevator
		/// stays down.
		/// </summary>
		private bool waitCharacter;
		
		private bool waitVehicle;
		
		private bool waitPart;
		
		[UnityEngine.SerializeField]
		[UnityEngine.Range(0f, 4f)]
		private float hideAnimationTime = .5f;
		
		[UnityEngine.SerializeField]
		private EaseType hideInterpolation = EaseType.easeOutQuad;
		
		[UnityEngine.SerializeField]
		[UnityEngine.Range(0f, 4f)]
		private float showAnimationTime = .5f;
		
		[UnityEngine.SerializeField]
		[UnityEngine.Range(0f, 4f)]
		private float showElevatorDelay = .3f;

		[UnityEngine.SerializeField]
		private EaseType showInterpolation =  EaseType.easeOutBack;
		#endregion Fields
	} // StoreElementElevatorView
} // namespace QuaraVio.NitroChimpWT.UI
