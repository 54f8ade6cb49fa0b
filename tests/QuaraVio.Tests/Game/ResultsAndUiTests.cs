using System;
using System.Collections.Generic;
using QuaraVio.ActionProcessing;
using QuaraVio.Core;
using QuaraVio.NitroChimpWT;
using QuaraVio.NitroChimpWT.Adapters.Spline;
using QuaraVio.NitroChimpWT.Map;
using QuaraVio.NitroChimpWTCore;
using QuaraVio.NitroChimpWTCore.ComponentAction.Character;
using QuaraVio.NitroChimpWTCore.Controllers;
using QuaraVio.NitroChimpWTCore.Events;
using QuaraVio.NitroChimpWTCore.Interfaces;
using QuaraVio.NitroChimpWTCore.Model;
using QuaraVio.ObmeZaWTCore.Controllers;
using UnityEngine;
using Xunit;
using static QuaraVio.Tests.Game.ResultsAndUiScene;

namespace QuaraVio.Tests.Game
{
    /// <summary>
    /// A race as the race scenes hold it: the first scene with the race's static components, the
    /// event loaded by LevelManager, a straight track section, the player's bike and a rival's,
    /// and the race HUD's view model. The bikes do not need to ride: the finish line reports them.
    /// </summary>
    internal class ResultsRace
    {
        public TrackController Track;
        public QuaraVio.NitroChimpWT.Cameras.RaceStartCameraAnimator Camera;
        public Motorcycle Player;
        public Motorcycle Rival;
        public GameHudViewModel Hud;
        public TricksControllerAction PlayerStunts;
        public TricksControllerAction RivalStunts;

        public static RaceEvent Event(TrackEventType type, int hardCurrency = 0)
        {
            var trackAsset = ScriptableObject.CreateInstance<TrackAsset>();
            trackAsset.Definition = new Track
            {
                Name = "Desert", TrackSceneName = "Track01_SCN", TotalLaps = 1, DefaultSurfaceType = SurfaceType.Asphalt,
                ExperienceReward = 100, ExpPercentageOnLoss = 0.5f, HardCurrencyReward = hardCurrency,
                RewardCaps = new[] { RewardCap.DefaultRewardCap(), RewardCap.DefaultRewardCap(), RewardCap.DefaultRewardCap() },
            };
            var rival = ScriptableObject.CreateInstance<CharacterAsset>();
            rival.Definition = new CharacterBaseDefinition { Id = "rival", Name = "Rival" };
            var bike = ScriptableObject.CreateInstance<MotorcycleAsset>();
            bike.Definition = new MotorcyleBaseDefinition { Id = "rival_bike" };
            return new RaceEvent
            {
                Name = "Desert cup", EventType = type, EventTrack = trackAsset, TotalLaps = 1, TotalRacers = 2,
                EventCharacters = new[] { rival }, EventVehicles = new[] { bike },
            };
        }

        /// <summary>A regular tournament of two stages on the same track, against the rival.</summary>
        public static TournamentEvent Tournament(int hardCurrency)
        {
            var stages = new RaceEventAsset[2];
            for (int i = 0; i < stages.Length; i++)
            {
                stages[i] = ScriptableObject.CreateInstance<RaceEventAsset>();
                stages[i].Definition = Event(TrackEventType.StyleCup);
            }
            return new TournamentEvent
            {
                Name = "Desert tournament", RaceEvents = stages, TotalRacers = 2, HardCurrencyReward = hardCurrency,
                OverrideRewards = true, CashReward = 300, CashPercentageOnLoss = 0.5f, ExperienceReward = 50,
                EventCharacters = stages[0].Definition.EventCharacters,
                RewardCaps = new[] { new RewardCap { ScoreCap = 100 }, new RewardCap { ScoreCap = 400 }, new RewardCap { ScoreCap = 1000 } },
            };
        }

        public static ResultsRace Load(RaceEvent raceEvent, bool tournament = false, bool newPlayer = true, bool start = true, bool endgame = false)
        {
            var staticComponents = new List<Type> { typeof(AsyncLevelLoader), typeof(LevelManager), typeof(TricksController), typeof(QuaraVio.NitroChimpWT.Adapters.Animation.TweenAdapter) };
            if (endgame)
            {
                staticComponents.Add(typeof(EndgameTournamentManager));
            }
            if (newPlayer)
            {
                ResultsAndUiScene.Start(staticComponents.ToArray());
            }
            else
            {
                ResultsAndUiScene.Restart(staticComponents.ToArray());
            }
            // The endgame manager reads its tables and the store's bikes over some frames, as on the map before a race.
            EngineLoop.Run(endgame ? 5 : 1);
            // The player owns and rides a bike and a rider.
            Profiles.AddItem(new MotorcyleBaseDefinition { Id = "player_bike", Cylinders = 250 }, 1);
            Profiles.AddItem(new CharacterBaseDefinition { Id = "player" }, 1);
            Profiles.CurrentPlayerProfile.SelectedVehicleId = "player_bike";
            Profiles.CurrentPlayerProfile.SelectedCharacterId = "player";
            LevelManager.Instance.LoadEvent(raceEvent, tournament, false);
            var race = new ResultsRace
            {
                Camera = RaceCameraRig(),
                Track = TrackSection(),
            };
            race.Player = Bike("Player", true, "player", "Ana", out race.PlayerStunts);
            race.Rival = Bike("Rival", false, "rival", "Rival", out race.RivalStunts);
            Prefab("GameHud", go => race.Hud = go.AddComponent<GameHudViewModel>());
            // The race scene tells the game it has loaded.
            new GameObject("LevelLoaded").AddComponent<LevelLoaderNotifier>();
            EngineLoop.Step();
            race.Track.LoadTrack(LevelManager.Instance.CurrentTrack, new List<IVehicleActionObject> { race.Player, race.Rival });
            if (start)
            {
                race.Track.StartRace();
            }
            return race;
        }

        /// <summary>
        /// The race camera rig: the main camera under its shake parent, a chase preset, and the
        /// intro animator that flies the camera along the track.
        /// </summary>
        static QuaraVio.NitroChimpWT.Cameras.RaceStartCameraAnimator RaceCameraRig()
        {
            QuaraVio.NitroChimpWT.Cameras.RaceStartCameraAnimator animator = null;
            Prefab("RaceCamera", rig =>
            {
                var shake = new GameObject("CameraShake").transform;
                shake.SetParent(rig.transform);
                var cameraObject = new GameObject("MainCamera") { tag = "MainCamera" };
                cameraObject.transform.SetParent(shake);
                var toggler = rig.AddComponent<ToggleCameras>();
                toggler.mainCamera = cameraObject.AddComponent<Camera>();
                var chase = new GameObject("ChaseCamera");
                chase.transform.SetParent(rig.transform);
                toggler.cameras = new[] { chase.AddComponent<Camera>() };
                var path = new GameObject("CameraPath").transform;
                path.SetParent(rig.transform);
                animator = rig.AddComponent<QuaraVio.NitroChimpWT.Cameras.RaceStartCameraAnimator>();
                Set(animator, "cameraToggler", toggler);
                Set(animator, "animationParent", path);
                Set(animator, "mainCameraParent", shake);
            });
            return animator;
        }

        /// <summary>Runs the race for some seconds, then the bike crosses the finish line.</summary>
        public void Finish(Motorcycle bike, int frames)
        {
            EngineLoop.Run(frames);
            Quavarel.EventAggregator.GetEvent<CrossFinishLineEvent>().Publish(bike.GetInstanceID());
        }

        static TrackController TrackSection()
        {
            var section = Prefab("Track_PREF", go =>
            {
                var config = go.AddComponent<TrackConfig>();
                config.Lanes = new List<TrackLane> { Lane("Lane0", go.transform, 0f), Lane("Lane1", go.transform, 8f) };
                config.DistanceLanes = new List<TrackLaneBase> { Lane("DistanceLane", go.transform, 0f) };
                config.ReferencePoints = new[]
                {
                    new ActionObjectReferencePoint { Id = "StartPosition", PointTransform = Point("Start", go.transform) },
                    new ActionObjectReferencePoint { Id = "FinishLinePosition", PointTransform = Point("FinishLine", go.transform) },
                };
            });
            TrackController controller = null;
            Prefab("TrackController", go =>
            {
                controller = go.AddComponent<TrackLoopController>();
                Set(controller, "trackPrefabInstance", section);
            });
            return controller;
        }

        static Transform Point(string name, Transform parent)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent);
            go.transform.position = new Vector3(0f, 0f, 10f);
            return go.transform;
        }

        static TrackLane Lane(string name, Transform parent, float x)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent);
            var shape = go.AddComponent<MegaShape>();
            var spline = new MegaSpline();
            spline.knots.Add(new MegaKnot { p = new Vector3(x, 0f, 0f), invec = new Vector3(x, 0f, -100f), outvec = new Vector3(x, 0f, 100f) });
            spline.knots.Add(new MegaKnot { p = new Vector3(x, 0f, 300f), invec = new Vector3(x, 0f, 200f), outvec = new Vector3(x, 0f, 400f) });
            shape.splines.Add(spline);
            return new TrackLane { Spline = shape, ISplineTypeString = MegaShapeSplineProcessor.FULL_TYPE_NAME, Radius = 3f, SubLaneSeparation = 1.5f };
        }

        static Motorcycle Bike(string name, bool player, string riderId, string riderName, out TricksControllerAction stunts)
        {
            Motorcycle moto = null;
            Prefab(name, go =>
            {
                go.layer = Layers.Vehicle;
                go.AddComponent<Rigidbody>().mass = 200f;
                go.AddComponent<BoxCollider>();
                moto = go.AddComponent<Motorcycle>();
                Set(moto, "vehicleConfig", new BikeConfig { FrontWheels = new[] { Wheel(go.transform, 1f) }, BackWheels = new[] { Wheel(go.transform, -1f) } });
                moto.shieldEnhancementProp.propPrefab = new GameObject("ShieldEnhancement_PREF");
                moto.speedEnhancementProp.propPrefab = new GameObject("SpeedEnhancement_PREF");
                Set(moto, "bikeParams", new BikeParams { Gears = new[] { new VehicleGear { MinSpeed = 0f, MaxSpeed = 60f, Torque = 300f, UpShiftRPM = 0.9f, DownShiftRPM = 0.3f, RpmTime = 1f } } });
            });
            var rider = new GameObject(name + "Rider");
            rider.transform.SetParent(moto.transform);
            moto.Character = rider.AddComponent<Character>();
            moto.IsPlayer = player;
            moto.CharacterDefinition = new CharacterBaseDefinition { Id = riderId, Name = riderName, CharacterAIProfile = new AIProfile() };
            // The bike prefab's stunt counter.
            stunts = new TricksControllerAction { TrickDispatcherEventAggregator = moto.ActionProcessor.ActionObjectEventAggregator, IsPlayerAction = player };
            moto.ActionProcessor.AddAction(stunts);
            return moto;
        }

        static WheelCollider Wheel(Transform parent, float z)
        {
            var go = new GameObject("Wheel");
            go.transform.SetParent(parent);
            go.transform.localPosition = new Vector3(0f, -0.5f, z);
            return go.AddComponent<WheelCollider>();
        }
    }

    /// <summary>G17: race results and rewards.</summary>
    public class RaceResultsTests
    {
        [Fact]
        public void G17_TheFinishedRaceIsRankedRewardedSavedAndShownOnTheResultsBoard()
        {
            var race = ResultsRace.Load(ResultsRace.Event(TrackEventType.SpeedCup));
            var profile = Profiles.CurrentPlayerProfile;
            float coins = profile.Resources.SoftCurrency.Quantity;

            race.Finish(race.Rival, 100);
            race.Finish(race.Player, 25);
            EngineLoop.Step();
            // The finish panel's FSM asks for the results.
            race.Hud.UpdateRaceResults();

            IList<RaceResultItem> results = race.Hud.RaceResults;
            Assert.Equal(new[] { "rival", "player" }, new[] { results[0].RacerId, results[1].RacerId });
            Assert.Equal(new[] { 1, 2 }, new[] { results[0].RacePosition, results[1].RacePosition });
            Assert.True(results[1].IsPlayerVehicle);
            Assert.True(results[0].TotalTime < results[1].TotalTime);
            Assert.False(race.Hud.IsVictory);
            float payout = GlobalBalanceDataManager.GetCoinPayoutRewardForRace(profile.CurrentLevel, 2, false);
            Assert.Equal(coins + payout, profile.Resources.SoftCurrency.Quantity);
            RaceEventProfile saved = Profiles.GetEventProfileById(LevelManager.Instance.CurrentEvent.ProfileId, false);
            Assert.Equal(2, saved.PlayerEventResult.EventPosition);
            Assert.False(saved.HasBronceMedal);

            // The results board: one row per racer, in finish order.
            PlayMakerFSM boardFsm = null, listFsm = null;
            RaceResultList board = null;
            var integration = Prefab("RaceResults", go =>
            {
                go.AddComponent<RaceResultPicture>();
                board = go.AddComponent<RaceResultList>();
                var results = go.AddComponent<RaceResultsIntegration>();
                results.mainFSM = boardFsm = Fsm(go.transform);
                results.leaderBoardFSM = listFsm = Fsm(go.transform, "List");
                results.leaderboard = board;
            }).GetComponent<RaceResultsIntegration>();
            EngineLoop.Step();
            integration.RaceFinished();

            Assert.Equal(new[] { "BringIn", "Refresh" }, boardFsm.Fsm.ReceivedEvents);
            Assert.Equal(new[] { "RaceResultLoaded" }, listFsm.Fsm.ReceivedEvents);
            Assert.Equal(new[] { "Rival", "Ana" }, new[] { board.resultItemList[0].playerName, board.resultItemList[1].playerName });
            Assert.Equal(new[] { "1", "2" }, new[] { board.resultItemList[0].position, board.resultItemList[1].position });
            Assert.True(board.resultItemList[1].isPlayerVehicle);
            Assert.Equal(integration.ConvertToRaceTime(results[1].TotalTime), board.resultItemList[1].time);
        }

        /// <summary>Wins the event's race and goes back to the map; gives the rewards panel's FSM.</summary>
        static PlayMakerFSM WinAndLeave(RaceEvent cup, bool newPlayer)
        {
            var race = ResultsRace.Load(cup, newPlayer: newPlayer);
            PlayMakerFSM rewardsFsm = null;
            RaceRewardsIntegration rewards = null;
            Prefab("RaceRewards", go =>
            {
                rewards = go.AddComponent<RaceRewardsIntegration>();
                rewards.mainFSM = rewardsFsm = Fsm(go.transform);
                rewards.doubleRewardFSM = Fsm(go.transform, "DoubleReward");
                rewards.doubleRewardButton = new GameObject("DoubleReward");
                var message = new[] { new RaceRewardsIntegration.CupsMessageItem { key = string.Empty, sheet = string.Empty, testText = "Well done" } };
                rewards.cupsMessageList3Cups = rewards.cupsMessageList2Cups = rewards.cupsMessageList1Cups = rewards.cupsMessageListNoCups = message;
            });
            race.Finish(race.Player, 100);
            race.Finish(race.Rival, 25);
            EngineLoop.Step();
            race.Hud.UpdateRaceResults();
            rewards.BringIn();
            race.Hud.LoadMap();
            EngineLoop.Step();
            return rewardsFsm;
        }

        [Fact]
        public void AWonEventPaysItsGemsAndCupsOnlyTheFirstTime()
        {
            RaceEvent cup = ResultsRace.Event(TrackEventType.SpeedCup, hardCurrency: 5);

            PlayMakerFSM first = WinAndLeave(cup, true);
            var resources = Profiles.CurrentPlayerProfile.Resources;
            float gems = resources.HardCurrency.Quantity, cups = resources.EventsCups.Quantity;

            Assert.True(first.FsmVariables.GetFsmBool("isWin").Value);
            Assert.True(first.FsmVariables.GetFsmBool("HasGold").Value);
            Assert.False(first.FsmVariables.GetFsmBool("AlreadyHadGold").Value);
            Assert.Equal("5", first.FsmVariables.GetFsmString("HardReward").Value);
            Assert.Equal(3f, cups);
            // Where the win's experience reaches the next level, that level's row gives its own gems too.
            ResourceCap levelUp = Quavarel.Resolve<ProfileExperienceManager>().CurrentExperienceRow.GetCapByResourceID("HardCurrency");
            Assert.Equal(PlayerResources.DefaultResources().HardCurrency.Quantity + 5 + (levelUp == null ? 0 : levelUp.ValueToAdd), gems);

            PlayMakerFSM again = WinAndLeave(cup, false);
            resources = Profiles.CurrentPlayerProfile.Resources;

            Assert.True(again.FsmVariables.GetFsmBool("isWin").Value);
            Assert.True(again.FsmVariables.GetFsmBool("AlreadyHadGold").Value);
            Assert.Equal("0", again.FsmVariables.GetFsmString("HardReward").Value);
            Assert.Equal(gems, resources.HardCurrency.Quantity);
            Assert.Equal(cups, resources.EventsCups.Quantity);
        }
    }
}

namespace QuaraVio.Tests.Game
{
    /// <summary>G18: tournaments.</summary>
    public class TournamentTests
    {
        /// <summary>Races the tournament's next stage: both riders finish with their stunt points.</summary>
        static ResultsRace Stage(TournamentEvent tournament, bool newPlayer, float playerPoints, float rivalPoints)
        {
            var race = ResultsRace.Load(tournament, tournament: true, newPlayer: newPlayer, endgame: tournament is EndgameTournamentEvent);
            race.PlayerStunts.TotalStuntScore = playerPoints;
            race.RivalStunts.TotalStuntScore = rivalPoints;
            race.Finish(race.Player, 100);
            race.Finish(race.Rival, 25);
            EngineLoop.Step();
            race.Hud.UpdateRaceResults();
            return race;
        }

        [Fact]
        public void G18_EachStageAddsItsPointsAndTheLastOnePaysTheWinner()
        {
            TournamentEvent tournament = ResultsRace.Tournament(10);

            Stage(tournament, true, 300, 350);
            var results = LevelManager.Instance.TournamentResultsController;

            Assert.Equal(1, results.CurrentEventIndex);
            Assert.False(results.IsTournamentFinished);
            Assert.Equal(300f, results.PlayerTournamentScore);
            Assert.Equal(2, results.PlayerTournamentResults.EventPosition);
            var profile = Profiles.CurrentPlayerProfile;
            float gems = profile.Resources.HardCurrency.Quantity, coins = profile.Resources.SoftCurrency.Quantity;

            var last = Stage(tournament, false, 200, 100);
            results = LevelManager.Instance.TournamentResultsController;

            Assert.True(results.IsTournamentFinished);
            Assert.Equal(500f, results.PlayerTournamentScore);
            Assert.True(results.WonTournament);
            Assert.True(results.IsSilverCup);
            Assert.False(results.IsGoldCup);
            Assert.Equal(gems + 10, profile.Resources.HardCurrency.Quantity);
            Assert.Equal(coins + 300, profile.Resources.SoftCurrency.Quantity);
            Assert.Equal(new[] { "localPlayer", "rival" }, new[] { last.Hud.TournamentResults[0].RacerId, last.Hud.TournamentResults[1].RacerId });
            Assert.Equal("300 + 200", last.Hud.TournamentResults[0].TotalScore);
        }

        [Fact]
        public void AnEndgameTournamentOfTheShippedTableKeepsItsProgressInThePlayersProfile()
        {
            // The map's tournament list: the tournaments the game ships, built by the endgame manager at the start.
            ResultsAndUiScene.Start(typeof(LevelManager), typeof(EndgameTournamentManager), typeof(TournamentServerViewModel));
            new GameObject("Map").AddComponent<NitroMapController>();
            EngineLoop.Run(5);
            EndgameTournamentEvent endgame = Quavarel.Resolve<EndgameTournamentManager>().BuiltTournamentDefintions[0];
            Assert.Equal(2, endgame.TournamentEventDefinitions.Length);
            // Its rival, which nothing in the game picks for an endgame tournament yet.
            endgame.EventCharacterDefinitions = new[] { new CharacterBaseDefinition { Id = "rival", Name = "Rival" } };

            Stage(endgame, true, 120, 80);

            var manager = Quavarel.Resolve<EndgameTournamentManager>();
            var saved = Profiles.CurrentPlayerProfile.Tournament;
            Assert.True(manager.IsTournamentAlreadyStarted(endgame.ProfileId, false));
            Assert.Equal(1, saved.currEvtIndex);
            Assert.Equal(120, saved.scorePlayer.score);
            Assert.Equal(new[] { "rival" }, Array.ConvertAll(saved.scoresAi, ai => ai.id));
            Assert.Equal(80, saved.scoresAi[0].score);
        }
    }
}

namespace QuaraVio.Tests.Game
{
    /// <summary>G20: the race's intro, cameras and HUD.</summary>
    public class RaceHudTests
    {
        [Fact]
        public void G20_TheIntroFliesTheCameraDownTheTrackThenHandsItToTheRace()
        {
            var race = ResultsRace.Load(ResultsRace.Event(TrackEventType.SpeedCup), start: false);
            var raised = new List<string>();
            Quavarel.EventAggregator.GetEvent<RaceFadePreCountdownEvent>().Subscribe(() => raised.Add("fade"), true);
            Quavarel.EventAggregator.GetEvent<StartAnimationFinishedEvent>().Subscribe(() => raised.Add("finished"), true);
            Transform path = race.Camera.transform.Find("CameraPath"), shake = race.Camera.transform.Find("CameraShake");
            Camera main = Camera.main;

            RaceIntroAnimationController.Instance.StartIntro();
            EngineLoop.Step();

            // The camera rides the path drawn along the track's distance lane, to 40 m before its end.
            Assert.Same(path, main.transform.parent);
            Assert.Equal(0f, path.position.x, 3);
            Assert.InRange(path.position.z, 250f, 270f);

            EngineLoop.Run(600);

            Assert.Equal(new[] { "fade", "finished" }, raised);
            Assert.Same(shake, main.transform.parent);
        }

        [Fact]
        public void TheHudShowsTheRacersLapPlaceAndTimeAndLosingFocusPausesOnlyWhileRacing()
        {
            var race = ResultsRace.Load(ResultsRace.Event(TrackEventType.SpeedCup), start: false);
            PlayMakerFSM hudFsm = null;
            RaceHudIntegration hud = null;
            Prefab("RaceHud", go =>
            {
                var view = go.AddComponent<GameHudView>();
                view.viewModel = race.Hud;
                hud = go.AddComponent<RaceHudIntegration>();
                hud.mainFSM = hudFsm = Fsm(go.transform);
                hud.StyleCupPositionsFSM = Fsm(go.transform, "StyleCup");
            });
            EngineLoop.Step();
            race.Track.StartRace();
            race.Finish(race.Rival, 60);
            EngineLoop.Run(30);
            hud.BringIn();

            Assert.Equal("1", hudFsm.FsmVariables.GetFsmString("MaxLap").Value);
            Assert.Equal("1", hudFsm.FsmVariables.GetFsmString("CurrentLap").Value);
            Assert.Equal("2", hudFsm.FsmVariables.GetFsmString("Position").Value);
            Assert.Equal(Quavarel.Language.Get("ORDINAL_2", "General"), hudFsm.FsmVariables.GetFsmString("PositionCardinal").Value);
            DateTime raceTime = race.Track.RaceTime;
            Assert.Equal(string.Format("{0:00}:{1:00}:{2:000}", raceTime.Minute, raceTime.Second, raceTime.Millisecond), hudFsm.FsmVariables.GetFsmString("Timer").Value);
            Assert.True(hudFsm.FsmVariables.GetFsmBool("IsSpeedEvent").Value);

            EngineLoop.Broadcast("OnApplicationFocus", false);
            Assert.True(PauseGame.IsGamePaused);
            Assert.Contains("LoadPauseMenu", PlayMakerFSM.BroadcastEvents);
            race.Hud.UnPause();

            race.Finish(race.Player, 10);
            EngineLoop.Broadcast("OnApplicationFocus", false);
            Assert.False(PauseGame.IsGamePaused);
        }
    }
}
