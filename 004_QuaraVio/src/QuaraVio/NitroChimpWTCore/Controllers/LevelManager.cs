namespace QuaraVio.NitroChimpWTCore.Controllers
{
	using System;
	using System.Collections;
	using System.Collections.Generic;

	using QuaraVio.ActionProcessing;
	using QuaraVio.Contracts.AssetBundle;
	using QuaraVio.Core;
	using QuaraVio.Core.Interfaces;
	using QuaraVio.Core.Util;
	using QuaraVio.NitroChimpWTCore.ComponentAction.Character;
	using QuaraVio.NitroChimpWTCore.ComponentAction.Movement;
	using QuaraVio.NitroChimpWTCore.ComponentAction.Vehicle;
	using QuaraVio.NitroChimpWTCore.Controllers.RaceEvents;
	using QuaraVio.NitroChimpWTCore.Controllers.Tournament;
	using QuaraVio.NitroChimpWTCore.Events;
	using QuaraVio.NitroChimpWTCore.Interfaces;
	using QuaraVio.NitroChimpWTCore.Interfaces.Repository;
	using QuaraVio.NitroChimpWTCore.Model;

	using UnityEngine;

	/// <summary>
	/// Runs the levels of the game. It prepares an event in the loader cache (the event, the track
	/// with the event's settings, the player's and the rivals' bikes and characters), loads the
	/// track scene, and once the scene announces itself spawns the racers and hands them to the
	/// track controller. It starts the start countdown, restarts the race, advances and closes
	/// tournaments, goes back to the map or to the store, and answers what the race screens ask
	/// about the current event (cups held, cup conditions). One lives for the whole game and is
	/// registered as a singleton.
	/// </summary>
	public class LevelManager : BaseBehaviour
	{
		#region Constants

		/// <summary>
		/// Steps of the start countdown (3, 2, 1), one second apart, before the race starts.
		/// </summary>
		private const int COUNTDOWN_STEPS = 3;

		private const float COUNTDOWN_STEP_TIME = 1f;

		private const string LEVEL_ROOT_TAG = "LevelRoot";

		#endregion

		#region Private Members

		private static LevelManager instance;

		private ILevelLoaderCache levelLoaderCache;
		private ILevelLoader levelLoader;
		private IStoreLoader storeLoader;
		private ProfileManager profileManager;
		private TournamentResultsController tournamentResultsController;
		private TrackController trackController;
		private ISocial social;
		private IAgentPlayerProfileAsync playerProfileAgent;

		/// <summary>
		/// The race vehicles spawned for the current race, the player's first.
		/// </summary>
		private readonly List<IVehicleActionObject> raceVehicles = new List<IVehicleActionObject>();

		private bool raceSetupPending;
		private bool networkRacersPending;
		private Coroutine countdownRoutine;

		#endregion

		#region Public Properties

		/// <summary>
		/// The level manager alive, null before it wakes and after it is destroyed.
		/// </summary>
		public static LevelManager Instance
		{
			get { return instance; }
		}

		public ILevelLoaderCache LevelLoaderCache
		{
			get
			{
				if (levelLoaderCache == null && Quavarel.CanResolve<ILevelLoaderCache>())
				{
					levelLoaderCache = Quavarel.Resolve<ILevelLoaderCache>();
				}

				return levelLoaderCache;
			}
		}

		public ProfileManager ProfileManager
		{
			get
			{
				if (profileManager == null && Quavarel.CanResolve<ProfileManager>())
				{
					profileManager = Quavarel.Resolve<ProfileManager>();
				}

				return profileManager;
			}
		}

		public TournamentResultsController TournamentResultsController
		{
			get
			{
				if (tournamentResultsController == null && Quavarel.CanResolve<TournamentResultsController>())
				{
					tournamentResultsController = Quavarel.Resolve<TournamentResultsController>();
				}

				return tournamentResultsController;
			}
		}

		/// <summary>
		/// The event being played (a single race, or the tournament stage being run).
		/// </summary>
		public RaceEvent CurrentEvent
		{
			get { return LevelLoaderCache != null ? LevelLoaderCache.CurrentEvent : null; }
			set
			{
				if (LevelLoaderCache != null)
				{
					LevelLoaderCache.CurrentEvent = value;
				}
			}
		}

		/// <summary>
		/// The track being raced, with the settings of the current event.
		/// </summary>
		public Track CurrentTrack
		{
			get { return LevelLoaderCache != null ? LevelLoaderCache.CurrentTrack : null; }
			set
			{
				if (LevelLoaderCache != null)
				{
					LevelLoaderCache.CurrentTrack = value;
				}
			}
		}

		/// <summary>
		/// The tournament being played, null for a single race.
		/// </summary>
		public TournamentEvent CurrentTournamentEvent
		{
			get { return LevelLoaderCache != null ? LevelLoaderCache.CurrentTournamentEvent : null; }
			set
			{
				if (LevelLoaderCache != null)
				{
					LevelLoaderCache.CurrentTournamentEvent = value;
					LevelLoaderCache.LoadingTournament = value != null;
				}
			}
		}

		/// <summary>
		/// Score events are judged by points: tournaments and style cups.
		/// </summary>
		public bool IsScoreEvent
		{
			get
			{
				return CurrentTournamentEvent != null ||
					(CurrentEvent != null && (CurrentEvent is TournamentEvent || CurrentEvent.EventType == TrackEventType.StyleCup));
			}
		}

		/// <summary>
		/// Bronze: the tournament won, or first place in the current event.
		/// </summary>
		public bool HasBronceTrophy
		{
			get { return HasTrophy(0); }
		}

		/// <summary>
		/// Silver: bronze and the cap 1 reached (tournament points, best points of a style cup, or
		/// best time of a timed event).
		/// </summary>
		public bool HasSilverTrophy
		{
			get { return HasTrophy(1); }
		}

		/// <summary>
		/// Gold: silver and the cap 2 reached.
		/// </summary>
		public bool HasGoldTrophy
		{
			get { return HasTrophy(2); }
		}

		/// <summary>
		/// The time to beat for silver in a timed event; DateTime.MinValue for score events.
		/// </summary>
		public DateTime SilverTrophyCondition
		{
			get { return GetTrophyTimeCondition(1); }
		}

		/// <summary>
		/// The time to beat for gold in a timed event; DateTime.MinValue for score events.
		/// </summary>
		public DateTime GoldTrophyCondition
		{
			get { return GetTrophyTimeCondition(2); }
		}

		/// <summary>
		/// The points for silver in a score event (the tournament's caps in a tournament); 0 for
		/// timed events.
		/// </summary>
		public float SilverTrophyConditionScore
		{
			get { return GetTrophyScoreCondition(1); }
		}

		/// <summary>
		/// The points for gold in a score event (the tournament's caps in a tournament); 0 for
		/// timed events.
		/// </summary>
		public float GoldTrophyConditionScore
		{
			get { return GetTrophyScoreCondition(2); }
		}

		#endregion

		#region Protected Properties

		/// <summary>
		/// The scene loader; a disposed one (gone with its scene) is resolved again.
		/// </summary>
		protected ILevelLoader LevelLoader
		{
			get
			{
				if (levelLoader == null || levelLoader.IsDisposed)
				{
					levelLoader = null;
					if (Quavarel.CanResolve<ILevelLoader>())
					{
						levelLoader = Quavarel.Resolve<ILevelLoader>();
						if (levelLoader != null && levelLoader.IsDisposed)
						{
							levelLoader = null;
						}
					}
				}

				return levelLoader;
			}
		}

		protected IStoreLoader StoreLoader
		{
			get
			{
				if (storeLoader == null || storeLoader.IsDisposed)
				{
					storeLoader = null;
					if (Quavarel.CanResolve<IStoreLoader>())
					{
						storeLoader = Quavarel.Resolve<IStoreLoader>();
						if (storeLoader != null && storeLoader.IsDisposed)
						{
							storeLoader = null;
						}
					}
				}

				return storeLoader;
			}
		}

		/// <summary>
		/// The track controller of the race scene; null outside a race.
		/// </summary>
		protected TrackController TrackController
		{
			get
			{
				if (trackController == null || trackController.IsDisposed)
				{
					trackController = null;
					if (Quavarel.CanResolve<TrackController>())
					{
						trackController = Quavarel.Resolve<TrackController>();
						if (trackController != null && trackController.IsDisposed)
						{
							trackController = null;
						}
					}
				}

				return trackController;
			}
		}

		protected ISocial Social
		{
			get
			{
				if (social == null && Quavarel.CanResolve<ISocial>())
				{
					social = Quavarel.Resolve<ISocial>();
				}

				return social;
			}
		}

		protected IAgentPlayerProfileAsync PlayerProfileAgent
		{
			get
			{
				if (playerProfileAgent == null && Quavarel.CanResolve<IAgentPlayerProfileAsync>())
				{
					playerProfileAgent = Quavarel.Resolve<IAgentPlayerProfileAsync>();
				}

				return playerProfileAgent;
			}
		}

		protected static IAssetBundleManager AssetBundleManager
		{
			get
			{
				IAssetBundleManager assetBundleManager = null;
				if (Quavarel.CanResolve<IAssetBundleManager>())
				{
					assetBundleManager = Quavarel.Resolve<IAssetBundleManager>();
					if (assetBundleManager != null && assetBundleManager.IsDisposed)
					{
						assetBundleManager = null;
					}
				}

				return assetBundleManager;
			}
		}

		#endregion

		#region Static Methods

		/// <summary>
		/// A race time in the short stopwatch form, e.g. MinValue plus 83.45 s gives "01:23.450".
		/// </summary>
		public static string ConvertToRaceTime(DateTime raceTime)
		{
			return raceTime.ConvertToShortStopWatchString();
		}

		/// <summary>
		/// The character with the given id, or null when none (or no array) matches.
		/// </summary>
		public static CharacterBaseDefinition GetCharacterById(CharacterBaseDefinition[] characters, string characterId)
		{
			CharacterBaseDefinition characterFound = null;
			if (characters != null)
			{
				for (int i = 0; i < characters.Length; i++)
				{
					if (characters[i] != null && characters[i].Id == characterId)
					{
						characterFound = characters[i];
						break;
					}
				}
			}

			return characterFound;
		}

		/// <summary>
		/// The pickups that can appear on the track: its pickup types without None; an empty array
		/// when the track has none.
		/// </summary>
		public static PickupEffectType[] PickupEffectsTrack(Track track)
		{
			var pickups = new List<PickupEffectType>();
			if (track != null && track.PickupTypes != null)
			{
				for (int i = 0; i < track.PickupTypes.Length; i++)
				{
					if (track.PickupTypes[i] != PickupEffectType.None && !pickups.Contains(track.PickupTypes[i]))
					{
						pickups.Add(track.PickupTypes[i]);
					}
				}
			}

			return pickups.ToArray();
		}

		/// <summary>
		/// The number of stages of a tournament: the stage definitions of an endgame tournament, the
		/// race events of any other; 0 for none.
		/// </summary>
		public static int GetTournamentStageCount(TournamentEvent tournament)
		{
			int stageCount = 0;
			if (tournament != null)
			{
				var endgameTournament = tournament as EndgameTournamentEvent;
				if (endgameTournament != null)
				{
					stageCount = endgameTournament.TournamentEventDefinitions != null ? endgameTournament.TournamentEventDefinitions.Length : 0;
				}
				else
				{
					stageCount = tournament.RaceEvents != null ? tournament.RaceEvents.Length : 0;
				}
			}

			return stageCount;
		}

		/// <summary>
		/// The results controller of the race in progress: the one registered, or else a new one for
		/// the event type of the current track (speed, style, time attack, head to head or
		/// tutorial), placed under the level root so it goes with the level. Null when there is no
		/// track to race.
		/// </summary>
		public static IRaceRewardsController FactoryRaceRewardsController()
		{
			IRaceRewardsController rewardsController = null;
			if (Quavarel.CanResolve<IRaceRewardsController>())
			{
				rewardsController = Quavarel.Resolve<IRaceRewardsController>();
				var controllerBehaviour = rewardsController as BaseBehaviour;
				if (controllerBehaviour == null || controllerBehaviour.IsDisposed)
				{
					rewardsController = null;
				}
			}

			if (rewardsController == null)
			{
				rewardsController = CreateResultsController();
			}

			return rewardsController;
		}

		/// <summary>
		/// The lap position calculator of the race in progress: the results controller, which ranks
		/// the racers by the rule of its event type.
		/// </summary>
		public static ILapPositionCalculator FactoryPositionCalculator()
		{
			return FactoryRaceRewardsController() as ILapPositionCalculator;
		}

		/// <summary>
		/// Loads a character for display under the given transform and calls back with it, or with
		/// null when its prefab cannot be loaded. With loadAccessories its gear is put on before the
		/// call back.
		/// </summary>
		public static void InstanceBasicCharacterFromPrefabPathAsync(CharacterBaseDefinition characterDefinition, Transform parentTransform, bool loadAccessories, Action<Character> actionResult)
		{
			if (characterDefinition == null)
			{
				Quavarel.LogError("LevelManager: no character definition to instance");
				if (actionResult != null)
				{
					actionResult(null);
				}
				return;
			}

			IAssetBundleManager assetBundleManager = AssetBundleManager;
			string path = !string.IsNullOrEmpty(characterDefinition.CharacterPrefabAbsolutePath) &&
				(assetBundleManager == null || assetBundleManager.UseBuildResources)
					? characterDefinition.CharacterPrefabAbsolutePath
					: characterDefinition.CharacterBundleAbsolutePath;
			if ((string.IsNullOrEmpty(path) && !string.IsNullOrEmpty(characterDefinition.CharacterPrefabAbsolutePath)) ||
				path.IsNullOrEqualTo("bundle://"))
			{
				path = characterDefinition.CharacterPrefabAbsolutePath;
			}

			LoadPrefabInstance(string.IsNullOrEmpty(path) ? path : path.GetResourcesRelativePath(), parentTransform, characterGameObject =>
			{
				Character character = null;
				if (characterGameObject != null)
				{
					character = characterGameObject.GetComponent<Character>();
					if (character == null)
					{
						character = (Character)characterGameObject.AddComponent(typeof(Character));
					}

					if (parentTransform != null)
					{
						characterGameObject.transform.parent = parentTransform;
						characterGameObject.transform.localPosition = Vector3.zero;
						characterGameObject.transform.localRotation = Quaternion.identity;
					}
				}

				if (character != null && loadAccessories)
				{
					LoadCharacterAction.LoadAccessoriesAsync(characterDefinition.Accesories, character, () =>
					{
						if (actionResult != null)
						{
							actionResult(character);
						}
					});
				}
				else if (actionResult != null)
				{
					actionResult(character);
				}
			});
		}

		/// <summary>
		/// Loads a bike for display with its parts and its rider (idle on the bike) and calls back
		/// with it, or with null when its frame cannot be loaded.
		/// </summary>
		public static void InstanceBasicVehicleFromPrefabPathAsync(MotorcyleBaseDefinition vehicleDefinition, CharacterBaseDefinition characterDefinition, Action<IVehicleActionObject> actionResult)
		{
			InstanceVehicleFromPrefabPathAsync(vehicleDefinition, characterDefinition, false, actionResult);
		}

		/// <summary>
		/// Loads the bike frame, its parts and its rider: the display rider, or the racing rider for
		/// a race vehicle. Always calls back once.
		/// </summary>
		private static void InstanceVehicleFromPrefabPathAsync(MotorcyleBaseDefinition vehicleDefinition, CharacterBaseDefinition characterDefinition, bool raceVehicle, Action<IVehicleActionObject> actionResult, bool playerVehicle = false)
		{
			if (vehicleDefinition == null)
			{
				Quavarel.LogError("LevelManager: no vehicle definition to instance");
				if (actionResult != null)
				{
					actionResult(null);
				}
				return;
			}

			LoadPrefabInstance(vehicleDefinition.FramePrefabRelativePath, null, vehicleGameObject =>
			{
				Motorcycle vehicle = vehicleGameObject != null ? vehicleGameObject.GetComponent<Motorcycle>() : null;
				if (vehicle == null || vehicle.IsDisposed)
				{
					if (vehicleGameObject != null)
					{
						Destroy(vehicleGameObject);
					}

					Quavarel.LogError(string.Format("LevelManager: vehicle {0} has no motorcycle frame", vehicleDefinition.Id));
					if (actionResult != null)
					{
						actionResult(null);
					}
					return;
				}

				Action loadRider = () =>
				{
					if (characterDefinition != null && vehicle.ActionProcessor != null)
					{
						IEntityAction loadCharacter;
						if (raceVehicle)
						{
							loadCharacter = new LoadCharacterAction { CharacterDefinition = characterDefinition };
						}
						else
						{
							loadCharacter = new LoadBasicCharacterAction { CharacterDefinition = characterDefinition };
						}

						vehicle.ActionProcessor.AddAction(loadCharacter);
					}

					if (actionResult != null)
					{
						actionResult(vehicle);
					}
				};

				// The parts loader sets up the player's props, and calls back (taking the gears) only
				// when it has parts to load.
				vehicle.IsPlayer = playerVehicle;
				if (vehicleDefinition.Parts != null && vehicleDefinition.Parts.Length > 0)
				{
					vehicle.LoadVehiclePartsAsync(vehicleDefinition.Parts, false, loadRider);
				}
				else
				{
					vehicle.LoadVehiclePartsAsync(null, false, null);
					vehicle.RefreshGears();
					loadRider();
				}
			});
		}

		/// <summary>
		/// Loads a prefab through the asset bundle manager (which hands back the scene object) or
		/// from the built-in resources (instantiated here) and calls back with the object, or null.
		/// </summary>
		private static void LoadPrefabInstance(string resourcePath, Transform parentTransform, Action<GameObject> actionResult)
		{
			IAssetBundleManager assetBundleManager = AssetBundleManager;
			if (assetBundleManager != null)
			{
				assetBundleManager.LoadFromResourcePathAsync(resourcePath, parentTransform, null, (loadedObject, data) =>
				{
					actionResult(loadedObject as GameObject);
				});
			}
			else
			{
				GameObjectExtensions.LoadFromResourcePathAsync(resourcePath, prefab =>
				{
					GameObject instanceObject = null;
					if (prefab != null)
					{
						instanceObject = Instantiate(prefab) as GameObject;
						if (instanceObject != null && parentTransform != null)
						{
							instanceObject.transform.parent = parentTransform;
						}
					}

					actionResult(instanceObject);
				});
			}
		}

		/// <summary>
		/// A results controller for the event type of the event's track (else the track scene's),
		/// or null without a track.
		/// Each controller registers itself as the IRaceRewardsController when created.
		/// </summary>
		private static IRaceRewardsController CreateResultsController()
		{
			Track track = null;
			if (instance != null && instance.CurrentTrack != null)
			{
				track = instance.CurrentTrack;
			}
			else if (instance != null && instance.TrackController != null)
			{
				track = instance.TrackController.TrackInfo;
			}

			if (track == null)
			{
				return null;
			}

			var controllerObject = new GameObject("RaceResultsController");
			GameObject levelRoot = GameObject.FindGameObjectWithTag(LEVEL_ROOT_TAG);
			if (levelRoot != null)
			{
				controllerObject.transform.parent = levelRoot.transform;
			}

			RaceResultsController resultsController;
			switch (track.EventType)
			{
				case TrackEventType.Tutorial:
					var tutorialController = controllerObject.AddComponent<TutorialResultsController>();
					tutorialController.SetupTutorialStage(track.TutorialStage);
					resultsController = tutorialController;
					break;
				case TrackEventType.StyleCup:
					resultsController = controllerObject.AddComponent<StyleRaceResultsController>();
					break;
				case TrackEventType.TimeAttack:
					resultsController = controllerObject.AddComponent<TimeAttackResultsControlller>();
					break;
				case TrackEventType.HeadToHead:
					resultsController = controllerObject.AddComponent<HeadToHeadRaceResultsController>();
					break;
				default:
					resultsController = controllerObject.AddComponent<SpeedRaceResultsController>();
					break;
			}

			Quavarel.Log(string.Format("Results controller {0} created for {1}", resultsController.GetType().Name, track.EventType));
			return resultsController;
		}

		/// <summary>
		/// The stage of a tournament at the given index, or null past its last stage.
		/// </summary>
		private static RaceEvent GetTournamentStage(TournamentEvent tournament, int stageIndex)
		{
			RaceEvent stage = null;
			if (tournament != null && stageIndex >= 0 && stageIndex < GetTournamentStageCount(tournament))
			{
				var endgameTournament = tournament as EndgameTournamentEvent;
				if (endgameTournament != null)
				{
					stage = endgameTournament.TournamentEventDefinitions[stageIndex];
				}
				else if (tournament.RaceEvents[stageIndex] != null)
				{
					stage = tournament.RaceEvents[stageIndex].Definition;
				}
			}

			return stage;
		}

		/// <summary>
		/// A copy of the event's track with the event's settings: type, laps, racers, time, surface,
		/// pickups, reward caps, bike caps and hard currency reward; the event's other rewards when it
		/// overrides them. Null when the event has no track.
		/// </summary>
		private static Track BuildEventTrack(RaceEvent raceEvent)
		{
			if (raceEvent == null || raceEvent.EventTrack == null || raceEvent.EventTrack.Definition == null)
			{
				return null;
			}

			Track source = raceEvent.EventTrack.Definition;
			var track = new Track
			{
				Name = source.Name,
				TrackSceneName = source.TrackSceneName,
				BundleTrackSceneName = source.BundleTrackSceneName,
				HudMapPath = source.HudMapPath,
				BackgroundMusicPath = source.BackgroundMusicPath,
				TimeTopProgressBar = source.TimeTopProgressBar,
				HasRamps = source.HasRamps,
				HasHazards = source.HasHazards,
				HasBoost = source.HasBoost,
				CashReward = source.CashReward,
				BronzeCupCashAddPercentage = source.BronzeCupCashAddPercentage,
				SilverCupCashAddPercentage = source.SilverCupCashAddPercentage,
				GoldCupCashAddPercentage = source.GoldCupCashAddPercentage,
				CashPercentageOnLoss = source.CashPercentageOnLoss,
				ExperienceReward = source.ExperienceReward,
				ExpPercentageOnLoss = source.ExpPercentageOnLoss,
				TicketReward = source.TicketReward,
				HardCurrencyReward = source.HardCurrencyReward,
				RewardCaps = source.RewardCaps,
				MaxParamsAllowed = source.MaxParamsAllowed,
				PickupTypes = source.PickupTypes,
				DefaultSurfaceType = source.DefaultSurfaceType,
				TutorialStage = source.TutorialStage,
				TotalLaps = source.TotalLaps,
				TimeLimit = source.TimeLimit,
			};

			track.EventID = raceEvent.ProfileId;
			track.EventType = raceEvent.EventType;
			track.TotalRacers = raceEvent.TotalRacers;
			if (raceEvent.TotalLaps > 0)
			{
				track.TotalLaps = raceEvent.TotalLaps;
			}

			if (raceEvent.TimeLimit > 0f)
			{
				track.TimeLimit = raceEvent.TimeLimit;
			}

			if (raceEvent.EventType == TrackEventType.Tutorial)
			{
				track.TutorialStage = raceEvent.TutorialStage;
			}

			if (raceEvent.EventPickups != null && raceEvent.EventPickups.Length > 0)
			{
				track.PickupTypes = raceEvent.EventPickups;
			}

			if (raceEvent.EventDefaultSurface != default(SurfaceType))
			{
				track.DefaultSurfaceType = raceEvent.EventDefaultSurface;
			}

			if (raceEvent.RewardCaps != null && raceEvent.RewardCaps.Length > 0)
			{
				track.RewardCaps = raceEvent.RewardCaps;
			}

			if (raceEvent.EventParameterCap != null)
			{
				track.MaxParamsAllowed = raceEvent.EventParameterCap;
			}

			if (raceEvent.OverrideRewards)
			{
				track.CashReward = raceEvent.CashReward;
				track.BronzeCupCashAddPercentage = raceEvent.BronzeCupCashAddPercentage;
				track.SilverCupCashAddPercentage = raceEvent.SilverCupCashAddPercentage;
				track.GoldCupCashAddPercentage = raceEvent.GoldCupCashAddPercentage;
				track.CashPercentageOnLoss = raceEvent.CashPercentageOnLoss;
				track.ExperienceReward = raceEvent.ExperienceReward;
				track.ExpPercentageOnLoss = raceEvent.ExpPercentageOnLoss;
				track.TicketReward = raceEvent.TicketReward;
			}

			// The events table gives every event its hard currency reward, overriding or not.
			track.HardCurrencyReward = raceEvent.HardCurrencyReward;

			return track;
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// The bronze condition text: the score rule for score events, the timed rule otherwise.
		/// </summary>
		public string GetWinCondition(RaceEvent raceEvent)
		{
			bool scoreEvent = CurrentTournamentEvent != null ||
				(raceEvent != null && (raceEvent is TournamentEvent || raceEvent.EventType == TrackEventType.StyleCup));
			return scoreEvent
				? Quavarel.Language.Get("BRONCE_CUP_REQUIREMENT_SCORE", "HUD")
				: Quavarel.Language.Get("BRONCE_CUP_REQUIREMENT_TIMED", "HUD");
		}

		/// <summary>
		/// Makes the tournament the current one and loads its profile as the current tournament
		/// profile. A tournament not started yet, or finished before, starts over from its first
		/// stage with no results. Null clears the current tournament.
		/// </summary>
		public void LoadTournamentProfile(TournamentEvent tournament)
		{
			if (tournament == null)
			{
				CurrentTournamentEvent = null;
				return;
			}

			if (ProfileManager == null)
			{
				Quavarel.LogError("LevelManager: no profile manager to load the tournament profile");
				return;
			}

			var tournamentProfile = ProfileManager.GetEventProfileById(tournament.ProfileId, true) as TournamentProfile;
			if (tournamentProfile == null)
			{
				Quavarel.LogError(string.Format("LevelManager: the profile of tournament {0} is not a tournament profile", tournament.ProfileId));
				return;
			}

			int stageCount = GetTournamentStageCount(tournament);
			if (tournamentProfile.CurrentEventIndex <= 0 || tournamentProfile.CurrentEventIndex >= stageCount)
			{
				tournamentProfile.ResetTournamentResults();
				tournamentProfile.RacersEventResults = new EventRacerResults[0];
			}

			ProfileManager.CurrentTournamentProfile = tournamentProfile;
			CurrentTournamentEvent = tournament;

			if (TournamentResultsController != null)
			{
				TournamentResultsController.UpdateAlreadyWonTournament();
			}
		}

		/// <summary>
		/// Prepares the event in the loader cache and calls back. A tournament is prepared at the
		/// stage its profile has reached.
		/// </summary>
		public void PreLoadEvent(RaceEvent raceEvent, Action actionResult)
		{
			LoadEvent(raceEvent, raceEvent is TournamentEvent, false);

			if (actionResult != null)
			{
				actionResult();
			}
		}

		/// <summary>
		/// Fetches the rivals of a race among the profiles of the player's friends (or other
		/// players) and puts them in the loader cache with their Facebook ids; calls back when done.
		/// When none can be fetched the callback finds no rivals in the cache, and the event's own
		/// rivals are put there after it.
		/// </summary>
		public void NetworkPreLoadEvent(RaceEvent raceEvent, Action actionResult)
		{
			if (LevelLoaderCache != null)
			{
				LevelLoaderCache.ComputerCharacters = null;
				LevelLoaderCache.ComputerVehicles = null;
				LevelLoaderCache.ComputerCharacterFacebookId = null;
				LevelLoaderCache.ComputerCharacterPicture = null;
			}

			int rivals = raceEvent != null ? raceEvent.TotalRacers - 1 : 0;
			if (raceEvent == null || rivals <= 0 || LevelLoaderCache == null || PlayerProfileAgent == null || Social == null || !Social.IsLoggedIn)
			{
				Quavarel.LogWarning("LevelManager: network rivals not available");
				FinishNetworkPreload(raceEvent, actionResult);
				return;
			}

			networkRacersPending = true;
			List<string> friends = Social.Friends != null ? new List<string>(Social.Friends) : new List<string>();
			PlayerProfileAgent.GetAIProfiles(Social.UserId, friends, rivals, profiles =>
			{
				networkRacersPending = false;
				if (!IsDisposed && profiles != null && profiles.Count > 0)
				{
					FillNetworkRacers(profiles, rivals);
				}

				FinishNetworkPreload(raceEvent, actionResult);
			});
		}

		/// <summary>
		/// Prepares the event in the loader cache: a tournament (when loadingTournament) at the stage
		/// its profile has reached, any other event as a single race. With loadTrackScene the track
		/// scene is then loaded, and the racers are spawned once it announces itself.
		/// </summary>
		public void LoadEvent(RaceEvent raceEvent, bool loadingTournament, bool loadTrackScene)
		{
			if (raceEvent == null)
			{
				Quavarel.LogError("LevelManager: no event to load");
				return;
			}

			var tournament = raceEvent as TournamentEvent;
			TournamentEvent previousTournament = CurrentTournamentEvent;
			RaceEvent eventToRace = raceEvent;
			if (tournament != null && loadingTournament)
			{
				if (CurrentTournamentEvent != tournament || ProfileManager == null || ProfileManager.CurrentTournamentProfile == null)
				{
					LoadTournamentProfile(tournament);
				}

				int stageIndex = TournamentResultsController != null ? TournamentResultsController.CurrentEventIndex : 0;
				eventToRace = GetTournamentStage(tournament, stageIndex);
				if (eventToRace == null)
				{
					CurrentTournamentEvent = previousTournament;
					Quavarel.LogError(string.Format("LevelManager: tournament {0} has no stage {1}", tournament.Name, stageIndex));
					return;
				}
			}
			else
			{
				tournament = null;
			}

			PrepareEvent(eventToRace, tournament);

			if (loadTrackScene)
			{
				LoadTrackScene();
			}
		}

		/// <summary>
		/// Runs the start countdown: COUNTDOWN_STEPS steps one second of game time apart, each
		/// published as RaceStartCountdownEvent, then starts the race. A countdown already running
		/// is not started again.
		/// </summary>
		public void StartRaceCountDown()
		{
			if (countdownRoutine == null)
			{
				countdownRoutine = StartCoroutine(RaceCountdownRoutine());
			}
		}

		/// <summary>
		/// Puts the race back on the start line: the countdown stops, RaceRestartEvent is
		/// published, the racers are placed again on the track and the countdown starts over.
		/// </summary>
		public void Restart()
		{
			StopRaceCountDown();
			Quavarel.EventAggregator.GetEvent<RaceRestartEvent>().Publish();

			if (TrackController != null)
			{
				List<IVehicleActionObject> vehicles = CurrentRaceVehicles();
				if (vehicles.Count > 0)
				{
					TrackController.LoadTrack(TrackController.TrackInfo ?? CurrentTrack, vehicles);
				}
			}

			StartRaceCountDown();
		}

		/// <summary>
		/// Checks the tournament after a stage was stored. After every stage an endgame
		/// tournament's progress is saved in the player profile; after the last stage the
		/// tournament ends: the best total is raised, the rewards are paid (and the gatcha reward
		/// of a won endgame tournament) and TournamentFinishedEvent is published.
		/// </summary>
		public void ValidateTournamentProgression()
		{
			TournamentEvent tournament = CurrentTournamentEvent;
			if (tournament == null || TournamentResultsController == null || ProfileManager == null)
			{
				return;
			}

			var endgameTournament = tournament as EndgameTournamentEvent;
			EndgameTournamentManager tournamentManager = null;
			if (endgameTournament != null && Quavarel.CanResolve<EndgameTournamentManager>())
			{
				tournamentManager = Quavarel.Resolve<EndgameTournamentManager>();
				if (tournamentManager != null)
				{
					tournamentManager.UpdateTournamentProfile(endgameTournament.IsSpecial);
				}
			}

			if (!TournamentResultsController.IsTournamentFinished)
			{
				return;
			}

			TournamentProfile tournamentProfile = TournamentResultsController.CurrentTournamentProfile;
			float finalScore = TournamentResultsController.PlayerTournamentScore;
			if (tournamentProfile.BestScore == null || tournamentProfile.BestScore.IsScoreZero ||
				finalScore > TournamentResultsController.BestTournamentScore)
			{
				tournamentProfile.BestScore = new EventPointsScore { PointsScore = finalScore };
			}

			PayTournamentRewards();

			if (endgameTournament != null && tournamentManager != null && TournamentResultsController.WonTournament)
			{
				tournamentManager.RewardEndgameTournament(endgameTournament);
			}

			ProfileManager.SaveCurrentPlayerProfile();

			int finishedPosition = TournamentResultsController.PlayerTournamentResults.EventPosition;
			Quavarel.Log(string.Format("Tournament {0} finished at place {1} with {2} points", tournament.Name, finishedPosition, finalScore));
			Quavarel.EventAggregator.GetEvent<TournamentFinishedEvent>().Publish(new TournamentFinishedEventArguments
			{
				PlayerFinishedPosition = finishedPosition,
				EventID = tournament.ProfileId
			});
		}

		/// <summary>
		/// Leaves the race for the store.
		/// </summary>
		public void LoadStore()
		{
			EndRace();
			if (StoreLoader != null)
			{
				StoreLoader.LoadStore();
			}
			else
			{
				LoadScene(SyncLevelLoader.StoreSceneName);
			}
		}

		/// <summary>
		/// Leaves the race for the map scene.
		/// </summary>
		public void LoadMap()
		{
			EndRace();
			LoadScene(SyncLevelLoader.MapSceneName);
		}

		/// <summary>
		/// Unloads the race level and goes back to the map through the level loader.
		/// </summary>
		public void UnloadLevel()
		{
			EndRace();
			if (LevelLoader != null)
			{
				LevelLoader.UnloadLevel();
			}
			else
			{
				LoadScene(SyncLevelLoader.MapSceneName);
			}
		}

		#endregion

		#region Unity Members

		protected override void Awake()
		{
			base.Awake();
			instance = this;
			Quavarel.RegisterSingleton<LevelManager>(this);
			Quavarel.EventAggregator.GetEvent<SceneLoadedEvent>().Subscribe(OnSceneLoaded);
		}

		protected override void OnDestroy()
		{
			if (!IsDisposed)
			{
				Quavarel.EventAggregator.GetEvent<SceneLoadedEvent>().Unsubscribe(OnSceneLoaded);
				Quavarel.UnregisterSingleton<LevelManager>();
				raceVehicles.Clear();
				if (instance == this)
				{
					instance = null;
				}
			}

			base.OnDestroy();
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Puts the event (and its tournament) in the loader cache with its track and racers. The
		/// rivals are not replaced while rivals are being fetched from the network.
		/// </summary>
		private void PrepareEvent(RaceEvent raceEvent, TournamentEvent tournament)
		{
			if (LevelLoaderCache == null)
			{
				Quavarel.LogError("LevelManager: no level loader cache");
				return;
			}

			LevelLoaderCache.CurrentEvent = raceEvent;
			LevelLoaderCache.CurrentTournamentEvent = tournament;
			LevelLoaderCache.LoadingTournament = tournament != null;
			LevelLoaderCache.CurrentTrack = BuildEventTrack(raceEvent);
			if (LevelLoaderCache.CurrentTrack == null)
			{
				Quavarel.LogError(string.Format("LevelManager: event {0} has no track", raceEvent.Name));
			}

			FillPlayerRacer();
			if (!networkRacersPending)
			{
				FillComputerRacers(raceEvent, tournament);
			}
		}

		/// <summary>
		/// The player races the selected character on the selected bike.
		/// </summary>
		private void FillPlayerRacer()
		{
			if (ProfileManager != null && ProfileManager.CurrentPlayerProfile != null)
			{
				PlayerProfile playerProfile = ProfileManager.CurrentPlayerProfile;
				CharacterBaseDefinition playerCharacter = ProfileManager.GetCharacterById(playerProfile.SelectedCharacterId);
				MotorcyleBaseDefinition playerVehicle = ProfileManager.GetVehicleById(playerProfile.SelectedVehicleId);
				LevelLoaderCache.PlayerCharacters = playerCharacter != null ? new[] { playerCharacter } : new CharacterBaseDefinition[0];
				LevelLoaderCache.PlayerVehicles = playerVehicle != null ? new[] { playerVehicle } : new MotorcyleBaseDefinition[0];
			}
		}

		/// <summary>
		/// One rival per racer after the player: the rivals and bikes chosen for an endgame
		/// tournament, else the tournament's or the event's characters and bikes, taken in turn.
		/// </summary>
		private void FillComputerRacers(RaceEvent raceEvent, TournamentEvent tournament)
		{
			int rivals = Mathf.Max(0, raceEvent.TotalRacers - 1);
			var characters = new List<CharacterBaseDefinition>();
			var vehicles = new List<MotorcyleBaseDefinition>();

			var endgameTournament = tournament as EndgameTournamentEvent;
			if (endgameTournament != null)
			{
				if (endgameTournament.EventVehicleDefinitions == null && Quavarel.CanResolve<EndgameTournamentManager>())
				{
					Quavarel.Resolve<EndgameTournamentManager>().FillEventVehicles(endgameTournament);
				}

				AddRivals(endgameTournament.EventCharacterDefinitions, endgameTournament.EventVehicleDefinitions, rivals, characters, vehicles);
			}
			else
			{
				CharacterAsset[] characterAssets = tournament != null && tournament.EventCharacters != null && tournament.EventCharacters.Length > 0
					? tournament.EventCharacters
					: raceEvent.EventCharacters;
				MotorcycleAsset[] vehicleAssets = tournament != null && tournament.EventVehicles != null && tournament.EventVehicles.Length > 0
					? tournament.EventVehicles
					: raceEvent.EventVehicles;

				AddRivals(ToDefinitions(characterAssets), ToDefinitions(vehicleAssets), rivals, characters, vehicles);
			}

			LevelLoaderCache.ComputerCharacters = characters.ToArray();
			LevelLoaderCache.ComputerVehicles = vehicles.ToArray();
			LevelLoaderCache.ComputerCharacterFacebookId = null;
			LevelLoaderCache.ComputerCharacterPicture = new Texture[characters.Count];
		}

		private static void AddRivals(CharacterBaseDefinition[] characterPool, MotorcyleBaseDefinition[] vehiclePool, int rivals,
			List<CharacterBaseDefinition> characters, List<MotorcyleBaseDefinition> vehicles)
		{
			if (characterPool == null || characterPool.Length == 0 || vehiclePool == null || vehiclePool.Length == 0)
			{
				return;
			}

			for (int i = 0; i < rivals; i++)
			{
				characters.Add(characterPool[i % characterPool.Length]);
				vehicles.Add(vehiclePool[i % vehiclePool.Length]);
			}
		}

		private static CharacterBaseDefinition[] ToDefinitions(CharacterAsset[] assets)
		{
			var definitions = new List<CharacterBaseDefinition>();
			if (assets != null)
			{
				for (int i = 0; i < assets.Length; i++)
				{
					if (assets[i] != null && assets[i].Definition != null)
					{
						definitions.Add(assets[i].Definition);
					}
				}
			}

			return definitions.ToArray();
		}

		private static MotorcyleBaseDefinition[] ToDefinitions(MotorcycleAsset[] assets)
		{
			var definitions = new List<MotorcyleBaseDefinition>();
			if (assets != null)
			{
				for (int i = 0; i < assets.Length; i++)
				{
					if (assets[i] != null && assets[i].Definition != null)
					{
						definitions.Add(assets[i].Definition);
					}
				}
			}

			return definitions.ToArray();
		}

		/// <summary>
		/// Turns the fetched player profiles into rivals: each profile's first character and first
		/// bike, with its Facebook id (its picture is fetched later by the pre-race screen).
		/// </summary>
		private void FillNetworkRacers(List<PlayerProfileTable> profiles, int rivals)
		{
			var profileMapper = new PlayerProfileMapper();
			var characters = new List<CharacterBaseDefinition>();
			var vehicles = new List<MotorcyleBaseDefinition>();
			var facebookIds = new List<string>();

			for (int i = 0; i < profiles.Count && characters.Count < rivals; i++)
			{
				PlayerProfileTable profile = profiles[i];
				if (profile == null || string.IsNullOrEmpty(profile.Characters) || string.IsNullOrEmpty(profile.Vehicles))
				{
					continue;
				}

				var characterProfiles = fastJSON.JSON.Instance.ToObject(profile.Characters, typeof(List<CharacterProfile>), new fastJSON.JSONParameters()) as List<CharacterProfile>;
				var vehicleProfiles = fastJSON.JSON.Instance.ToObject(profile.Vehicles, typeof(List<VehicleProfile>), new fastJSON.JSONParameters()) as List<VehicleProfile>;
				if (characterProfiles == null || characterProfiles.Count == 0 || vehicleProfiles == null || vehicleProfiles.Count == 0)
				{
					continue;
				}

				CharacterBaseDefinition character = profileMapper.RetrieveCharacterDefinitionFromProfile(characterProfiles[0]);
				MotorcyleBaseDefinition vehicle = profileMapper.RetrieveVehicleDefinitionFromProfile(vehicleProfiles[0]);
				if (character != null && vehicle != null)
				{
					characters.Add(character);
					vehicles.Add(vehicle);
					facebookIds.Add(profile.FacebookId);
				}
			}

			if (characters.Count > 0)
			{
				LevelLoaderCache.ComputerCharacters = characters.ToArray();
				LevelLoaderCache.ComputerVehicles = vehicles.ToArray();
				LevelLoaderCache.ComputerCharacterFacebookId = facebookIds.ToArray();
				LevelLoaderCache.ComputerCharacterPicture = new Texture[characters.Count];
			}
		}

		/// <summary>
		/// Calls back; when no rivals were fetched the event's own rivals are then put in the cache,
		/// so the race still has them.
		/// </summary>
		private void FinishNetworkPreload(RaceEvent raceEvent, Action actionResult)
		{
			networkRacersPending = false;
			bool noRivals = LevelLoaderCache == null || LevelLoaderCache.ComputerCharacters == null;

			if (actionResult != null)
			{
				actionResult();
			}

			if (noRivals && raceEvent != null && LevelLoaderCache != null)
			{
				FillComputerRacers(raceEvent, null);
			}
		}

		/// <summary>
		/// Loads the current track's scene (its bundle scene when bundles are in use); the racers are
		/// spawned when the scene announces itself.
		/// </summary>
		private void LoadTrackScene()
		{
			Track track = CurrentTrack;
			if (track == null)
			{
				Quavarel.LogError("LevelManager: no track to load");
				return;
			}

			IAssetBundleManager assetBundleManager = AssetBundleManager;
			string sceneName = !string.IsNullOrEmpty(track.BundleTrackSceneName) && assetBundleManager != null && !assetBundleManager.UseBuildResources
				? track.BundleTrackSceneName
				: track.TrackSceneName;

			if (string.IsNullOrEmpty(sceneName))
			{
				Quavarel.LogError(string.Format("LevelManager: track {0} has no scene", track.Name));
				return;
			}

			EndRace();
			raceSetupPending = true;
			LoadScene(sceneName);
		}

		/// <summary>
		/// Loads a scene through the level loader, or directly (without the bundle prefix) when
		/// there is none.
		/// </summary>
		private void LoadScene(string sceneName)
		{
			if (LevelLoader != null)
			{
				LevelLoader.LoadLevel(sceneName);
			}
			else
			{
				string plainSceneName = sceneName.Contains("@") ? sceneName.Substring(sceneName.IndexOf("@") + 1) : sceneName;
				Quavarel.Log(string.Format("LevelManager: loading scene {0}", plainSceneName));
				Application.LoadLevel(plainSceneName);
			}
		}

		private void OnSceneLoaded(int sceneIndex)
		{
			if (raceSetupPending && TrackController != null)
			{
				raceSetupPending = false;
				StartCoroutine(SetupRaceRoutine());
			}
		}

		/// <summary>
		/// Spawns the player (marked as such) and the rivals from the loader cache, waits for every
		/// bike, sets them up for the race (place in the racer list, the event's bike caps, their
		/// race actions) and loads them on the track, the player first.
		/// </summary>
		private IEnumerator SetupRaceRoutine()
		{
			raceVehicles.Clear();

			var vehicleDefinitions = new List<MotorcyleBaseDefinition>();
			var characterDefinitions = new List<CharacterBaseDefinition>();
			if (LevelLoaderCache.PlayerVehicles != null && LevelLoaderCache.PlayerVehicles.Length > 0 &&
				LevelLoaderCache.PlayerCharacters != null && LevelLoaderCache.PlayerCharacters.Length > 0)
			{
				vehicleDefinitions.Add(LevelLoaderCache.PlayerVehicles[0]);
				characterDefinitions.Add(LevelLoaderCache.PlayerCharacters[0]);
			}
			else
			{
				Quavarel.LogError("LevelManager: no player racer in the cache");
				yield break;
			}

			int racers = CurrentTrack != null ? CurrentTrack.TotalRacers : 1;
			if (LevelLoaderCache.ComputerVehicles != null && LevelLoaderCache.ComputerCharacters != null)
			{
				for (int i = 0; i < LevelLoaderCache.ComputerVehicles.Length && i < LevelLoaderCache.ComputerCharacters.Length && vehicleDefinitions.Count < racers; i++)
				{
					vehicleDefinitions.Add(LevelLoaderCache.ComputerVehicles[i]);
					characterDefinitions.Add(LevelLoaderCache.ComputerCharacters[i]);
				}
			}

			var spawned = new IVehicleActionObject[vehicleDefinitions.Count];
			int pending = vehicleDefinitions.Count;
			for (int i = 0; i < vehicleDefinitions.Count; i++)
			{
				int index = i;
				InstanceVehicleFromPrefabPathAsync(vehicleDefinitions[i], characterDefinitions[i], true, vehicle =>
				{
					spawned[index] = vehicle;
					pending--;
				}, i == 0);
			}

			while (pending > 0)
			{
				yield return null;
			}

			if (spawned[0] == null)
			{
				Quavarel.LogError("LevelManager: the player's bike could not be loaded");
				yield break;
			}

			TrackParametersCap caps = CurrentEvent != null && CurrentEvent.EventParameterCap != null
				? CurrentEvent.EventParameterCap
				: (CurrentTrack != null && CurrentTrack.MaxParamsAllowed != null ? CurrentTrack.MaxParamsAllowed : TrackParametersCap.DefaultCap());

			for (int i = 0; i < spawned.Length; i++)
			{
				IVehicleActionObject vehicle = spawned[i];
				if (vehicle == null)
				{
					continue;
				}

				vehicle.IndexInVehicleArray = raceVehicles.Count;
				vehicle.CalculateCaps(caps);
				if (vehicle.ActionProcessor != null)
				{
					AddRaceActions(vehicle);
				}

				raceVehicles.Add(vehicle);
			}

			if (TrackController != null)
			{
				TrackController.LoadTrack(CurrentTrack ?? TrackController.TrackInfo, raceVehicles);
			}
		}

		/// <summary>
		/// Gives a race bike the actions it rides with: lane changes and the lane snap, gears,
		/// pickups, respawn, ground detection, surface friction, wheelie, flip and tricks, joined
		/// into the player's input action, or into the computer driver with its environment
		/// detection and overtaking.
		/// </summary>
		private static void AddRaceActions(IVehicleActionObject vehicle)
		{
			ActionProcessingEntityBase processor = vehicle.ActionProcessor;
			var lanes = new ChangeLaneSplineAction();
			var snap = new VehicleSnapTrackLaneAction { ChangeLaneComponent = lanes };
			var gears = new ChangeGearAction();
			var wheelie = new WheelieAction();
			var flip = new FlipAction();
			vehicle.ChangeLaneComponent = lanes;
			processor.AddAction(lanes);
			processor.AddAction(snap);
			processor.AddAction(gears);
			processor.AddAction(new PickupEffectsAction());
			processor.AddAction(new VehicleRespawnAction());
			processor.AddAction(new GroundDetectorAction());
			processor.AddAction(new ChangeSurfaceFrictionAction());
			processor.AddAction(wheelie);
			processor.AddAction(flip);
			processor.AddAction(new TricksControllerAction { TrickDispatcherEventAggregator = processor.ActionObjectEventAggregator, IsPlayerAction = vehicle.IsPlayer });
			if (vehicle.IsPlayer)
			{
				processor.AddAction(new PlayerInputAction { ChangeLaneComponent = lanes, ChangeGearComponent = gears, SnapToTrackAction = snap, WheelieActionComponent = wheelie, FlipActionComponent = flip });
			}
			else
			{
				var detect = new DetectEnviromentAction();
				var overtake = new OvertakeAction { DetectEnviromentComponent = detect };
				processor.AddAction(detect);
				processor.AddAction(overtake);
				processor.AddAction(new AIInputAction2 { ChangeGearComponent = gears, ChangeLaneComponent = lanes, FlipActionComponent = flip, WheelieActionComponent = wheelie, DetectEnviromentComponent = detect, OvertakeComponent = overtake });
			}
		}

		/// <summary>
		/// The race vehicles to place again: the ones spawned here, or else the track's, the
		/// player's first.
		/// </summary>
		private List<IVehicleActionObject> CurrentRaceVehicles()
		{
			var vehicles = new List<IVehicleActionObject>();
			for (int i = 0; i < raceVehicles.Count; i++)
			{
				if (raceVehicles[i] != null && !raceVehicles[i].IsDisposed)
				{
					vehicles.Add(raceVehicles[i]);
				}
			}

			if (vehicles.Count == 0 && TrackController != null && TrackController.TrackVehiclesCache != null)
			{
				if (TrackController.PlayerVehicle != null)
				{
					vehicles.Add(TrackController.PlayerVehicle);
				}

				for (int i = 0; i < TrackController.TrackVehiclesCache.Count; i++)
				{
					IVehicleActionObject vehicle = TrackController.TrackVehiclesCache[i].Vehicle;
					if (vehicle != null && !vehicles.Contains(vehicle))
					{
						vehicles.Add(vehicle);
					}
				}
			}

			return vehicles;
		}

		private IEnumerator RaceCountdownRoutine()
		{
			for (int i = 0; i < COUNTDOWN_STEPS; i++)
			{
				Quavarel.EventAggregator.GetEvent<RaceStartCountdownEvent>().Publish();
				yield return new WaitForSeconds(COUNTDOWN_STEP_TIME);
			}

			countdownRoutine = null;
			if (TrackController != null)
			{
				TrackController.StartRace();
			}
			else
			{
				Quavarel.LogWarning("LevelManager: no track controller to start the race");
			}
		}

		private void StopRaceCountDown()
		{
			if (countdownRoutine != null)
			{
				StopCoroutine(countdownRoutine);
				countdownRoutine = null;
			}
		}

		/// <summary>
		/// Forgets the race in progress before leaving it.
		/// </summary>
		private void EndRace()
		{
			StopRaceCountDown();
			raceSetupPending = false;
			raceVehicles.Clear();
		}

		/// <summary>
		/// Pays the finished tournament's cash, experience and first-win hard currency into the
		/// player's profile.
		/// </summary>
		private void PayTournamentRewards()
		{
			PlayerProfile playerProfile = ProfileManager.CurrentPlayerProfile;
			if (playerProfile == null)
			{
				return;
			}

			float cashAdd = TournamentResultsController.FinalCashAdd;
			if (cashAdd > 0f)
			{
				playerProfile.Resources.SoftCurrency.Quantity += cashAdd;
				Quavarel.EventAggregator.GetEvent<CurrencyAwardedEvent>().Publish(new CurrencyAwardedArguments
				{
					Amount = cashAdd,
					Type = CurrencyType.SoftCurrency,
					Purchased = false
				});
			}

			float experienceAdd = TournamentResultsController.FinalExperienceAdd;
			if (experienceAdd > 0f)
			{
				playerProfile.Resources.Experience.Quantity += experienceAdd;
			}

			float hardCurrencyAdd = TournamentResultsController.FinalCoinsReward;
			if (hardCurrencyAdd > 0f)
			{
				playerProfile.Resources.HardCurrency.Quantity += hardCurrencyAdd;
				Quavarel.EventAggregator.GetEvent<CurrencyAwardedEvent>().Publish(new CurrencyAwardedArguments
				{
					Amount = hardCurrencyAdd,
					Type = CurrencyType.HardCurrency,
					Purchased = false
				});
			}
		}

		/// <summary>
		/// The cup of the given cap index (0 bronze, 1 silver, 2 gold) for the current tournament
		/// or event, each cup needing the ones below it.
		/// </summary>
		private bool HasTrophy(int capIndex)
		{
			if (CurrentTournamentEvent != null)
			{
				return HasTournamentTrophy(capIndex);
			}

			RaceEvent raceEvent = CurrentEvent;
			if (raceEvent == null || ProfileManager == null || ProfileManager.CurrentPlayerProfile == null)
			{
				return false;
			}

			RaceEventProfile eventProfile = ProfileManager.GetEventProfileById(raceEvent.ProfileId, raceEvent is TournamentEvent);
			if (eventProfile == null)
			{
				return false;
			}

			bool hasTrophy = eventProfile.PlayerEventResult.EventPosition == 1;
			for (int i = 1; i <= capIndex && hasTrophy; i++)
			{
				if (raceEvent.RewardCaps == null || raceEvent.RewardCaps.Length <= i || raceEvent.RewardCaps[i] == null)
				{
					hasTrophy = false;
				}
				else if (raceEvent is TournamentEvent || raceEvent.EventType == TrackEventType.StyleCup)
				{
					var bestPoints = eventProfile.BestScore as EventPointsScore;
					hasTrophy = bestPoints != null && bestPoints.PointsScore >= raceEvent.RewardCaps[i].ScoreCap;
				}
				else
				{
					// Time attack keeps the time left, so more is better; other timed events need
					// the cap time or less.
					var bestTime = eventProfile.BestScore as EventTimeScore;
					if (bestTime == null || bestTime.ScoreTime == DateTime.MinValue)
					{
						hasTrophy = false;
					}
					else
					{
						int compare = DateTime.Compare(bestTime.ScoreTime, raceEvent.RewardCaps[i].TimeCap);
						hasTrophy = raceEvent.EventType == TrackEventType.TimeAttack ? compare > 0 : compare <= 0;
					}
				}
			}

			return hasTrophy;
		}

		/// <summary>
		/// A tournament cup: earned in this tournament or held from an earlier one.
		/// </summary>
		private bool HasTournamentTrophy(int capIndex)
		{
			bool earned = false;
			if (TournamentResultsController != null)
			{
				switch (capIndex)
				{
					case 0:
						earned = TournamentResultsController.WonTournament;
						break;
					case 1:
						earned = TournamentResultsController.IsSilverCup;
						break;
					default:
						earned = TournamentResultsController.IsGoldCup;
						break;
				}
			}

			if (!earned && ProfileManager != null && ProfileManager.CurrentPlayerProfile != null)
			{
				RaceEventProfile tournamentProfile = ProfileManager.GetEventProfileById(CurrentTournamentEvent.ProfileId, true);
				if (tournamentProfile != null)
				{
					earned = capIndex == 0 ? tournamentProfile.HasBronceMedal : capIndex == 1 ? tournamentProfile.HasSilverMedal : tournamentProfile.HasGoldMedal;
				}
			}

			return earned;
		}

		private DateTime GetTrophyTimeCondition(int capIndex)
		{
			RaceEvent raceEvent = CurrentEvent;
			if (raceEvent == null || IsScoreEvent || raceEvent.RewardCaps == null ||
				raceEvent.RewardCaps.Length <= capIndex || raceEvent.RewardCaps[capIndex] == null)
			{
				return DateTime.MinValue;
			}

			return raceEvent.RewardCaps[capIndex].TimeCap;
		}

		private float GetTrophyScoreCondition(int capIndex)
		{
			if (!IsScoreEvent)
			{
				return 0f;
			}

			RaceEvent capsEvent = CurrentTournamentEvent != null ? CurrentTournamentEvent : CurrentEvent;
			if (capsEvent == null || capsEvent.RewardCaps == null || capsEvent.RewardCaps.Length <= capIndex || capsEvent.RewardCaps[capIndex] == null)
			{
				return 0f;
			}

			return capsEvent.RewardCaps[capIndex].ScoreCap;
		}

		#endregion
	}
}
