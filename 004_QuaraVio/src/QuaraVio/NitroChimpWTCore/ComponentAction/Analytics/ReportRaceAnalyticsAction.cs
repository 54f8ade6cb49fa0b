using System;
using QuaraVio.ActionProcessing;
using QuaraVio.Contracts;
using QuaraVio.Contracts.Trace;
using QuaraVio.Core;
using QuaraVio.Core.EventAggregator;
using QuaraVio.Core.SubActions;
using QuaraVio.NitroChimpWT;
using QuaraVio.NitroChimpWTCore.ComponentAction.Vehicle;
using QuaraVio.NitroChimpWTCore.Controllers;
using QuaraVio.NitroChimpWTCore.Controllers.Analytics;
using QuaraVio.NitroChimpWTCore.Events;
using QuaraVio.NitroChimpWTCore.Events.AnalyticsEvent;
using QuaraVio.NitroChimpWTCore.Interfaces;
using QuaraVio.NitroChimpWTCore.Model;
using UnityEngine;
using QuaraVio.ObmeZaWTCore.Controllers;

namespace QuaraVio.NitroChimpWTCore.ComponentAction.Analytics
{
	public class ReportRaceAnalyticsAction : EntityActionFrameTimeAction<IVehicleActionObject>
	{
		private bool registeredAnalytics;
		private bool canRegisterPowerUse;
		private ProfileManager profileManager;
		private ProfileExperienceManager profileExperienceManager;
		private LevelManager levelManager;
		// Delta DNA analytics for current event
		private string ddnaEventCode = string.Empty;
		private int ddnaMissionId = -1;
		private bool ddnaIsTutorialEvent;
		private string ddnaPlatform = string.Empty;
		private string ddnaClientVersion = string.Empty;
		private ITricksController tricksController;
		private TrackController trackController;
		private IGameAnalyticsObject gameAnalyticsObject;
		private MotorcyleBaseDefinition startVehicleDefinition;
		private CharacterBaseDefinition startCharacterDefinition;
		private PlayerResources startPlayerResources;

		/// <summary>
		/// Gets or sets the detect environment component.
		/// </summary>
		/// <value>The detect environment component.</value>
		public DetectEnviromentAction DetectEnvironmentComponent { get; set; }

		/// <summary>
		/// Gets the profile manager.
		/// </summary>
		/// <value>The profile manager.</value>
		public ProfileManager ProfileManager
		{
			get
			{
				if (this.profileManager == null && Quavarel.CanResolve<ProfileManager>())
				{
					this.profileManager = Quavarel.Resolve<ProfileManager>();
				}

				return this.profileManager;
			}
		}

		/// <summary>
		/// Gets the profile experience manager.
		/// </summary>
		/// <value>The profile experience manager.</value>
		public ProfileExperienceManager ProfileExperienceManager
		{
			get
			{
				if (this.profileExperienceManager == null && Quavarel.CanResolve<ProfileExperienceManager>())
				{
					this.profileExperienceManager = Quavarel.Resolve<ProfileExperienceManager>();
				}

				return this.profileExperienceManager;
			}
		}

		/// <summary>
		/// Gets or sets the bumps in race.
		/// </summary>
		/// <value>The bumps in race.</value>
		public float BumpsInRace { get; set; }

		/// <summary>
		/// Gets or sets the overtakes in race.
		/// </summary>
		/// <value>The overtakes in race.</value>
		public float OvertakesInRace { get; set; }

		/// <summary>
		/// Gets the item selected time.
		/// </summary>
		/// <value>The item selected time.</value>
		public DateTime ItemSelectedTime { get; private set; }

		/// <summary>
		/// Gets the item activated time.
		/// </summary>
		/// <value>The item activated time.</value>
		public DateTime ItemActivatedTime { get; private set; }

		/// <summary>
		/// Gets the item used count.
		/// </summary>
		/// <value>The item used count.</value>
		public float ItemUsedCount { get; private set; }

		/// <summary>
		/// Gets a value indicating whether this <see cref="QuaraVio.NitroChimpWTCore.ComponentAction.Analytics.ReportRaceAnalyticsAction"/>
		/// initiated bump.
		/// </summary>
		/// <value><c>true</c> if initiated bump; otherwise, <c>false</c>.</value>
		public static bool InitiatedBump { get; private set; }

		protected LevelManager LevelManager
		{
			get
			{
				// The level manager is re-resolved whenever the cached one has been disposed.
				// Unlike the other lookups, there is no CanResolve guard here.
				if (this.levelManager == null || (this.levelManager != null && this.levelManager.IsDisposed))
				{
					this.levelManager = Quavarel.Resolve<LevelManager>();
				}

				return this.levelManager;
			}
		}

		/// <summary>
		/// Gets a value indicating whether this <see cref="ReportRaceAnalyticsAction"/> start boost succeeded.
		/// </summary>
		/// <value><c>true</c> if start boost succeeded; otherwise, <c>false</c>.</value>
		public bool StartBoostSucceeded { get; private set; }

		/// <summary>
		/// Gets the boost count.
		/// </summary>
		/// <value>The boost count.</value>
		public float BoostCount { get; private set; }

		/// <summary>
		/// Gets the total boost gauge used.
		/// </summary>
		/// <value>The total boost gauge used.</value>
		public float TotalBoostGaugeUsed { get; private set; }

		/// <summary>
		/// Gets the average boost gauge used.
		/// </summary>
		/// <value>The average boost gauge used.</value>
		public float AverageBoostGaugeUsed
		{
			get
			{
				float value = 0f;

				if (this.BoostCount > 0f)
				{
					// This is the mean gauge value per manual boost, scaled by 100. For example, a
					// total of 1.5 over 3 boosts gives 50. With no boosts the result stays 0 to
					// avoid dividing by zero.
					value = (this.TotalBoostGaugeUsed / this.BoostCount) * 100f;
				}

				return value;
			}
		}

		/// <summary>
		/// Gets the boosting race percentage.
		/// </summary>
		/// <value>The boosting race percentage.</value>
		public int BoostingRacePercentage
		{
			get
			{
				int value = 0;
				// RaceTime holds a duration stored as a DateTime offset from MinValue, so
				// subtracting MinValue gives the elapsed TimeSpan.
				var raceTime = this.TrackController.PlayerTrackVehicle.RaceTime - DateTime.MinValue;

				if ((float) raceTime.TotalSeconds > 0f)
				{
					// For example, 30 seconds of boosting in a 120-second race gives 25. The cast
					// truncates toward zero, and a race time of zero returns 0.
					value = (int) ((this.EntityTarget.BoostingTime / (float) raceTime.TotalSeconds) * 100);
				}

				return value;
			}
		}

		/// <summary>
		/// Gets the max speed race percentage.
		/// </summary>
		/// <value>The max speed race percentage.</value>
		public int MaxSpeedRacePercentage
		{
			get
			{
				int value = 0;
				var raceTime = this.TrackController.PlayerTrackVehicle.RaceTime - DateTime.MinValue;

				if ((float) raceTime.TotalSeconds > 0f)
				{
					value = (int) ((this.EntityTarget.MaxSpeedTimer / (float) raceTime.TotalSeconds) * 100);
				}

				return value;
			}
		}

		/// <summary>
		/// Gets the wheelie count.
		/// </summary>
		/// <value>The wheelie count.</value>
		public int WheelieCount { get; private set; }

		/// <summary>
		/// Gets the backflip count.
		/// </summary>
		/// <value>The backflip count.</value>
		public int BackflipCount { get; private set; }

		/// <summary>
		/// Gets the frontflip count.
		/// </summary>
		/// <value>The frontflip count.</value>
		public int FrontflipCount { get; private set; }

		/// <summary>
		/// Gets the handstand count.
		/// </summary>
		/// <value>The handstand count.</value>
		public int HandstandCount { get; private set; }

		/// <summary>
		/// Gets the surf count.
		/// </summary>
		/// <value>The surf count.</value>
		public int SurfCount { get; private set; }

		/// <summary>
		/// Gets the superman count.
		/// </summary>
		/// <value>The superman count.</value>
		public int SupermanCount { get; private set; }

		/// <summary>
		/// Gets the split count.
		/// </summary>
		/// <value>The split count.</value>
		public int SplitCount { get; private set; }

		/// <summary>
		/// Gets the amazon count.
		/// </summary>
		/// <value>The amazon count.</value>
		public int AmazonCount { get; private set; }

		/// <summary>
		/// Gets the cross count.
		/// </summary>
		/// <value>The cross count.</value>
		public int CrossCount { get; private set; }

		/// <summary>
		/// Gets the total combo count.
		/// </summary>
		/// <value>The total combo count.</value>
		public static int ComboCount { get; private set; }

		/// <summary>
		/// Gets the breakdance count.
		/// </summary>
		/// <value>The breakdance count.</value>
		public int BreakdanceCount { get; private set; }

		/// <summary>
		/// Gets the cancan count.
		/// </summary>
		/// <value>The cancan count.</value>
		public int CancanCount { get; private set; }

		/// <summary>
		/// Gets the distance before crash.
		/// </summary>
		/// <value>The distance before crash.</value>
		public int MaxDistanceBeforeCrash { get; private set; }

		/// <summary>
		/// Gets the distance before crash.
		/// </summary>
		/// <value>The distance before crash.</value>
		public int MinDistanceBeforeCrash { get; private set; }

		/// <summary>
		/// Gets the distance before crash.
		/// </summary>
		/// <value>The distance before crash.</value>
		public int MeanDistanceBeforeCrash { get; private set; }

		/// <summary>
		/// Gets the pickup count.
		/// </summary>
		/// <value>The pickup count.</value>
		public int PickupCount { get; private set; }

		/// <summary>
		/// Gets the finishing place.
		/// </summary>
		/// <value>The finishing place.</value>
		public int FinishingPlace { get; private set; }

		/// <summary>
		/// Gets the score.
		/// </summary>
		/// <value>The score.</value>
		public int RaceScore { get; private set; }

		/// <summary>
		/// Gets the crashes count.
		/// </summary>
		/// <value>The crashes count.</value>
		public int TotalCrashesInRace { get; private set; }

		/// <summary>
		/// Gets the crashes while offroad count.
		/// </summary>
		/// <value>The crashes while offroad count.</value>
		public int CrashesWhileOffroad { get; private set; }

		/// <summary>
		/// Gets the falls on head.
		/// </summary>
		/// <value>The falls on head.</value>
		public int FallsOnHead { get; private set; }

		/// <summary>
		/// Gets the crash with wall.
		/// </summary>
		/// <value>The crash with wall.</value>
		public int CrashWithWall { get; private set; }

		/// <summary>
		/// Gets the crash with bomb.
		/// </summary>
		/// <value>The crash with bomb.</value>
		public int CrashWithBomb { get; private set; }

		/// <summary>
		/// Gets the crash with missile.
		/// </summary>
		/// <value>The crash with missile.</value>
		public int CrashWithMissile { get; private set; }

		/// <summary>
		/// Gets the crash with punch.
		/// </summary>
		/// <value>The crash with punch.</value>
		public int CrashWithPunch { get; private set; }

		/// <summary>
		/// Gets the crash with overtake.
		/// </summary>
		/// <value>The crash with overtake.</value>
		public int CrashWithOverTake { get; private set; }

		/// <summary>
		/// Gets the crash with spikes.
		/// </summary>
		/// <value>The crash with spikes.</value>
		public int CrashWithSpikes { get; private set; }

		/// <summary>
		/// Gets the crash with shield.
		/// </summary>
		/// <value>The crash with shield.</value>
		public int CrashWithShield { get; private set; }

		/// <summary>
		/// Gets the crash with super chilli.
		/// </summary>
		/// <value>The crash with super chilli.</value>
		public int CrashWithSuperChilli { get; private set; }

		/// <summary>
		/// Gets the oils before crash.
		/// </summary>
		/// <value>The oils before crash.</value>
		public int OilsBeforeCrash { get; private set; }

		/// <summary>
		/// Gets the oiled count.
		/// </summary>
		/// <value>The oiled count.</value>
		public int OiledCount { get; private set; }

		/// <summary>
		/// Gets the raced time.
		/// </summary>
		/// <value>The raced time.</value>
		public string RacedTime { get; private set; }

		/// <summary>
		/// Gets the time until power activation.
		/// </summary>
		/// <value>The time until power activation.</value>
		public string TimeUntilPowerActivation { get; private set; }

		/// <summary>
		/// Gets or sets the chilli count.
		/// </summary>
		/// <value>The chilli count.</value>
		public int ChilliCount { get; set; }

		/// <summary>
		/// Gets or sets the super chilli count.
		/// </summary>
		/// <value>The super chilli count.</value>
		public int SuperChilliCount { get; set; }

		/// <summary>
		/// Gets or sets the missile count.
		/// </summary>
		/// <value>The missile count.</value>
		public int MissileCount { get; set; }

		/// <summary>
		/// Gets or sets the bomb count.
		/// </summary>
		/// <value>The bomb count.</value>
		public int BombCount { get; set; }

		/// <summary>
		/// Gets or sets the shield count.
		/// </summary>
		/// <value>The shield count.</value>
		public int ShieldCount { get; set; }

		/// <summary>
		/// Gets or sets the oil count.
		/// </summary>
		/// <value>The oil count.</value>
		public int OilCount { get; set; }

		/// <summary>
		/// Gets or sets the punch count.
		/// </summary>
		/// <value>The punch count.</value>
		public int PunchCount { get; set; }

		/// <summary>
		/// Gets or sets the consumable chilli.
		/// </summary>
		/// <value>The consumable chilli.</value>
		public int ConsumableChilli { get; set; }

		/// <summary>
		/// Gets or sets the consumable super chilli.
		/// </summary>
		/// <value>The consumable super chilli.</value>
		public int ConsumableSuperChilli { get; set; }

		/// <summary>
		/// Gets or sets the type of the consumable effect.
		/// </summary>
		/// <value>The type of the consumable effect.</value>
		public PickupEffectType ConsumableEffectType { get; set; }

		/// <summary>
		/// Gets a value indicating whether this <see cref="QuaraVio.NitroChimpWTCore.ComponentAction.Analytics.ReportRaceAnalyticsAction"/> is disposable.
		/// </summary>
		/// <value><c>true</c> if is disposable; otherwise, <c>false</c>.</value>
		public override bool IsDisposable
		{
			get
			{
				return true;
			}
		}

		private IEventAggregator VehicleEventAggregator { get; set; }

		private ITricksController TricksController
		{
			get
			{
				// The tricks controller is refreshed after disposal, so this can return a new
				// controller between races. It returns null when nothing can be resolved.
				if (this.tricksController == null || (this.tricksController != null && this.tricksController.IsDisposed))
				{
					if (Quavarel.CanResolve<ITricksController>())
					{
						this.tricksController = Quavarel.Resolve<ITricksController>();
					}
				}

				return this.tricksController;
			}
		}

		private TrackController TrackController
		{
			get
			{
				if (this.trackController == null || (this.trackController != null && this.trackController.IsDisposed))
				{
					if (Quavarel.CanResolve<TrackController>())
					{
						this.trackController = Quavarel.Resolve<TrackController>();
					}
				}

				return this.trackController;
			}
		}

		private IGameAnalyticsObject GameAnalyticsObject
		{
			get
			{
				// The analytics object is resolved only once. A disposed instance is not
				// re-resolved, unlike the track and tricks controllers.
				if (this.gameAnalyticsObject == null && Quavarel.CanResolve<IGameAnalyticsObject>())
				{
					this.gameAnalyticsObject = Quavarel.Resolve<IGameAnalyticsObject>();

					if (this.gameAnalyticsObject == null)
					{
						Quavarel.LogWarning("IGameAnalyticsTestObject could not be resolved");
					}
				}

				return this.gameAnalyticsObject;
			}
		}

		public static void ReportConsumableActivation(PickupEffectType pickupEffectType, bool isConsumable)
		{
			if (!isConsumable)
			{
			}
		}

		/// <summary>
		/// Reports the complete combo.
		/// </summary>
		/// <param name="comboCompleted">Combo completed.</param>
		/// <param name="comboCount">Combo count.</param>
		public static void ReportCompleteCombo(string comboCompleted, int comboCount)
		{
			// Only combos of two or more tricks are counted.
			if (comboCount > 1)
			{
				ComboCount++;
			}
		}

		/// <summary>
		/// Reports the overtake.
		/// </summary>
		/// <param name="overtakeType">Overtake type.</param>
		/// <param name="totalTimeDraft">Total time draft.</param>
		public static void ReportOvertake(string overtakeType, float totalTimeDraft)
		{
		}

		/// <summary>
		/// Reports the complete bump.
		/// </summary>
		/// <param name="initiateBump">If set to <c>true</c> initiate bump.</param>
		public static void ReportCompleteBump(bool initiateBump)
		{
		}

		/// <summary>
		/// Reports the vehicle stuck crash.
		/// </summary>
		/// <param name="crashResponsible">Crash responsible.</param>
		/// <param name="isPlayerVehicle">If set to <c>true</c> is player vehicle.</param>
		public static void ReportVehicleStuckCrash(CrashResponsible crashResponsible, bool isPlayerVehicle)
		{
			if (crashResponsible == CrashResponsible.Stuck)
			{
			}
		}

		/// <summary>
		/// Reports the player crash.
		/// </summary>
		/// <param name="crashResponsible">Crash details.</param>
		/// <param name="isBumpKill">If set to <c>true</c> is bump kill.</param>
		public static void ReportPlayerCrash(CrashResponsible crashResponsible, bool isBumpKill = false)
		{
			ReportVehicleCrash(crashResponsible, "gameplay_race_crash", isBumpKill);
		}

		/// <summary>
		/// Reports the A.I. kill.
		/// </summary>
		/// <param name="crashResponsible">Crash responsible.</param>
		/// <param name="isBumpKill">If set to <c>true</c> is bump kill.</param>
		public static void ReportAIKill(CrashResponsible crashResponsible, bool isBumpKill = false)
		{
			ReportVehicleCrash(crashResponsible, "gameplay_race_kill", isBumpKill);
		}

		/// <summary>
		/// Reports the vehicle crash.
		/// </summary>
		/// <param name="crashReponsible">Crash details.</param>
		/// <param name="analyticName">Analytic name.</param>
		/// <param name="isBumpKill">Bump kill.</param>
		private static void ReportVehicleCrash(CrashResponsible crashReponsible, string analyticName, bool isBumpKill)
		{
			string detailCrash = crashReponsible.ToString();

			if (isBumpKill)
			{
				detailCrash = "Bump";
			}

			// Every reported crash or kill clears the static bump flag, whatever the crash type.
			InitiatedBump = false;
		}

		/// <summary>
		/// Loads the elements.
		/// </summary>
		/// <returns><c>true</c>, if elements was loaded, <c>false</c> otherwise.</returns>
		public override bool LoadElements()
		{
			// All three dependencies must be present before subscribing. Otherwise no race or
			// analytics events are hooked up and loading reports failure.
			bool loaded = this.TrackController != null && this.TricksController != null && this.DetectEnvironmentComponent != null;

			if (loaded)
			{
				Quavarel.EventAggregator.GetEvent<RaceStartEvent>().Subscribe(this.RegisterEvents);
				Quavarel.EventAggregator.GetEvent<RemoteReportStartAnalyticsEvent>().Subscribe(this.ReportDDNAStartAnalytics);
				this.ResetCounters();
			}
			else
			{
				Quavarel.LogWarning("ReportRaceAnalytisAction: Not all components are loaded");
			}

			// The short-circuit skips base.LoadElements whenever a dependency is missing.
			return loaded && base.LoadElements();
		}

		/// <summary>
		/// Dispose this instance.
		/// </summary>
		public override void Dispose()
		{
			if (!this.Disposed)
			{
				this.ResetCounters();

				// The vehicle's handlers are only unsubscribed when a vehicle aggregator was
				// captured; the global ones also when no race ever started.
				if (this.VehicleEventAggregator != null)
				{
					this.VehicleEventAggregator.GetEvent<RaceFinishedEvent>().Unsubscribe(this.UpdateRaceFinishData);
					this.VehicleEventAggregator.GetEvent<StartPowerupActivatedEvent>().Unsubscribe(this.OnConsumableActivated);
					this.VehicleEventAggregator.GetEvent<ManualBoostUsedEvent>().Unsubscribe(this.OnManualBoostActivated);
					this.VehicleEventAggregator.GetEvent<TrickCompletedEvent>().Unsubscribe(this.UpdateTrickCount);
				}
				Quavarel.EventAggregator.GetEvent<RemoteReportStartAnalyticsEvent>().Unsubscribe(this.ReportDDNAStartAnalytics);
				Quavarel.EventAggregator.GetEvent<RaceRestartEvent>().Unsubscribe(this.ResetCounters);
				Quavarel.EventAggregator.GetEvent<RaceStartEvent>().Unsubscribe(this.RegisterEvents);

				// Clear references
				this.VehicleEventAggregator = null;
				this.trackController = null;
				this.tricksController = null;

				// Clear registered events
				this.registeredAnalytics = false;

				// Clear start cached components
				this.startCharacterDefinition = null;
				this.startVehicleDefinition = null;
				this.startPlayerResources = null;
			}

			base.Dispose();
		}

		/// <summary>
		/// Executes the action. Called every frame.
		/// </summary>
		public override void ExecuteFrameUpdate()
		{
		}

		private void OnStartBoostUsed(bool succeed)
		{
			this.StartBoostSucceeded = succeed;
		}

		private void RegisterEvents()
		{
			// The vehicle event aggregator belongs to the current player vehicle, so it is looked
			// up on every race start.
			this.VehicleEventAggregator = this.TrackController.PlayerVehicle.ActionProcessor.ActionObjectEventAggregator;

			if (this.VehicleEventAggregator != null)
			{
				// Subscriptions happen only on the first race start after load.
				// registeredAnalytics stops duplicate handlers, and Dispose clears it.
				if (this.registeredAnalytics == false)
				{
					this.VehicleEventAggregator.GetEvent<RaceFinishedEvent>().Subscribe(this.UpdateRaceFinishData);
					this.VehicleEventAggregator.GetEvent<StartPowerupActivatedEvent>().Subscribe(this.OnConsumableActivated);
					this.VehicleEventAggregator.GetEvent<TrickCompletedEvent>().Subscribe(this.UpdateTrickCount);
					this.VehicleEventAggregator.GetEvent<ManualBoostUsedEvent>().Subscribe(this.OnManualBoostActivated);
					Quavarel.EventAggregator.GetEvent<RaceRestartEvent>().Subscribe(this.ResetCounters);
					this.registeredAnalytics = true;
				}
			}
		}

		private void OnConsumableActivated()
		{
			// This reads the selected power-up without a null check, although
			// ReportNewStartAnalytics does check it. Only Chilli and SuperChilli are counted here.
			switch ((PickupEffectType) this.LevelManager.LevelLoaderCache.SelectedPowerup.PowerupType)
			{
				case PickupEffectType.Chilli:
					this.ConsumableChilli += 1;
					break;

				case PickupEffectType.SuperChilli:
					this.ConsumableSuperChilli += 1;
					break;
			}
		}

		private void IncreaseCrashCount(CrashDetail crashDetail)
		{
			this.TotalCrashesInRace += 1;

			// The oiled state is sampled at crash time. It feeds "Crashes after oiled" and,
			// through OiledCount, the "Oils survived" value.
			if (this.TrackController.PlayerVehicle.IsOiled)
			{
				this.OilsBeforeCrash += 1;
			}

			switch (crashDetail.CrashResponsible)
			{
				case CrashResponsible.Spikes:
					this.CrashWithSpikes += 1;
					break;

				case CrashResponsible.Wall:
					this.CrashWithWall += 1;
					break;
					
				// Ramp and track crashes are both counted as falls on head and reported as
				// "Crashes with track". Spikes, by contrast, have no line in the "Death details"
				// report.
				case CrashResponsible.Ramp:
				case CrashResponsible.Track:
					this.FallsOnHead += 1;
					break;

				case CrashResponsible.Bomb:
					this.CrashWithBomb += 1;
					break;

				case CrashResponsible.Missile:
					this.CrashWithMissile += 1;
					break;

				case CrashResponsible.Punch:
					this.CrashWithPunch += 1;
					break;

				case CrashResponsible.Shield:
					this.CrashWithShield += 1;
					break;

				case CrashResponsible.SuperChilli:
					this.CrashWithSuperChilli += 1;
					break;

				case CrashResponsible.Offroad:
					this.CrashesWhileOffroad += 1;
					break;

				case CrashResponsible.Overtake:
					this.CrashWithOverTake += 1;
					break;
			}

			if (this.GameAnalyticsObject != null)
			{
				this.GameAnalyticsObject.ReportEvent(string.Format("Death:CrashBy:{0}", crashDetail.CrashResponsible), (float) this.EntityTarget.GetInstanceID(), this.EntityTarget.MyTransform.position);
			}
		}

		private void IncreaseOilCount()
		{
			this.OiledCount += 1;

			if (this.GameAnalyticsObject != null)
			{
				this.GameAnalyticsObject.ReportEvent("Oil:Picked", (float) this.EntityTarget.GetInstanceID(), this.EntityTarget.MyTransform.position);
			}
		}

		private void ReportGroundBoostPick(CrossGroundBoostArgument argument)
		{
		}

		private void IncreasePickupCount(PickupDetailArguments argument)
		{
			this.PickupCount += 1;

			switch (argument.ItemIndex)
			{
				case (int) PickupEffectType.Chilli:
					this.ChilliCount += 1;
					break;

				case (int) PickupEffectType.Shield:
					this.ShieldCount += 1;
					break;

				case (int) PickupEffectType.Missiles:
					this.MissileCount += 1;
					break;

				case (int) PickupEffectType.Bomb:
					this.BombCount += 1;
					break;

				case (int) PickupEffectType.Punch:
					this.PunchCount += 1;
					break;

				case (int) PickupEffectType.Oil:
					this.OilCount += 1;
					break;

				case (int) PickupEffectType.SuperChilli:
					this.SuperChilliCount += 1;
					break;
			}

			if (this.GameAnalyticsObject != null)
			{
				this.GameAnalyticsObject.ReportEvent(string.Format("Pickup:Picked:{0}", (PickupEffectType) argument.ItemIndex), (float) this.EntityTarget.GetInstanceID(), this.EntityTarget.MyTransform.position);
			}
		}

		private void UpdateRacedDistanceBeforeCrash(CrashDetail crashDetail)
		{
			// The running distance is measured relative to the current maximum, not to the
			// position of the previous crash. For example, with a max of 300 and a running
			// distance of 800, distanceNow is 500 and becomes the new max.
			var distanceNow = (int) this.TrackController.PlayerTrackVehicle.RunningDistance - this.MaxDistanceBeforeCrash;

			if (distanceNow > this.MaxDistanceBeforeCrash)
			{
				this.MaxDistanceBeforeCrash = distanceNow;
			}

			// MinDistanceBeforeCrash starts at 0 after a reset, so "less than" alone could never
			// lower it below 0. The equality test lets a zero distance overwrite it as well.
			if (distanceNow < this.MinDistanceBeforeCrash || distanceNow == 0)
			{
				this.MinDistanceBeforeCrash = distanceNow;
			}

			// This mean is the midpoint of the max and the min, using integer division, not an
			// average over all crashes. For example, a max of 500 and a min of 101 give 300.
			this.MeanDistanceBeforeCrash = (this.MaxDistanceBeforeCrash + this.MinDistanceBeforeCrash) / 2;
		}

		private void UpdateRaceFinishData(RaceFinishedEventArguments args)
		{
			if (this.TrackController == null || this.TrackController.PlayerTrackVehicle == null)
			{
				this.FinishingPlace = 0;
			}
			else
			{
				this.FinishingPlace = this.TrackController.PlayerTrackVehicle.RacePosition;
			}

			if (this.TricksController == null || this.TricksController.PlayerTrickAction == null)
			{
				this.RaceScore = 0;
			}
			else
			{
				this.RaceScore = (int) this.TricksController.PlayerTrickAction.TotalStuntScore;
			}

			// Profile stats must be updated before the HUD reporting. FinishingPlace and RaceScore
			// are set just above, and they fall back to 0 when the controllers are missing.
			this.UpdatePlayerProfileStats();
			
			if(GameHudViewModel.Instance!=null)
			{
				if (this.LevelManager.CurrentTournamentEvent != null)
				{
					if (this.LevelManager.CurrentTournamentEvent.IsSpecialOrDailyTournament)
					{
						EndgameTournamentEvent endgameTournament = this.LevelManager.CurrentTournamentEvent as EndgameTournamentEvent;

						// For special or daily tournaments, race-end analytics are sent only while
						// the current event index is before the last definition. The final race of
						// the tournament is left out here, and a regular tournament applies the
						// same rule using RaceEvents.
						if (endgameTournament != null && endgameTournament.TournamentEventDefinitions != null && this.LevelManager.TournamentResultsController.CurrentEventIndex < endgameTournament.TournamentEventDefinitions.Length - 1)
						{
							GameHudViewModel.Instance.ReportDDNARaceEndAnalytics(false);
						}
					}
					else if (this.LevelManager.TournamentResultsController.CurrentEventIndex < this.LevelManager.CurrentTournamentEvent.RaceEvents.Length - 1)
					{
						GameHudViewModel.Instance.ReportDDNARaceEndAnalytics(false);
					}
				}
			}
		}

		private void UpdatePlayerProfileStats()
		{
			if (this.ProfileManager != null && this.ProfileManager.CurrentPlayerProfile != null && this.ProfileManager.CurrentPlayerProfile.PlayerStats != null)
			{
				PlayerStats stats = this.ProfileManager.CurrentPlayerProfile.PlayerStats;
				stats.TotalPlayerRaces += 1;
				stats.UpdateAverageHazardsInRace(this.DetectEnvironmentComponent.FoundHazardsCount);
				stats.UpdateAveragePickupsInRace(this.DetectEnvironmentComponent.FoundPickupsCount);
				// AverageBoostGaugeUsed is already scaled by 100, so dividing by 100 returns the
				// raw fraction, summed from TurboTimerPercentage.
				stats.UpdateAverageBoostOverPercentage(this.AverageBoostGaugeUsed / 100f);
				stats.UpdateAverageStartBoosts();
				stats.UpdateAverageHazardsCrashed(this.CrashWithSpikes + this.CrashWithWall);
				stats.UpdateAveragePickedRacePickups(this.PickupCount);
				stats.UpdateAverageItemUsedCount(this.ItemUsedCount);
				stats.UpdateAverageBumpsInRace(this.BumpsInRace);
				stats.UpdateAverageOvertakesInRace(this.OvertakesInRace);

				if (this.StartBoostSucceeded)
				{
					stats.UpdateAverageSuccessfullStartBoost();
				}
			}
		}

		private void UpdateTrickCount(TrickCompletedEventArguments arg)
		{
			switch (arg.CompletedTrick)
			{
				case TrickType.Amazon:
					this.AmazonCount += 1;
					break;

				case TrickType.BackFlip:
					this.BackflipCount += 1;
					break;

				case TrickType.BreakDance:
					this.BreakdanceCount += 1;
					break;

				case TrickType.CanCan:
					this.CancanCount += 1;
					break;

				case TrickType.Christ:
					this.CrossCount += 1;
					break;

				case TrickType.FrontFlip:
					this.FrontflipCount += 1;
					break;

				case TrickType.HandStand:
					this.HandstandCount += 1;
					break;

				case TrickType.Split:
					this.SplitCount += 1;
					break;

				case TrickType.Superman:
					this.SupermanCount += 1;
					break;

				case TrickType.Surf:
					this.SurfCount += 1;
					break;

				case TrickType.Wheelie:
					this.WheelieCount += 1;
					break;
			}
		}

		/// <summary>
		/// Reports the start analytics.
		/// </summary>
		private void ReportStartAnalytics()
		{
			TraceContextParameterCollection contextParamCollection = new EventContextParameterCollection();

			if (this.ProfileManager != null && this.ProfileManager.CurrentPlayerProfile != null && this.ProfileManager.CurrentPlayerProfile.PlayerStats != null && this.ProfileManager.CurrentPlayerProfile.Resources != null && this.ProfileManager.CurrentPlayerProfile.Resources.HardCurrency != null && this.ProfileManager.CurrentPlayerProfile.Resources.SoftCurrency != null)
			{
				CharacterBaseDefinition character = this.ProfileManager.GetCharacterById(this.ProfileManager.CurrentPlayerProfile.SelectedCharacterId);

				if (character != null)
				{
					if (this.LevelManager != null)
					{
						if (this.LevelManager.CurrentTournamentEvent != null)
						{
							contextParamCollection.Add(new TraceContextParameter("Event Id", this.LevelManager.CurrentTournamentEvent.ProfileId));
						}
						else if (this.LevelManager.CurrentEvent != null)
						{
							contextParamCollection.Add(new TraceContextParameter("Event id", this.LevelManager.CurrentEvent.ProfileId));
						}
					}

					contextParamCollection.Add(new TraceContextParameter("Profile id", this.ProfileManager.CurrentPlayerProfile.Id));
					contextParamCollection.Add(new TraceContextParameter("username", character.Name));
					Quavarel.LogAnalytic("Run control data", contextParamCollection);
					// The same collection is reused for the next event, so it is cleared after
					// each LogAnalytic call.
					contextParamCollection.Clear();
					DateTime raceEnd = this.TrackController.RaceTime;
					contextParamCollection.AddAnalytic("Player start level", this.ProfileManager.CurrentPlayerProfile.CurrentLevel);
					contextParamCollection.AddAnalytic("Player start H.Currency", (int) this.ProfileManager.CurrentPlayerProfile.Resources.HardCurrency.Quantity);
					contextParamCollection.AddAnalytic("Player start S.Currency", (int) this.ProfileManager.CurrentPlayerProfile.Resources.SoftCurrency.Quantity);
					Quavarel.LogAnalytic("Race start data", contextParamCollection);

					// Clear for new race info
					contextParamCollection.Clear();

					// Log Motorcycle data
					MotorcyleBaseDefinition motorcycle = this.ProfileManager.GetVehicleById(this.ProfileManager.CurrentPlayerProfile.SelectedVehicleId);
					// GetVehicleById is used without a null check, so motorcycle must resolve for
					// the selected vehicle id.
					this.ReportEquipmentAnalytic(contextParamCollection, "Bike", motorcycle.Name);

					// Log Motorcycle parts
					bool ignorePart = false;

					// Front and back wheel parts are reported as a single "Wheels" entry.
					// ignorePart skips the part that follows a wheel part, so this relies on the
					// two wheel parts sitting next to each other in Parts. Any part type not
					// matched below falls back to "Engine".
					for (int i = 0; i < motorcycle.Parts.Length; i++)
					{
						if (ignorePart)
						{
							ignorePart = false;
							continue;
						}

						string partType = "Engine";
						string referencePart = motorcycle.Parts[i].PartReferencePointName;

						if (referencePart == "FrontWheelPosition" || referencePart == "BackWheelPosition")
						{
							partType = "Wheels";
							ignorePart = true;
						}
						else if (referencePart == "ChasisPosition")
						{
							partType = "Chassis";
						}
						else if (referencePart == "FrontForkPosition")
						{
							partType = "Suspension";
						}
						else if (referencePart == "ExhaustPosition")
						{
							partType = "Exhaust";
						}

						this.ReportEquipmentAnalytic(contextParamCollection, partType, motorcycle.Parts[i].PartName);
					}

					this.ReportEquipmentAnalytic(contextParamCollection, "Character", this.EntityTarget.DriverCharacter.CharacterType.ToString());

					// Log Character accessories
					for (int i = 0; i < character.Accesories.Length; i++)
					{
						string accType = "Head";
						string referencePoint = character.Accesories[i].PartReferencePointName;

						if (referencePoint == "SuitPosition")
						{
							accType = "Suit";
						}
						else if (referencePoint == "NeckPosition")
						{
							accType = "Neck";
						}

						this.ReportEquipmentAnalytic(contextParamCollection, accType, character.Accesories[i].PartName);
					}
				}
			}
			else
			{
				Quavarel.LogWarning("Omega: Reporting start analytics failed. Any of the required fields is null.");
			}
		}

		private void ReportEquipmentAnalytic(TraceContextParameterCollection collection, string partType, string partValue)
		{
			collection.Add(new TraceContextParameter("Equip Type", partType));
			collection.Add(new TraceContextParameter("Equip Name", partValue));
			// The same collection is sent once per part and then cleared, so each event carries
			// exactly one type and name pair.
			Quavarel.LogAnalytic("Race start equipment", collection);

			// Clear same collection to reuse
			collection.Clear();
		}

		/// <summary>
		/// Reports the analytics.
		/// </summary>
		private void ReportAnalytics()
		{
			TraceContextParameterCollection contextParamCollection = new EventContextParameterCollection();
			TraceContextParameterCollection collectionCrashReport = new EventContextParameterCollection(false);
			DateTime raceEnd = this.TrackController.PlayerTrackVehicle.RaceTime;

			contextParamCollection.AddAnalytic("Finishing Place", this.FinishingPlace);
			contextParamCollection.AddAnalytic("Raced time", raceEnd);
			contextParamCollection.AddAnalytic("Race score", this.RaceScore);
			contextParamCollection.AddAnalytic("Pickups x Race", this.PickupCount);
			Quavarel.LogAnalytic("Race End result", contextParamCollection);

			// Clear collection
			contextParamCollection.Clear();

			contextParamCollection.AddAnalytic("Total crashes", this.TotalCrashesInRace);
			contextParamCollection.AddAnalytic("Crashes after oiled", this.OilsBeforeCrash);
			// This assumes every crash while oiled matches a counted oil pickup. The result can go
			// negative if OiledCount lags behind.
			contextParamCollection.AddAnalytic("Oils survived", this.OiledCount - this.OilsBeforeCrash);
			Quavarel.LogAnalytic("Deaths at Race End.", contextParamCollection);

			// Clear collection
			contextParamCollection.Clear();

			contextParamCollection.AddAnalytic("Max.Dist. before crash", this.MaxDistanceBeforeCrash);
			contextParamCollection.AddAnalytic("Min.Dist. before crash", this.MinDistanceBeforeCrash);
			contextParamCollection.AddAnalytic("MeanDist. before crash", this.MeanDistanceBeforeCrash);
			Quavarel.LogAnalytic("Dist. before crash", contextParamCollection);

			// Clear collection
			contextParamCollection.Clear();

			// The boost section is sent only when at least one manual boost added a positive gauge
			// amount.
			if (this.AverageBoostGaugeUsed > 0f)
			{
				TimeSpan boostingTime = TimeSpan.FromSeconds(this.EntityTarget.BoostingTime);
				// A duration is turned into a DateTime offset from MinValue to match how the
				// race-time fields are stored.
				DateTime boostingTimeDate = DateTime.MinValue + boostingTime;
				contextParamCollection.AddAnalytic("Used at percentage", (int) this.AverageBoostGaugeUsed);
				contextParamCollection.AddAnalytic("Total used boost", (int) this.BoostCount);
				contextParamCollection.AddAnalytic("Total boosting time", boostingTimeDate);
				contextParamCollection.AddAnalytic("Race percentage boosting", this.BoostingRacePercentage);
				Quavarel.LogAnalytic("Boosting time", contextParamCollection);

				// Clear collection
				contextParamCollection.Clear();
			}

			TimeSpan maxSpeedTime = TimeSpan.FromSeconds(this.EntityTarget.MaxSpeedTimer);
			DateTime maxSpeedTimeDate = DateTime.MinValue + maxSpeedTime;
			contextParamCollection.AddAnalytic("Total Max.Speed time", maxSpeedTimeDate);
			contextParamCollection.AddAnalytic("Race percentage on MaxSpeed", this.MaxSpeedRacePercentage);
			Quavarel.LogAnalytic("Max Speed time", contextParamCollection);

			// Clear collection
			contextParamCollection.Clear();

			//--Crash detail analytics
			collectionCrashReport.AddRanged("Crashes by offroad", this.CrashesWhileOffroad);
			collectionCrashReport.AddRanged("Crashes with track", this.FallsOnHead);
			collectionCrashReport.AddRanged("Crash by wall", this.CrashWithWall);
			collectionCrashReport.AddRanged("Crash by missile", this.CrashWithMissile);
			collectionCrashReport.AddRanged("Crash by punch", this.CrashWithPunch);
			collectionCrashReport.AddRanged("Crash by Shield", this.CrashWithShield);
			collectionCrashReport.AddRanged("Crash by S.Chilli", this.CrashWithSuperChilli);
			collectionCrashReport.AddRanged("Crash by bomb", this.CrashWithBomb);
			collectionCrashReport.AddRanged("Crash by Overtake", this.CrashWithOverTake);
			Quavarel.LogAnalytic("Death details", collectionCrashReport);

			// Clear collection
			collectionCrashReport.Clear();

			//--Stunt bonus x Race
			collectionCrashReport.AddRanged("Wheelie", this.WheelieCount);
			collectionCrashReport.AddRanged("Backflip", this.BackflipCount);
			collectionCrashReport.AddRanged("Frontflip", this.FrontflipCount);
			collectionCrashReport.AddRanged("Handstand", this.HandstandCount);
			collectionCrashReport.AddRanged("Superman", this.SupermanCount);
			collectionCrashReport.AddRanged("Surf", this.SurfCount);
			collectionCrashReport.AddRanged("Split", this.SplitCount);
			collectionCrashReport.AddRanged("CanCan", this.CancanCount);
			collectionCrashReport.AddRanged("Amazon", this.AmazonCount);
			collectionCrashReport.AddRanged("Cross", this.CrossCount);
			collectionCrashReport.AddRanged("Breakdance", this.BreakdanceCount);
			Quavarel.LogAnalytic("Stunts x race", collectionCrashReport);

			// Clear collection
			collectionCrashReport.Clear();
		}

		protected MotorcyleBaseDefinition StartVehicleDefinition
		{
			get
			{
				// The vehicle, character and resources are cached on first read so that the
				// race-start values stay fixed for the whole race. Dispose clears them.
				if (this.startVehicleDefinition == null && this.ProfileManager != null && this.ProfileManager.CurrentPlayerProfile != null)
				{
					this.startVehicleDefinition = this.ProfileManager.GetVehicleById(this.ProfileManager.CurrentPlayerProfile.SelectedVehicleId);
				}

				return this.startVehicleDefinition;
			}
		}

		protected CharacterBaseDefinition StartCharacterDefinition
		{
			get
			{
				if (this.startCharacterDefinition == null && this.ProfileManager != null && this.ProfileManager.CurrentPlayerProfile != null)
				{
					this.startCharacterDefinition = this.ProfileManager.GetCharacterById(this.ProfileManager.CurrentPlayerProfile.SelectedCharacterId);
				}

				return this.startCharacterDefinition;
			}
		}

		protected PlayerResources StartPlayerResources
		{
			get
			{
				if (this.startPlayerResources == null && this.ProfileManager != null && this.ProfileManager.CurrentPlayerProfile != null && this.ProfileManager.CurrentPlayerProfile.Resources != null)
				{
					this.startPlayerResources = this.ProfileManager.CurrentPlayerProfile.Resources;
				}

				return this.startPlayerResources;
			}
		}

		/// <summary>
		/// Handles the global remote-report-start event. The platform, event code, mission id and
		/// client version are resolved once and kept for the life of this instance, because each is
		/// only refilled while empty or, for the mission id, while still negative. The tutorial
		/// flag is recomputed on every call. Callers must have a current event or tournament, since
		/// the else branch reads CurrentEvent with no null check.
		/// </summary>
		private void ReportDDNAStartAnalytics()
		{
			if (string.IsNullOrEmpty(this.ddnaPlatform))
			{
				this.ddnaPlatform = QuaraVio.NitroChimpWTCore.Controllers.ReportAnalytics.GetDDNAPlatformName();
			}

			if (string.IsNullOrEmpty(this.ddnaEventCode))
			{
				this.ddnaEventCode = string.Empty;

				if (this.LevelManager != null && this.LevelManager.CurrentTournamentEvent != null && this.LevelManager.TournamentResultsController != null)
				{
					// Tournament races are coded as the tournament code plus a one-based race
					// number. For example, code "T5" at CurrentEventIndex 2 gives "T5.3".
					this.ddnaEventCode = string.Format("{0}.{1}", this.LevelManager.CurrentTournamentEvent.EventCode, this.LevelManager.TournamentResultsController.CurrentEventIndex + 1);
				}
				else
				{
					this.ddnaEventCode = this.LevelManager.CurrentEvent.EventCode;
				}
			}

			if (this.ddnaMissionId < 0)
			{
				string missionName = this.ddnaEventCode;

				// For tournaments the mission id is looked up by the bare tournament code, not by
				// the dotted per-race code built above.
				if (this.LevelManager.CurrentTournamentEvent != null)
				{
					missionName = this.LevelManager.CurrentTournamentEvent.EventCode;
				}

				this.ddnaMissionId = QuaraVio.NitroChimpWTCore.Controllers.ReportAnalytics.GetDDNAThumbMissionId(missionName);
			}

			if (string.IsNullOrEmpty(this.ddnaClientVersion))
			{
				this.ddnaClientVersion = DeltaDNA.DDNA.Instance.ClientVersion;
			}

			this.ddnaIsTutorialEvent = this.LevelManager.CurrentTrack.EventType == TrackEventType.Tutorial;

			TraceContextParameterCollection collection = new TraceContextParameterCollection();
			collection.Add(new TraceContextParameter("clientVersion", this.ddnaClientVersion));
			collection.Add(new TraceContextParameter("isTutorial", this.ddnaIsTutorialEvent));
			collection.Add(new TraceContextParameter("missionName", this.ddnaEventCode));
			collection.Add(new TraceContextParameter("platform", this.ddnaPlatform));
			collection.Add(new TraceContextParameter("thumbMissionID", this.ddnaMissionId));

			if (this.ProfileExperienceManager != null)
			{
				// Level progress is scaled to a percentage and rounded up. For example, a progress
				// of 0.423 gives 42.3, which becomes userXp 43.
				int userXp = Mathf.CeilToInt(this.ProfileExperienceManager.GetCurrentLevelProgress(this.ProfileManager.CurrentPlayerProfile.Resources.Experience.Quantity) * 100f);
				collection.Add(new TraceContextParameter("userLevel", this.ProfileExperienceManager.CurrentPlayerLevel));
				collection.Add(new TraceContextParameter("userXP", userXp));
			}

			Quavarel.LogAnalytic("missionStarted", collection);
		}

		private void ReportNewStartAnalytics()
		{
			TraceContextParameterCollection contextParams = new TraceContextParameterCollection();

			if (this.StartVehicleDefinition != null)
			{
				int speedLv = 0;
				int accelLv = 0;
				int handlingLv = 0;
				int turboLv = 0;

				if (this.EntityTarget.MotoParts != null && this.EntityTarget.MotoParts.VehicleParameters != null)
				{
					// A parameter level of 0 or less means not upgraded yet, so the initial level
					// is reported instead.
					speedLv = this.EntityTarget.MotoParts.SpeedParameter.ParameterLevel <= 0 ? this.EntityTarget.MotoParts.SpeedParameter.InitialLevel : this.EntityTarget.MotoParts.SpeedParameter.ParameterLevel;
					accelLv = this.EntityTarget.MotoParts.AccelerationParameter.ParameterLevel <= 0 ? this.EntityTarget.MotoParts.AccelerationParameter.InitialLevel : this.EntityTarget.MotoParts.AccelerationParameter.ParameterLevel;
					handlingLv = this.EntityTarget.MotoParts.HandlingParameter.ParameterLevel <= 0 ? this.EntityTarget.MotoParts.HandlingParameter.InitialLevel : this.EntityTarget.MotoParts.HandlingParameter.ParameterLevel;
					turboLv = this.EntityTarget.MotoParts.TurboParameter.ParameterLevel <= 0 ? this.EntityTarget.MotoParts.TurboParameter.InitialLevel : this.EntityTarget.MotoParts.TurboParameter.ParameterLevel;
				}

				contextParams.Add(new TraceContextParameter("ItemID", this.StartVehicleDefinition.Name));
				contextParams.Add(new TraceContextParameter("SpeedLv", speedLv.ToString()));
				contextParams.Add(new TraceContextParameter("AccelerationLv", accelLv.ToString()));
				contextParams.Add(new TraceContextParameter("SteeringLv", handlingLv.ToString()));
				contextParams.Add(new TraceContextParameter("TurboLv", turboLv.ToString()));

				Quavarel.LogAnalytic("gameplay_start_motorcycle", contextParams);
				contextParams.Clear();
			}

			if (this.StartCharacterDefinition != null)
			{
				bool accesoryHeadFound = false;
				bool accesoryNeckFound = false;
				bool accesorySuitFound = false;
				const string TAG_ANALYTIC_SUIT = "gameplay_start_suit";
				const string TAG_ANALYTIC_HELMET = "gameplay_start_helmet";
				const string TAG_ANALYTIC_ACCESORY = "gameplay_start_accsessory";
				const string TAG_PARAM_NAME = "ItemID";
				const string TAG_PARAM_NULL = "None";
				contextParams.Add(new TraceContextParameter(TAG_PARAM_NAME, this.StartCharacterDefinition.CharacterType.ToString()));
				Quavarel.LogAnalytic("gameplay_start_character", contextParams);
				contextParams.Clear();

				// Accesories
				for (int i = 0; i < this.StartCharacterDefinition.Accesories.Length; i++)
				{
					CharacterPart characterPart = this.StartCharacterDefinition.Accesories[i];

					if (characterPart != null)
					{
						string tagAnalytic = string.Empty;
						string referencePoint = characterPart.PartReferencePointName;

						// This is an if, not an else if, so a suit is also checked against the
						// head and neck branches. Those cannot match the same reference point. A
						// part with any other reference point is logged under an empty tag.
						if (referencePoint == "SuitPosition")
						{
							accesorySuitFound = true;
							tagAnalytic = TAG_ANALYTIC_SUIT;
						}

						if (referencePoint == "HeadPosition")
						{
							accesoryHeadFound = true;
							tagAnalytic = TAG_ANALYTIC_HELMET;
						}
						else if (referencePoint == "NeckPosition")
						{
							accesoryNeckFound = true;
							tagAnalytic = TAG_ANALYTIC_ACCESORY;
						}

						contextParams.Add(new TraceContextParameter(TAG_PARAM_NAME, characterPart.PartName));
						Quavarel.LogAnalytic(tagAnalytic, contextParams);
						contextParams.Clear();
					}
				}

				//Accesories NULL
				contextParams.Add(new TraceContextParameter(TAG_PARAM_NAME, TAG_PARAM_NULL));

				if (!accesorySuitFound)
				{
					Quavarel.LogAnalytic(TAG_ANALYTIC_SUIT, contextParams);
				}

				if (!accesoryHeadFound)
				{
					Quavarel.LogAnalytic(TAG_ANALYTIC_HELMET, contextParams);
				}

				if (!accesoryNeckFound)
				{
					Quavarel.LogAnalytic(TAG_ANALYTIC_ACCESORY, contextParams);
				}

				contextParams.Clear();
			}

			if (this.StartPlayerResources != null)
			{
				contextParams.AddRanged("CoinsAtRaceStart", Mathf.RoundToInt(this.StartPlayerResources.SoftCurrency.Quantity));
				contextParams.AddRanged("GemsAtRaceStart", Mathf.RoundToInt(this.StartPlayerResources.HardCurrency.Quantity));
				Quavarel.LogAnalytic("gameplay_start_wallet", contextParams);
				contextParams.Clear();
			}

			string PowerupName;
			PickupEffectType PowerupType = PickupEffectType.None;
			PowerupName = PowerupType.ToString();

			if (this.LevelManager.LevelLoaderCache.SelectedPowerup != null)
			{
				PowerupName = ((PickupEffectType) this.LevelManager.LevelLoaderCache.SelectedPowerup.PowerupType).ToString();
			}

			contextParams.Add(new TraceContextParameter("SelectedConsumable", PowerupName));
			Quavarel.LogAnalytic("gameplay_start_consumable", contextParams);
			contextParams.Clear();
		}

		private void LogPowerSelectionTime(SubActionFiredArgument argument)
		{
			this.ItemSelectedTime = DateTime.Now;
			this.canRegisterPowerUse = true;
		}

		private void OnManualBoostActivated()
		{
			this.TotalBoostGaugeUsed += this.EntityTarget.TurboTimerPercentage;
			this.BoostCount += 1f;
		}

		private void ReportPowerActivationTime()
		{
			this.ItemActivatedTime = DateTime.Now;
			this.ItemUsedCount += 1f;
			// The activation time is measured from the last power selection time. ItemSelectedTime
			// is DateTime.MinValue if no selection was logged.
			TimeSpan timeToActiveThePower = this.ItemActivatedTime - this.ItemSelectedTime;
			DateTime activationTimeString = DateTime.MinValue + timeToActiveThePower;
			this.canRegisterPowerUse = false;
		}

		private void ReportNewRaceEndAnalytics()
		{
			TraceContextParameterCollection traceParams = new GameContextParameterCollection();

			if (this.LevelManager != null && this.LevelManager.CurrentEvent != null && !string.IsNullOrEmpty(this.LevelManager.CurrentEvent.Name))
			{
				//-Report end race in ProfileId
				TrackEventType eventType = this.LevelManager.CurrentEvent.EventType;
				traceParams.Add(new TraceContextParameter("EventID", this.LevelManager.CurrentEvent.EventCode));
				traceParams.Add(new TraceContextParameter("Type", this.LevelManager.CurrentEvent.EventType.ToString()));
				Quavarel.LogAnalytic("gameplay_end", traceParams);

				// Clear collection for reuse
				traceParams.Clear();

				// A FinishingPlace of 0 means no player track vehicle was found at finish, so no
				// rank event is sent in that case.
				if (this.FinishingPlace > 0)
				{
					traceParams.Add(new TraceContextParameter("EventID", this.LevelManager.CurrentEvent.EventCode));
					traceParams.Add(new TraceContextParameter("PlayerPosition", this.FinishingPlace.ToString()));
					Quavarel.LogAnalytic("gameplay_end_rank", traceParams);

					// Clear collection for reuse
					traceParams.Clear();
				}

				if (this.TrackController != null && this.TrackController.PlayerTrackVehicle != null)
				{
					DateTime raceTime = this.TrackController.PlayerTrackVehicle.RaceTime;

					// Tournaments
					if (eventType == TrackEventType.TimeAttack)
					{
						raceTime = this.TrackController.PlayerTrackVehicle.RaceCountdownTime;
					}
					else if (eventType == TrackEventType.StyleCup)
					{
						raceTime = DateTime.MinValue;
					}

					traceParams.Add(new TraceContextParameter("EventID", this.LevelManager.CurrentEvent.EventCode));
					traceParams.AddRanged("RaceTime", raceTime);
					Quavarel.LogAnalytic("gameplay_end_time", traceParams);

					// Clear collection for reuse
					traceParams.Clear();
				}

				//-Report stunt score
				if (eventType == TrackEventType.StyleCup && this.TricksController != null && this.TricksController.PlayerTrickAction != null)
				{
					traceParams.Add(new TraceContextParameter("EventID", this.LevelManager.CurrentEvent.EventCode));
					int stuntScore = Mathf.RoundToInt(this.TricksController.PlayerTrickAction.TotalStuntScore);
					traceParams.AddRanged("PlayerScore", this.RaceScore);
					Quavarel.LogAnalytic("gameplay_end_stunt_score", traceParams);

					// Clear collection for reuse
					traceParams.Clear();
				}

				//-Report stunt collection
				traceParams.Add(new TraceContextParameter("EventID", this.LevelManager.CurrentEvent.EventCode));
				traceParams.AddRanged("Wheelie", this.WheelieCount);
				traceParams.AddRanged("Flips", this.BackflipCount + this.FrontflipCount);
				traceParams.AddRanged("Stunts", this.HandstandCount + this.SupermanCount + this.SurfCount + this.SplitCount + this.AmazonCount + this.CrossCount);
				Quavarel.LogAnalytic("Stunts x race", traceParams);

				// Clear collection for reuse
				traceParams.Clear();

				//-Report stunt combos
				traceParams.Add(new TraceContextParameter("EventID", this.LevelManager.CurrentEvent.EventCode));
				// ComboCount is static, so it is shared by all instances. It is only reset through
				// ResetCounters.
				traceParams.AddRanged("Count", ReportRaceAnalyticsAction.ComboCount);
				Quavarel.LogAnalytic("Stunts combos", traceParams);

				// Clear collection for reuse
				traceParams.Clear();

				//-Report boost count
				traceParams.Add(new TraceContextParameter("EventID", this.LevelManager.CurrentEvent.EventCode));
				traceParams.AddRanged("Count", (int) this.BoostCount);
				Quavarel.LogAnalytic("gameplay_end_boost_count", traceParams);

				// Clear collection for reuse
				traceParams.Clear();

				//-Report consumable usage
				traceParams.Add(new TraceContextParameter("EventID", this.LevelManager.CurrentEvent.EventCode));

				// Only one consumable type is reported. Chilli takes precedence over Super Chilli
				// when both counts are positive.
				if (this.ConsumableChilli > 0)
				{
					this.ConsumableEffectType = PickupEffectType.Chilli;
					traceParams.Add(new TraceContextParameter("Type", this.ConsumableEffectType.ToString()));
					traceParams.AddRanged("Count", this.ConsumableChilli);
				}
				else if (this.ConsumableSuperChilli > 0)
				{
					this.ConsumableEffectType = PickupEffectType.SuperChilli;
					traceParams.Add(new TraceContextParameter("Type", this.ConsumableEffectType.ToString()));
					traceParams.AddRanged("Count", this.ConsumableSuperChilli);
				}
				else
				{
					this.ConsumableEffectType = PickupEffectType.None;
					traceParams.Add(new TraceContextParameter("Type", this.ConsumableEffectType.ToString()));
					traceParams.AddRanged("Count", 0);
				}

				Quavarel.LogAnalytic("active_power_activated", traceParams);

				// Clear collection for reuse
				traceParams.Clear();
			}
		}

		private void UpdateBumpsInRace()
		{
			this.BumpsInRace += 1f;
		}

		private void UpdateOvertakesInRace()
		{
			this.OvertakesInRace += 1f;
		}

		/// <summary>
		/// Resets the counters.
		/// </summary>
		private void ResetCounters()
		{
			Quavarel.Log("Omega: Reset analytics counters.");
			this.WheelieCount = 0;
			this.BackflipCount = 0;
			this.FrontflipCount = 0;
			this.HandstandCount = 0;
			this.SurfCount = 0;
			this.SupermanCount = 0;
			this.SplitCount = 0;
			this.AmazonCount = 0;
			this.CrossCount = 0;
			this.BreakdanceCount = 0;
			this.CancanCount = 0;
			ReportRaceAnalyticsAction.ComboCount = 0;
			this.MaxDistanceBeforeCrash = 0;
			this.MinDistanceBeforeCrash = 0;
			this.MeanDistanceBeforeCrash = 0;
			this.PickupCount = 0;
			this.FinishingPlace = 0;
			this.RaceScore = 0;
			this.TotalCrashesInRace = 0;
			this.CrashesWhileOffroad = 0;
			this.FallsOnHead = 0;
			this.CrashWithWall = 0;
			this.CrashWithSpikes = 0;
			this.CrashWithMissile = 0;
			this.CrashWithPunch = 0;
			this.CrashWithShield = 0;
			this.CrashWithSuperChilli = 0;
			this.CrashWithBomb = 0;
			this.OilsBeforeCrash = 0;
			this.OiledCount = 0;
			this.BoostCount = 0f;
			this.TotalBoostGaugeUsed = 0f;
			this.ChilliCount = 0;
			this.SuperChilliCount = 0;
			this.MissileCount = 0;
			this.BombCount = 0;
			this.OilCount = 0;
			this.ShieldCount = 0;
			this.PunchCount = 0;
			this.ItemUsedCount = 0f;
			this.BumpsInRace = 0f;
			this.OvertakesInRace = 0f;
			this.RacedTime = string.Empty;
			this.TimeUntilPowerActivation = string.Empty;
			this.ConsumableChilli = 0;
			this.ConsumableSuperChilli = 0;
			this.canRegisterPowerUse = false;
			this.StartBoostSucceeded = false;
		}
	}
}
