/*
 * Places a pickup box on the track that hands a pickup to a vehicle that drives through it, hides
 * itself for a respawn delay and then comes back. On Start the box reads the current track's
 * allowed pickup list and deactivates its whole game object when that list allows nothing usable.
 * The pickup is chosen by SelectPickupBasedTrackPosition. SetPickups builds a weighted bag of
 * pickup types from the character's probabilities for the vehicle's race situation. SelectPickup
 * then filters that bag against the track list and draws one entry at random. The fields
 * pickupTypes, pickupsConfig and pickups carry this state between those calls.
 */
using QuaraVio.Core;
using QuaraVio.NitroChimpWTCore.Events;
using QuaraVio.NitroChimpWTCore.Interfaces;
using QuaraVio.NitroChimpWTCore.Model;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace QuaraVio.NitroChimpWTCore.Controllers
{
    [AddComponentMenu("NitroChimpWT/Logic/Surprise Box Trigger")]
    public class SurpriseBoxTrigger : TrackObjectBaseTrigger
    {
        /// <summary>
        /// Distance to the racer one place ahead, as returned by
        /// TrackController.DistanceToPosition, above which the "extra behind" probabilities are
        /// used.
        /// </summary>
        private const float DISTANCE_FAR = 30;
        private const int POINTS_TO_AWARD = 10;
		[SerializeField] private GameObject boxBaseObject;

        [SerializeField] private float effectTime = 5.0f;
        [SerializeField] private bool isRandom = true;
        [SerializeField] private bool autoActivate = false;
        [SerializeField] private PickupEffectType pickupEffectType;
        private ILevelLoaderCache levelCache;
        private Collider myCollider;
        /// <summary>
        /// Copy of the track's allowed pickups, filled lazily by CheckTrackConfiguration.
        /// SetPickups and CleanPickupsConfiguration dereference it, so selection must not run
        /// before Start.
        /// </summary>
        private IList<PickupEffectType> pickupTypes;
        private ISubActionFactory subActionFactory;
        private TrackController trackController;
		/// <summary>
		/// Draw pool used by SelectPickup: a filtered copy of pickupsConfig, where each entry is
		/// one equally likely outcome.
		/// </summary>
		private List<PickupEffectType> pickups = new List<PickupEffectType>();
		/// <summary>
		/// Weighted bag built by SetPickups: each type appears once per probability point.
		/// </summary>
		private List<PickupEffectType> pickupsConfig = new List<PickupEffectType>();

		#region Properties

		public PickupEffectType PickupEffectType
		{
			get { return pickupEffectType; }
            set { pickupEffectType = value; }
		}

		public bool AutoActivate
		{
			get { return autoActivate; }
		}

		public float EffectTime
		{
			get { return effectTime; }
		}

		public bool IsRandom
		{
			get { return isRandom; }
		}

		public IList<PickupEffectType> PickupTypes
		{
			get { return pickupTypes; }
		}

		protected ILevelLoaderCache LevelCache
		{
			get
			{
				if (levelCache == null && Quavarel.CanResolve<ILevelLoaderCache>())
				{
					levelCache = Quavarel.Resolve<ILevelLoaderCache>();
				}
				return levelCache;
			}
		}

		protected ISubActionFactory SubActionFactory
		{
			get
			{
				if (subActionFactory == null ||
				    subActionFactory != null)
				{
					subActionFactory = Quavarel.Resolve<ISubActionFactory>();
				}
				return subActionFactory;
			}
		}

		protected TrackController TrackController
		{
			get
			{
				if (trackController == null ||
				    (trackController != null && trackController.IsDisposed))
				{
					trackController = Quavarel.Resolve<TrackController>();
				}
				return trackController;
			}
		}

		#endregion

		/// <summary>
		/// Returns whether this box should be active on the current track. Example: track list
		/// [None] gives false, and an empty list gives false. A non-random box, or any box in the
		/// items tutorial stage, with pickupEffectType Bat and track list [Chilli, Shield] also
		/// gives false.
		/// </summary>
		protected virtual bool CheckTrackConfiguration()
		{
			bool objectEnabled = true;
			if (pickupTypes == null)
			{
				if (LevelCache == null || LevelCache.CurrentTrack.PickupTypes == null)
				{
                    pickupTypes = new List<PickupEffectType>();
				}
				else
				{
                    // A new list is made so later reads of pickupTypes do not share the cache's
                    // list object.
                    pickupTypes = new List<PickupEffectType>(LevelCache.CurrentTrack.PickupTypes);
				}
			}
			objectEnabled = (pickupTypes.Count > 0);
			if (pickupTypes.Count == 1 && pickupTypes[0] == PickupEffectType.None)
			{
				objectEnabled = false;
			}
			else if((!isRandom) ||
			   (LevelCache != null &&
			     LevelCache.CurrentTrack.EventType == TrackEventType.Tutorial &&
			     LevelCache.CurrentTrack.TutorialStage == TutorialStageType.Items))
			{
                objectEnabled = pickupTypes.Contains(pickupEffectType);
			}
			return objectEnabled;
		}

		protected override void DestroyObject()
		{
			if (myCollider != null)
			{
				// Disabling the collider before the base call stops further OnTriggerEnter pickups
				// while the box is gone.
				myCollider.enabled = false;
				myCollider.isTrigger = false;
			}
			base.DestroyObject();
			// Respawn is scheduled by method name, so RespawnObject must keep that name; OnDestroy
			// cancels it by the same name.
			Invoke("RespawnObject", respawnTime);
		}

		protected override void OnDestroy()
		{
			if (!IsDisposed)
			{
                pickupTypes = null;
				trackController = null;
				subActionFactory = null;
				// A pending respawn would otherwise still fire after this object has been
				// destroyed.
				CancelInvoke("RespawnObject");
				levelCache = null;
			}
			base.OnDestroy();
		}

		protected override void RespawnObject()
		{
            if (myCollider != null)
			{
				myCollider.enabled = true;
				myCollider.isTrigger = true;
			}
			base.RespawnObject();
		}

		protected override void Start()
		{
			base.Start();
			// The collider must be fetched before SetBoxForEvent, which writes to myCollider
			// without a null check.
			myCollider = GetComponent<Collider>();
			Quavarel.EventAggregator.GetEvent<PublishTransformEvent>().Publish(transform.localPosition);
			SetBoxForEvent();

			// Runs last so the track check can switch off the whole object after event setup.
			MyGameObject.SetActive(CheckTrackConfiguration());
		}
	
		/// <summary>
		/// This method cleans the pickup list to ensure is only containing valid pickups based
		/// on the server current track configuration.
		/// </summary>
		private void CleanPickupsConfiguration()
		{
			// When no TrackController resolves, pickups is left exactly as SetPickups built it.
			if (TrackController != null)
			{
				pickups.Clear();

				for (int i = 0; i < pickupsConfig.Count; i++)
				{
					if (pickupTypes.Contains(pickupsConfig[i]))
					{
						pickups.Add(pickupsConfig[i]);
					}
				}
			}
		}

		private void OnTriggerEnter(Collider collider)
		{
			// Other trigger volumes are ignored, and so is any contact while the box's own
			// collider is disabled during the respawn delay.
			if (!collider.isTrigger && (myCollider == null || myCollider.enabled))
			{
				GameObject o = null;
				if(collider is WheelCollider)
				{
					// A wheel collider belongs to the vehicle body, so the message goes to its
					// rigidbody's object instead.
					o = collider.attachedRigidbody.gameObject;
				}else{
					o = collider.gameObject;
				}


				if (o.layer == Layers.Vehicle ||
				    o.layer == 14 ||
				    o.layer == Layers.RemoteVehicle)
				{
					// SendMessage calls SurpriseBoxPickedUp on every component of the vehicle
					// object and passes this box, so the receivers can read PickupEffectType and
					// EffectTime.
					o.SendMessage("SurpriseBoxPickedUp", this);
					DestroyObject();
				}
			}
		}

		/// <summary>
		/// Unity editor reset: sets the layer and guarantees a trigger collider plus a kinematic,
		/// gravity-free rigidbody, which trigger events need.
		/// </summary>
		private void Reset()
		{
			MyGameObject.layer = 16;
			var col = GetComponent<Collider>();
			if (col == null)
			{
				col = MyGameObject.AddComponent<BoxCollider>();
			}
			if (col != null)
			{
				col.isTrigger = true;
			}

			var rb = GetComponent<Rigidbody>();
			if (rb == null)
			{
				rb = MyGameObject.AddComponent<Rigidbody>();
			}
			if (rb != null)
			{
				rb.useGravity = false;
				rb.isKinematic = true;
			}
		}

		/// <summary>
		/// Chooses pickupEffectType for a vehicle. The race leader uses CharacterPickupAhead. Any
		/// other place uses CharacterPickupExtraBehind when the gap to the car one place ahead is
		/// above DISTANCE_FAR, otherwise CharacterPickupBehind.
		/// </summary>
		public void SelectPickupBasedTrackPosition(TrackVehicle vehicleInfo)
		{
			// check all possibilities for pickup
			// take into account position it will be placed at, select a pickup based on probabilities
			if (TrackController != null)
			{
				pickupEffectType = PickupEffectType.None;
				if (vehicleInfo == null)
				{
					// With no vehicle, a plain random value is used. Random.Range with ints
					// excludes the upper bound, so the result lies from 1 to TotalSubActions-1 and
					// value 0 is never picked.
					pickupEffectType = (PickupEffectType)UnityEngine.Random.Range(1, SubActionFactory.TotalSubActions);
				}
				else
				{
					// Clamped to 0..TotalRacers before it is used as a race position and as an
					// index into DistanceToPosition.
					int position = Mathf.Clamp(vehicleInfo.RacePosition, 0, TrackController.TrackInfo.TotalRacers);
					if (position == 1)
					{
                        SetPickups(vehicleInfo.Vehicle.CharacterDefinition.CharacterPickupAhead);
						SelectPickup();
					}
					else
					{
						float distanceToNext = TrackController.DistanceToPosition(position, position - 1);
						if(distanceToNext > DISTANCE_FAR)
						{
                            SetPickups(vehicleInfo.Vehicle.CharacterDefinition.CharacterPickupExtraBehind);
							SelectPickup();
						}
						else
						{
                            SetPickups(vehicleInfo.Vehicle.CharacterDefinition.CharacterPickupBehind);
							SelectPickup();
						}
					}
				}
			}
			else
			{
				pickupEffectType = (PickupEffectType)UnityEngine.Random.Range(1, SubActionFactory.TotalSubActions);
			}
		}

		/// <summary>
		/// This method takes a random pickup out of the pickups saved on pickup list.
		/// If the list has no pickup it will be assigned a random one.
		/// </summary>
		private void SelectPickup()
		{
			CleanPickupsConfiguration();

			// An empty bag, such as when every weighted type is missing from the track list, falls
			// back to the uniform random range.
			if (pickups.Count == 0)
			{
				pickupEffectType = (PickupEffectType)UnityEngine.Random.Range(1, SubActionFactory.TotalSubActions);
			}
			else
			{
				// Example: a bag [Chilli, Chilli, Chilli, Shield] gives Chilli three times in four
				// draws.
				pickupEffectType = pickups[UnityEngine.Random.Range(0, pickups.Count)];
			}
		}

		/// <summary>
		/// Builds pickupsConfig from the character's weights, counting only types present in
		/// pickupTypes. Example: Chilli 2 and Oil 1 on a track that allows both gives [Chilli,
		/// Chilli, Oil].
		/// </summary>
		private void SetPickups(CharacterPickupProbability pickupProbability)
		{
			pickups.Clear();
			pickupsConfig.Clear();

			if (pickupTypes.Contains(PickupEffectType.None))
			{
				for (int i = 0; i < pickupProbability.None; i++)
				{
					pickupsConfig.Add(PickupEffectType.None);
				}
			}
			if (pickupTypes.Contains(PickupEffectType.Chilli))
			{
				for (int i = 0; i < pickupProbability.Chilli; i++)
				{
					pickupsConfig.Add(PickupEffectType.Chilli);
				}
			}
			if (pickupTypes.Contains(PickupEffectType.SuperChilli))
			{
				for (int i = 0; i < pickupProbability.SuperChilli; i++)
				{
					pickupsConfig.Add(PickupEffectType.SuperChilli);
				}
			}
			if (pickupTypes.Contains(PickupEffectType.Shield))
			{
				for (int i = 0; i < pickupProbability.Shield; i++)
				{
					pickupsConfig.Add(PickupEffectType.Shield);
				}
			}
			if (pickupTypes.Contains(PickupEffectType.Missiles))
			{
				for (int i = 0; i < pickupProbability.Missiles; i++)
				{
					pickupsConfig.Add(PickupEffectType.Missiles);
				}
			}
			if (pickupTypes.Contains(PickupEffectType.DroneMissile))
			{
				for (int i = 0; i < pickupProbability.DroneMissiles; i++)
				{
					pickupsConfig.Add(PickupEffectType.DroneMissile);
				}
			}
			if (pickupTypes.Contains(PickupEffectType.Bomb))
			{
				for (int i = 0; i < pickupProbability.Bomb; i++)
				{
					pickupsConfig.Add(PickupEffectType.Bomb);
				}
			}
			if (pickupTypes.Contains(PickupEffectType.Punch))
			{
				for (int i = 0; i < pickupProbability.Punch; i++)
				{
					pickupsConfig.Add(PickupEffectType.Punch);
				}
			}
			if (pickupTypes.Contains(PickupEffectType.Bat))
			{
				for (int i = 0; i < pickupProbability.Bat; i++)
				{
					pickupsConfig.Add(PickupEffectType.Bat);
				}
			}
			if (pickupTypes.Contains(PickupEffectType.Oil))
			{
				for (int i = 0; i < pickupProbability.Oil; i++)
				{
					pickupsConfig.Add(PickupEffectType.Oil);
				}
			}

			// When no allowed type has any weight, every track type is added once, so each is
			// equally likely.
			if(pickupsConfig.Count < 1)
			{
				pickupsConfig.AddRange(pickupTypes);
			}

			pickups.AddRange(pickupsConfig);
		}

		private void SetBoxForEvent()
		{
			if (LevelCache != null && LevelCache.CurrentEvent != null)
			{
				// A time attack event with fewer than 2 racers has no boxes, so the collider and
				// the base visual are both switched off.
				bool eventDoesNotHaveSpeedBoxes = (LevelCache.CurrentEvent.EventType == TrackEventType.TimeAttack &&
				                                   LevelCache.CurrentEvent.TotalRacers < 2);
				myCollider.enabled = !eventDoesNotHaveSpeedBoxes;
                if(boxBaseObject != null)
                {
                    boxBaseObject.SetActive(!eventDoesNotHaveSpeedBoxes);
                }
			}
		}
	}
}
