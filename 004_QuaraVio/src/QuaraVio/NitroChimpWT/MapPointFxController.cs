/*
 * Collects map path effects that should play an unlock animation and plays them after a map point
 * succeeds. QueuePathForUnlockEffects adds paths without duplicates, and ValidatePathForUnlockFX
 * can also add paths. Each MapPointSuccessEvent starts StartMapUnlockEffects, which waits three
 * frames, pans the camera and starts each queued path animation, then may play the badge effect
 * before clearing the queue. Start registers this controller as a singleton through Quavarel,
 * subscribes to the event and builds one MapPointFx per non-null map point. The event view model,
 * gesture controller and level info are resolved lazily and cached.
 */
namespace QuaraVio.NitroChimpWT
{
	using Core;
	using Core.Map;
	using Core.Map.Events;
	using NitroChimpWT.Map;
	using NitroChimpWTCore;
	using System.Collections;
	using System.Collections.Generic;
	using UnityEngine;

	public class MapPointFxController : MonoBehaviour
	{
		public MapController mapController;

		/// <summary>
		/// Shared queue, drained and then emptied at the end of StartMapUnlockEffects.
		/// </summary>
		private List<MapPathFx> queuedPathsForUnlockEffects;
		/// <summary>
		/// Null points are skipped when this list is filled, so it can be shorter than
		/// mapController.points.
		/// </summary>
		private List<MapPointFx> mapPointFXList;

		private EventViewModel eventViewModel;
		private FingerGestureController fingerGestureController;
		private NitroMapLevelInfo levelInfo;

		#region PROPERTIES
		public EventViewModel EventViewModelInstance
		{
			get
			{
				// Resolves again when the cached model is missing or disposed; an unresolvable
				// type or an already disposed result leaves the property returning null.
				if (eventViewModel == null || (eventViewModel != null && eventViewModel.IsDisposed))
				{
					if (Quavarel.CanResolve<EventViewModel>())
					{
						eventViewModel = Quavarel.Resolve<EventViewModel>();

						if (eventViewModel != null && eventViewModel.IsDisposed) eventViewModel = null;
					}
					else
					{
						eventViewModel = null;
					}
				}

				return eventViewModel;
			}
		}

		public FingerGestureController FingerGestureController
		{
			get
			{
				// Cached after the first successful resolve and never checked again.
				if (fingerGestureController == null && Quavarel.CanResolve<FingerGestureController>())
				{
					fingerGestureController = Quavarel.Resolve<FingerGestureController>();
				}

				return fingerGestureController;
			}
		}

		public NitroMapLevelInfo LevelInfo
		{
			get
			{
				if (levelInfo == null && Quavarel.CanResolve<MapLevelInfo>())
				{
					// If the resolved MapLevelInfo is not a NitroMapLevelInfo, the cast yields
					// null and the next access tries again.
					levelInfo = Quavarel.Resolve<MapLevelInfo>() as NitroMapLevelInfo;
				}

				return levelInfo;
			}
		}

		private List<MapPathFx> QueuedPathsForUnlockEffects
		{
			get
			{
				// Created on demand, so paths can be queued before Start runs.
				if (queuedPathsForUnlockEffects == null)
				{
					queuedPathsForUnlockEffects = new List<MapPathFx>();
				}

				return queuedPathsForUnlockEffects;
			}
		}
		#endregion

		#region MONO BEHAVIOUR ZONE
		private void Start()
		{
			Quavarel.RegisterSingleton<MapPointFxController>(this);

			Quavarel.EventAggregator.GetEvent<MapPointSuccessEvent>().Subscribe(OnMapPointSuccess);

			// Capacity matches the point count.
			mapPointFXList = new List<MapPointFx>(mapController.points.Length);
			for (int i = 0; i < mapController.points.Length; i++)
			{
				MapPoint point = mapController.points[i];
				if (point != null)
				{
					mapPointFXList.Add(point.GetComponentInChildren<MapPointFx>());
				}
			}
		}

		private void OnDestroy()
		{
			Quavarel.EventAggregator.GetEvent<MapPointSuccessEvent>().Unsubscribe(OnMapPointSuccess);
		}
		#endregion

		#region PUBLIC METHODS
		public void QueuePathForUnlockEffects(MapPathFx pathFX)
		{
			// Queuing the same path twice still gives a single animation.
			if (!QueuedPathsForUnlockEffects.Contains(pathFX))
			{
				QueuedPathsForUnlockEffects.Add(pathFX);
			}
		}

		public void ProcessMapPointUnlockEffectsQueue()
		{
			for (int i = 0; i < QueuedPathsForUnlockEffects.Count; i++)
			{
				// The camera is not moved for the point where the avatar already stands, nor when
				// no CameraMapPan exists. With several qualifying paths,
				// CalculateNewCameraPosition is called once per path in queue order.
				if (QueuedPathsForUnlockEffects[i].PointFXOwner.OwnerMapPoint != EventViewModelInstance.CurrentAvatarMapPoint && FingerGestureController.CameraMapPan != null)
				{
					FingerGestureController.CameraMapPan.CalculateNewCameraPosition(QueuedPathsForUnlockEffects[i].PointFXOwner.OwnerMapPoint.MyTransform);
				}

				QueuedPathsForUnlockEffects[i].StartPathAnimationMapFx();
			}
		}
		#endregion

		#region EVENT HANDLERS
		/// <summary>
		/// The point argument is ignored, so any success restarts the whole sequence.
		/// </summary>
		private void OnMapPointSuccess(MapPoint point)
		{
			StartCoroutine(StartMapUnlockEffects());
		}
		#endregion

		#region HELPERS
		private IEnumerator StartMapUnlockEffects()
		{
			// Three frame yields let paths queued in the frames right after the success event join
			// this pass.
			yield return null;
			yield return null;
			yield return null;
			ProcessMapPointUnlockEffectsQueue();

			// The badge effect plays only when the map was loaded from the main map scene. The
			// half-second wait applies only if the queue is not empty.
			if (LevelInfo != null && LevelInfo.LoadMapFromSceneType == MapLevelInfo.LoadMapFrom.MAIN_MAP_SCENE)
			{
				if (QueuedPathsForUnlockEffects.Count > 0) //Wait if any path for effect.
				{
					yield return new WaitForSeconds(0.5f);
				}

				StartCoroutine(EventViewModelInstance.PlayBadgeEffectWithDelay());
			}

			// The queue is also cleared when LevelInfo is null. Paths added during the wait are
			// therefore dropped without animating.
			QueuedPathsForUnlockEffects.Clear();
		}

		private IEnumerator ProcessMapPointsForUnlockFX()
		{
			for (int i = 0; i < mapController.points.Length; i++)
			{
				MapPoint point = mapController.points[i];
				if (point != null)
				{
					if (point.state != MapPointState.disabled) //Only visible points.
					{
						// A point with a null left, up and down neighbour and an enabled right
						// neighbour sets this to true.
						bool canProcessFx = false; //Condition to play effect. Just one connected points to be unlocked.
						if (point.left.point != null && point.left.point.state == MapPointState.enabled) canProcessFx = true;
						if (point.right.point != null && point.right.point.state == MapPointState.enabled) canProcessFx = true;
						if (point.up.point != null && point.up.point.state == MapPointState.enabled) canProcessFx = true;
						if (point.down.point != null && point.down.point.state == MapPointState.enabled) canProcessFx = true;

						if (canProcessFx)
						{
							// Path states are captured now and compared against neighbour states
							// two frames later.
							StartCoroutine(ValidatePathForUnlockFX(point, mapPointFXList[i], point.right.state, point.left.state, point.up.state, point.down.state));
						}
					}
				}
			}

			yield return null;
		}

		private IEnumerator ValidatePathForUnlockFX(MapPoint point, MapPointFx mapPointFx, MapPathState rightPathState, MapPathState leftPathState, MapPathState upPathState, MapPathState downPathState)
		{
			yield return null;
			yield return null;

			if(point.state != MapPointState.disabled) //Only visible points.
			{
				// A direction is queued when its path was disabled at scheduling time and its
				// neighbour point is now visible.
				if (rightPathState == MapPathState.disabled && point.right.point != null && point.right.point.state == MapPointState.visible)
				{
					if(point.right.point.state != MapPointState.disabled)
						QueuePathForUnlockEffects(mapPointFx.right);
				}

				if (leftPathState == MapPathState.disabled && point.left.point != null && point.left.point.state == MapPointState.visible)
				{
					if (point.left.point.state != MapPointState.disabled)
						QueuePathForUnlockEffects(mapPointFx.left);
				}

				if (upPathState == MapPathState.disabled && point.up.point != null && point.up.point.state == MapPointState.visible)
				{
					if(point.up.point.state != MapPointState.disabled)
						QueuePathForUnlockEffects(mapPointFx.up); 
				}

				if (downPathState == MapPathState.disabled && point.down.point != null && point.down.point.state == MapPointState.visible)
				{
					if(point.down.point.state != MapPointState.disabled)
						QueuePathForUnlockEffects(mapPointFx.down);
				}
			}
		}
		#endregion
	}
}
