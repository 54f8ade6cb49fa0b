/*
 * Drives one on-screen radar marker for a rival rider, showing it only while that rider is within
 * range of the player and its own renderer is off screen, and scaling it by distance. Awake hides
 * the marker and hooks the bullet-time camera callbacks. Start subscribes to race, pause and
 * finish events and to the player vehicle's crash events, then gives the marker its head index,
 * cameras and player transform before calling RadarInit. The handlers set and clear the shared
 * canShow flag, which gates what Update does each frame, and OnDestroy removes the subscriptions
 * and destroys the marker object.
 */
using UnityEngine;
using System.Collections;
using QuaraVio.Core;
using QuaraVio.NitroChimpWTCore.Events;
using QuaraVio.NitroChimpWTCore.Model;
using QuaraVio.NitroChimpWTCore.Interfaces;

namespace QuaraVio.NitroChimpWTCore.Model
{
public class RadarTargetController : MonoBehaviour
{
	public GameObject radarTarget;
	/// <summary>
	/// Range behind the player in the units of Motorcycle.DistanceToPlayer; Update compares that
	/// distance against the negative of this value.
	/// </summary>
	public float distance = 80.0f;
	/// <summary>
	/// Marker scale at the far edge of the range; maxScale is the scale at distance zero.
	/// </summary>
	public float minScale = 0.3f;
	public float maxScale = 0.7f;
	/// <summary>
	/// Replaced in Start by the rider's first ragdoll renderer, whose isVisible flag decides
	/// whether the marker is needed.
	/// </summary>
	public Renderer targetRenderer;

	private RadarTarget target;
	private Motorcycle motoAi;
	/// <summary>
	/// Stays false until RaceStartEvent, an unpause or a crash restore sets it, so the marker stays
	/// hidden before the race begins.
	/// </summary>
	private bool canShow = false;

	private Transform radarTargetTrans;

	public GameObject hudCamera;

	private ITrackController trackController;

	/// <summary>
	/// Resolves again whenever the cached controller is null or disposed, and returns null if none
	/// can be resolved or the resolved one is already disposed.
	/// </summary>
	public ITrackController TrackController
	{
		get
		{
			if (trackController == null || (trackController != null && trackController.IsDisposed))
			{
				if (Quavarel.CanResolve<ITrackController>())
				{
					trackController = Quavarel.Resolve<ITrackController>();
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

	void Awake()
	{
		if (!targetRenderer)
		{
			targetRenderer = GetComponent<MeshRenderer>();
		}

		target = radarTarget.GetComponent<RadarTarget>();

		if (radarTarget != null)
		{
			radarTargetTrans = radarTarget.transform;
			// The marker starts inactive and only Update turns it on.
			radarTarget.SetActive(false);
		}

		BulletTimeSnapshot.onBulletTimeCameraStart += OnBulletTimeCameraStart;
		BulletTimeSnapshot.onBulletTimeCameraStop += OnBulletTimeCameraStop;

		Hide();
	}

	void Start()
	{
		Quavarel.EventAggregator.GetEvent<RaceStartEvent>().Subscribe(OnRaceStart);
		Quavarel.EventAggregator.GetEvent<RaceRestartEvent>().Subscribe(OnRaceRestart);
		Quavarel.EventAggregator.GetEvent<PauseGameEvent>().Subscribe(OnPauseGame);
		Quavarel.EventAggregator.GetEvent<RaceFinishedEvent>().Subscribe(OnRaceFinish);

		if (TrackController != null && TrackController.PlayerVehicle != null)
		{
			// Crash events are hooked only if a player vehicle exists when Start runs.
			TrackController.PlayerVehicle.ActionProcessor.ActionObjectEventAggregator.GetEvent<VehicleCrashedEvent>().Subscribe(OnVehicleCrashed);
			TrackController.PlayerVehicle.ActionProcessor.ActionObjectEventAggregator.GetEvent<VehicleRestoreCrashEvent>().Subscribe(OnVehicleCrashRestore);
		}

		// target.targetTransform must already point at the rival's bike, because the Motorcycle,
		// its Character and the ragdoll renderer are all read through it.
		motoAi = target.targetTransform.GetComponent<Motorcycle>();

		Character npc = ((Character)motoAi.Character);
		targetRenderer = npc.Ragdoll.RagdollRenderes[0];

		// Character types not listed here leave the marker's head index as it was.
		switch (npc.CharacterType)
		{
			case CharacterType.Nitro:
				target.SetHeadIndex(0);
				break;
			case CharacterType.Mongo:
				target.SetHeadIndex(1);
				break;
			case CharacterType.Fox:
				target.SetHeadIndex(2);
				break;
			case CharacterType.Minion1:
				target.SetHeadIndex(3);
				break;
			case CharacterType.Rex:
				target.SetHeadIndex(4);
				break;
			case CharacterType.Tanuki:
				target.SetHeadIndex(5);
				break;
			case CharacterType.MoleKing:
				target.SetHeadIndex(6);
				break;
		}

		hudCamera = GameObject.FindGameObjectWithTag("UICameras");
		target.SetHUDCamera(hudCamera.GetComponent<Camera>());
		target.SetHudCameraTransform(hudCamera.GetComponent<Transform>());
		target.SetCameraMain(Camera.main);

		Motorcycle[] bikes = FindObjectsOfType(typeof(Motorcycle)) as Motorcycle[];

		// The first bike whose IsPlayer is true supplies the player transform; if there is none,
		// the marker gets no player transform.
		for (int i = 0; i < bikes.Length; i++)
		{
			if (bikes[i].IsPlayer)
			{
				target.SetPlayerTransform(bikes[i].MyTransform);
				break;
			}
		}

		// Runs last, after the head index, cameras and player transform have been handed to the
		// marker.
		target.RadarInit();
	}

	void OnDisable()
	{
		Hide();
	}


	void Update()
	{
		if (targetRenderer && motoAi != null)
		{
			// The marker is shown only for riders between -distance and 10; with distance 80, a
			// rider at -40 qualifies and one at -90 or 12 hides the marker.
			if (motoAi.DistanceToPlayer > distance * -1 && motoAi.DistanceToPlayer < 10 && canShow)
			{
				// The marker is active only while the rider's renderer is not visible to any
				// camera.
				radarTarget.SetActive(!targetRenderer.isVisible);
				float percentage = motoAi.DistanceToPlayer / distance * -1;
				// Worked example with distance 80, minScale 0.3 and maxScale 0.7: DistanceToPlayer
				// -40 gives percentage 0.5 and scale 0.3 + 0.5 * 0.4 = 0.5, and 0 gives 0.7.
				float scale = minScale + ((1 - percentage) * (maxScale - minScale));
				radarTargetTrans.localScale = new Vector3(scale, scale, scale);

				if (motoAi.AlertMissile == true)
				{
					target.SetAlertIcon(1);
					// The flag is reset right after it is shown, so each missile alert raises the
					// icon only once.
					motoAi.AlertMissile = false;
				}
			}
			else
			{
				target.HideTarget();
			}
		}
	}

	public void SetTarget(Transform targ)
	{
		target.targetTransform = targ;
	}

	public void Hide()
	{
		target.HideTarget();
	}

	private void OnDestroy()
	{
		Quavarel.EventAggregator.GetEvent<RaceStartEvent>().Unsubscribe(OnRaceStart);
		Quavarel.EventAggregator.GetEvent<RaceRestartEvent>().Unsubscribe(OnRaceRestart);
		Quavarel.EventAggregator.GetEvent<PauseGameEvent>().Unsubscribe(OnPauseGame);
		Quavarel.EventAggregator.GetEvent<RaceFinishedEvent>().Unsubscribe(OnRaceFinish);

		BulletTimeSnapshot.onBulletTimeCameraStart -= OnBulletTimeCameraStart;
		BulletTimeSnapshot.onBulletTimeCameraStop -= OnBulletTimeCameraStop;

		if (TrackController != null)
		{
			TrackController.PlayerVehicle.ActionProcessor.ActionObjectEventAggregator.GetEvent<VehicleCrashedEvent>().Unsubscribe(OnVehicleCrashed);
			TrackController.PlayerVehicle.ActionProcessor.ActionObjectEventAggregator.GetEvent<VehicleRestoreCrashEvent>().Unsubscribe(OnVehicleCrashRestore);
		}
		
		if (target && target.targetTransform)
			target.targetTransform = null;

		if (radarTarget)
			Destroy(radarTarget);

		radarTarget = null;

		CancelInvoke();
		StopAllCoroutines();
	}

	private void OnRaceStart()
	{
		CanShowIcon();
	}

	/// <summary>
	/// Shows the icon.
	/// </summary>
	private void CanShowIcon()
	{
		canShow = true;
	}

	/// <summary>
	/// Hides the icon.
	/// </summary>
	private void HideIcon()
	{
		canShow = false;
		target.HideTarget();
	}

	private void OnRaceRestart()
	{
		// The coroutine waits one frame before HideIcon runs.
		StartCoroutine("OnRaceRestartCor");
	}

	private IEnumerator OnRaceRestartCor()
	{
		yield return null;
		HideIcon();
	}

	private void OnPauseGame(bool ispaused)
	{
		if (ispaused)
		{
			HideIcon();
		}
		else
		{
			CanShowIcon();
		}
	}

	private void OnRaceFinish(RaceFinishedEventArguments args)
	{
		HideIcon();
	}

	private void OnVehicleCrashed(CrashDetail obj)
	{
		HideIcon();
	}

	private void OnVehicleCrashRestore(bool obj)
	{
		CanShowIcon();
	}

	/// <summary>
	/// Handler for when the bullet time camera is started. We are deactivating the radar while the BT camera
	/// is playing.
	/// </summary>
	private void OnBulletTimeCameraStart()
	{
		// Bullet time reuses the pause path, so the marker hides on start and canShow returns on
		// stop.
		OnPauseGame(true);
	}

	/// <summary>
	/// Handler for BT camera finished. We are showing the radar icon.
	/// </summary>
	private void OnBulletTimeCameraStop()
	{
		OnPauseGame(false);
	}
}
}
