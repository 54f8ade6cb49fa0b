using System;
using System.Collections.Generic;
using QuaraVio.Core;
using QuaraVio.NitroChimpWT;
using QuaraVio.NitroChimpWTCore;
using QuaraVio.NitroChimpWTCore.ComponentAction.Character;
using QuaraVio.NitroChimpWTCore.Controllers;
using QuaraVio.NitroChimpWTCore.Controllers.RaceEvents;
using QuaraVio.NitroChimpWTCore.Events;
using QuaraVio.NitroChimpWTCore.GameInput;
using QuaraVio.NitroChimpWTCore.Interfaces;
using QuaraVio.NitroChimpWTCore.Model;
using QuaraVio.ObmeZaWTCore.Controllers;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static QuaraVio.Tests.Game.RaceRig;

namespace QuaraVio.Tests.Game
{
    /// <summary>
    /// A race of the shipped data that LevelManager set up after a real track load, with what the
    /// track scene holds for the results: the HUD's view model, the race camera rig, and the
    /// player's stunt counter as the race setup joined it. The bikes do not need to ride: the finish
    /// line reports them.
    /// </summary>
    internal class ResultsRace
    {
        public RaceRig.Race Race;
        public GameHudViewModel Hud;
        public QuaraVio.NitroChimpWT.Cameras.RaceStartCameraAnimator Camera;
        public TricksControllerAction PlayerStunts;

        public TrackLoopController Track
        {
            get { return Race.Track; }
        }

        public Motorcycle Player
        {
            get { return Race.Player; }
        }

        public Motorcycle Rival
        {
            get { return Race.Rival; }
        }

        /// <summary>From the start, the map point's event raced; started unless asked not to.</summary>
        public static ResultsRace Load(bool newPlayer = true, bool start = true, Action trackScene = null)
        {
            return Of(RaceRig.Race.Load(trackScene, newPlayer), start);
        }

        public static ResultsRace Of(RaceRig.Race race, bool start = true)
        {
            var results = new ResultsRace
            {
                Race = race,
                Hud = UnityEngine.Object.FindObjectOfType<GameHudViewModel>(),
                Camera = UnityEngine.Object.FindObjectOfType<QuaraVio.NitroChimpWT.Cameras.RaceStartCameraAnimator>(),
                PlayerStunts = Action<TricksControllerAction>(race.Player),
            };
            if (start)
            {
                race.Track.StartRace();
            }
            return results;
        }

        /// <summary>Runs the race for some frames, then the bike rides its laps over the finish line.</summary>
        public void Finish(Motorcycle bike, int frames)
        {
            EngineLoop.Run(frames);
            for (int lap = 1; lap <= Track.TrackInfo.TotalLaps; lap++)
            {
                bike.transform.position = new Vector3(bike.transform.position.x, 1f, TrackLength - 10f);
                EngineLoop.Run(10);
                Quavarel.EventAggregator.GetEvent<CrossFinishLineEvent>().Publish(bike.GetInstanceID());
                bike.transform.position = new Vector3(bike.transform.position.x, 1f, 15f);
                EngineLoop.Run(10);
            }
        }
    }

    /// <summary>G17: race results and rewards.</summary>
    public class RaceResultsTests
    {
        [Fact]
        public void G17_TheFinishedRaceIsRankedRewardedSavedAndShownOnTheResultsBoard()
        {
            var race = ResultsRace.Load();
            var profile = Profiles.CurrentPlayerProfile;
            float coins = profile.Resources.SoftCurrency.Quantity;

            race.Finish(race.Rival, 100);
            race.Finish(race.Player, 25);
            EngineLoop.Step();
            // The finish panel's FSM asks for the results.
            race.Hud.UpdateRaceResults();

            IList<RaceResultItem> results = race.Hud.RaceResults;
            ICharacterDefinition rider = race.Player.CharacterDefinition, rival = race.Rival.CharacterDefinition;
            Assert.Equal(new[] { rival.Id, rider.Id }, new[] { results[0].RacerId, results[1].RacerId });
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
            var integration = ResultsAndUiScene.Prefab("RaceResults", go =>
            {
                go.AddComponent<RaceResultPicture>();
                board = go.AddComponent<RaceResultList>();
                var resultsIntegration = go.AddComponent<RaceResultsIntegration>();
                resultsIntegration.mainFSM = boardFsm = ResultsAndUiScene.Fsm(go.transform);
                resultsIntegration.leaderBoardFSM = listFsm = ResultsAndUiScene.Fsm(go.transform, "List");
                resultsIntegration.leaderboard = board;
            }).GetComponent<RaceResultsIntegration>();
            EngineLoop.Step();
            integration.RaceFinished();

            Assert.Equal(new[] { "BringIn", "Refresh" }, boardFsm.Fsm.ReceivedEvents);
            Assert.Equal(new[] { "RaceResultLoaded" }, listFsm.Fsm.ReceivedEvents);
            Assert.Equal(new[] { rival.Name, rider.Name }, new[] { board.resultItemList[0].playerName, board.resultItemList[1].playerName });
            Assert.Equal(new[] { "1", "2" }, new[] { board.resultItemList[0].position, board.resultItemList[1].position });
            Assert.True(board.resultItemList[1].isPlayerVehicle);
            Assert.Equal(integration.ConvertToRaceTime(results[1].TotalTime), board.resultItemList[1].time);
        }

        /// <summary>The track scene's rewards panel: its state machines and its cup messages.</summary>
        internal static RaceRewardsIntegration RewardsPanel()
        {
            return ResultsAndUiScene.Prefab("RaceRewards", go =>
            {
                var rewards = go.AddComponent<RaceRewardsIntegration>();
                rewards.mainFSM = ResultsAndUiScene.Fsm(go.transform);
                rewards.doubleRewardFSM = ResultsAndUiScene.Fsm(go.transform, "DoubleReward");
                rewards.doubleRewardButton = new GameObject("DoubleReward");
                var message = new[] { new RaceRewardsIntegration.CupsMessageItem { key = string.Empty, sheet = string.Empty, testText = "Well done" } };
                rewards.cupsMessageList3Cups = rewards.cupsMessageList2Cups = rewards.cupsMessageList1Cups = rewards.cupsMessageListNoCups = message;
            }).GetComponent<RaceRewardsIntegration>();
        }

        /// <summary>Wins the map point's race and goes back to the map; gives the rewards panel's FSM.</summary>
        static PlayMakerFSM WinAndLeave(bool newPlayer)
        {
            RaceRewardsIntegration rewards = null;
            var race = ResultsRace.Load(newPlayer: newPlayer, trackScene: () => rewards = RewardsPanel());
            race.Finish(race.Player, 100);
            race.Finish(race.Rival, 25);
            EngineLoop.Step();
            race.Hud.UpdateRaceResults();
            rewards.BringIn();
            race.Hud.LoadMap();
            EngineLoop.Step();
            return rewards.mainFSM;
        }

        [Fact]
        public void AWonEventPaysItsGemsAndCupsOnlyTheFirstTime()
        {
            PlayMakerFSM first = WinAndLeave(true);
            var resources = Profiles.CurrentPlayerProfile.Resources;
            float gems = resources.HardCurrency.Quantity, cups = resources.EventsCups.Quantity;
            // The map's event pays the hard currency the events table gives it.
            int eventGems = LevelManager.Instance.CurrentEvent.HardCurrencyReward;
            Assert.True(eventGems > 0);

            Assert.True(first.FsmVariables.GetFsmBool("isWin").Value);
            Assert.True(first.FsmVariables.GetFsmBool("HasGold").Value);
            Assert.False(first.FsmVariables.GetFsmBool("AlreadyHadGold").Value);
            Assert.Equal(eventGems.ToString(), first.FsmVariables.GetFsmString("HardReward").Value);
            Assert.Equal(3f, cups);
            // The first race after the start is paid the first place's experience of the player's level in the experience table.
            Assert.Equal(GlobalBalanceDataManager.GetExperienceRewardFromPlayerLevel(1, 1), resources.Experience.Quantity);
            Assert.Equal(PlayerResources.DefaultResources().HardCurrency.Quantity + eventGems, gems);

            PlayMakerFSM again = WinAndLeave(false);
            resources = Profiles.CurrentPlayerProfile.Resources;

            Assert.True(again.FsmVariables.GetFsmBool("isWin").Value);
            Assert.True(again.FsmVariables.GetFsmBool("AlreadyHadGold").Value);
            Assert.Equal("0", again.FsmVariables.GetFsmString("HardReward").Value);
            Assert.Equal(cups, resources.EventsCups.Quantity);
            // No gems from the event again: the second win's experience reaches the second level, whose row gives its own.
            Assert.Equal(2, Profiles.CurrentPlayerProfile.CurrentLevel);
            ResourceCap levelUp = Quavarel.Resolve<ProfileExperienceManager>().CurrentExperienceRow.GetCapByResourceID("HardCurrency");
            Assert.Equal(gems + levelUp.ValueToAdd, resources.HardCurrency.Quantity);
        }

        [Fact]
        public void AfterTheResultsTheGameLoadsTheMapAndThenTheStoreThroughItsOwnLoads()
        {
            var race = ResultsRace.Load();
            race.Finish(race.Player, 100);
            EngineLoop.Step();
            race.Hud.UpdateRaceResults();
            // The rival never left the start line of the two-lap race: it is timed at the player's pace for the whole race.
            IList<RaceResultItem> results = race.Hud.RaceResults;
            double player = (results[0].TotalTime - DateTime.MinValue).TotalSeconds;
            Assert.Equal(2 * player, (results[1].TotalTime - DateTime.MinValue).TotalSeconds, 2);

            LevelManager.Instance.LoadMap();
            EngineLoop.Run(40);
            Assert.Equal(SyncLevelLoader.MapSceneName, SceneManager.GetActiveScene().name);
            Assert.NotNull(UnityEngine.Object.FindObjectOfType<QuaraVio.NitroChimpWT.Map.NitroMapController>());
            Assert.Null(UnityEngine.Object.FindObjectOfType<TrackLoopController>());

            LevelManager.Instance.LoadStore();
            EngineLoop.Run(40);
            // The store scene by its name, without the bundle it would come from.
            Assert.EndsWith(SceneManager.GetActiveScene().name, SyncLevelLoader.StoreSceneName);
            Assert.NotNull(LevelManager.Instance);
        }
    }
}

namespace QuaraVio.Tests.Game
{
    /// <summary>G18: the tournaments the game ships.</summary>
    public class TournamentTests
    {
        /// <summary>The bike thrown above the road turns back flips one after another and lands.</summary>
        static void BackFlips(Motorcycle bike, int flips)
        {
            Jump(bike);
            TouchInput.DoBackFlip();
            for (int i = 0; i < flips; i++)
            {
                // Nose up past the vertical, upside down, upright again.
                Pitch(bike, -60f - 360f * i);
                Pitch(bike, -240f - 360f * i);
                Pitch(bike, -300f - 360f * i);
            }
            Land(bike);
        }

        [Fact]
        public void G18_EachStyleStageOfTheShippedTournamentScoresItsTricksKeepsItsProgressAndTheLastOnePaysTheWinner()
        {
            // The map's tournament list: the tournaments the game ships, built by the endgame manager at the start.
            RaceRig.Start();
            EndgameTournamentEvent tournament = Quavarel.Resolve<EndgameTournamentManager>().BuiltTournamentDefintions[0];
            Assert.Equal(2, tournament.TournamentEventDefinitions.Length);

            var first = ResultsRace.Of(RaceRig.Race.Next(null, tournament, true));
            // A style stage, ranked by the stunts done. The player rides it alone: nothing in the
            // game picks an endgame tournament's rival riders.
            Assert.IsType<StyleRaceResultsController>(Quavarel.Resolve<IRaceRewardsController>());
            Assert.Single(first.Track.TrackVehiclesCache);
            BackFlips(first.Player, 2);
            first.Finish(first.Player, 100);
            EngineLoop.Step();
            first.Hud.UpdateRaceResults();

            var results = LevelManager.Instance.TournamentResultsController;
            Assert.Equal(1, results.CurrentEventIndex);
            Assert.False(results.IsTournamentFinished);
            Assert.Equal(200f, results.PlayerTournamentScore);
            var saved = Profiles.CurrentPlayerProfile.Tournament;
            Assert.True(Quavarel.Resolve<EndgameTournamentManager>().IsTournamentAlreadyStarted(tournament.ProfileId, false));
            Assert.Equal(1, saved.currEvtIndex);
            Assert.Equal(200, saved.scorePlayer.score);
            var profile = Profiles.CurrentPlayerProfile;
            float gems = profile.Resources.HardCurrency.Quantity, coins = profile.Resources.SoftCurrency.Quantity;

            // The results panel loads the next stage behind the load screen.
            first.Hud.LoadNextTournamentEvent();
            LoadScreenController.Instance.SendLoadScreenFadeInCompleteEvent();
            RaceRewardsIntegration rewards = null;
            var last = ResultsRace.Of(RaceRig.Race.Next(() => rewards = RaceResultsTests.RewardsPanel(), null, true));
            Assert.Same(tournament.TournamentEventDefinitions[1], LevelManager.Instance.CurrentEvent);
            BackFlips(last.Player, 3);
            last.Finish(last.Player, 100);
            EngineLoop.Step();
            last.Hud.UpdateRaceResults();
            // The won tournament also draws a prize from its gatcha table.
            GatchaTableItem prize = Quavarel.Resolve<GatchaRewardController>().RewardGatchaItem;
            float prizeCoins = prize.ItemType == GatchaItemType.SoftCurrency ? prize.Quantity : 0f;
            float prizeGems = prize.ItemType == GatchaItemType.HardCurrency ? prize.Quantity : 0f;

            results = LevelManager.Instance.TournamentResultsController;
            Assert.True(results.IsTournamentFinished);
            Assert.Equal(500f, results.PlayerTournamentScore);
            Assert.True(results.WonTournament);
            Assert.True(results.IsSilverCup);
            Assert.False(results.IsGoldCup);
            Assert.Equal(gems + tournament.HardCurrencyReward + prizeGems, profile.Resources.HardCurrency.Quantity);
            Assert.Equal(coins + tournament.CashReward + prizeCoins, profile.Resources.SoftCurrency.Quantity);
            Assert.Equal("200 + 300", last.Hud.TournamentResults[0].TotalScore);

            // The rewards panel shows the won tournament as a win, not also as a loss.
            rewards.BringIn();
            Assert.True(rewards.mainFSM.FsmVariables.GetFsmBool("isWin").Value);
            Assert.False(rewards.mainFSM.FsmVariables.GetFsmBool("isLose").Value);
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
            var race = ResultsRace.Load(start: false);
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
            Assert.InRange(path.position.z, TrackLength - 50f, TrackLength - 30f);

            EngineLoop.Run(600);

            Assert.Equal(new[] { "fade", "finished" }, raised);
            Assert.Same(shake, main.transform.parent);
        }

        [Fact]
        public void TheHudShowsTheRacersLapPlaceAndTimeAndLosingFocusPausesOnlyWhileRacing()
        {
            PlayMakerFSM hudFsm = null;
            RaceHudIntegration hud = null;
            // The track scene's race HUD, on the HUD's view model.
            var race = ResultsRace.Load(start: false, trackScene: () => ResultsAndUiScene.Prefab("RaceHud", go =>
            {
                go.AddComponent<GameHudView>().viewModel = UnityEngine.Object.FindObjectOfType<GameHudViewModel>();
                hud = go.AddComponent<RaceHudIntegration>();
                hud.mainFSM = hudFsm = ResultsAndUiScene.Fsm(go.transform);
                hud.StyleCupPositionsFSM = ResultsAndUiScene.Fsm(go.transform, "StyleCup");
            }));
            race.Track.StartRace();
            EngineLoop.Run(60);
            race.Rival.transform.position = new Vector3(race.Rival.transform.position.x, 1f, 100f);
            EngineLoop.Run(30);
            hud.BringIn();

            Assert.Equal(race.Track.TrackInfo.TotalLaps.ToString(), hudFsm.FsmVariables.GetFsmString("MaxLap").Value);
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

        [Fact]
        public void ThePlayersCrashHidesTheHudAndItsRespawnBringsItBack()
        {
            UIPanel trackHud = null, boostBar = null;
            // The track scene's race HUD, with its track panel and its boost bar panel.
            var race = ResultsRace.Load(start: false, trackScene: () => ResultsAndUiScene.Prefab("RaceHud", go =>
            {
                var view = go.AddComponent<GameHudView>();
                view.viewModel = UnityEngine.Object.FindObjectOfType<GameHudViewModel>();
                trackHud = ResultsAndUiScene.Prefab("TrackHud", panel => panel.AddComponent<UIPanel>(), go.transform).GetComponent<UIPanel>();
                boostBar = ResultsAndUiScene.Prefab("BoostBar", panel => panel.AddComponent<UIPanel>(), go.transform).GetComponent<UIPanel>();
                ResultsAndUiScene.Set(view, "trackHudPanel", trackHud);
                ResultsAndUiScene.Set(view, "boostBarPanel", boostBar);
            }));
            race.Race.Go();
            // The bike prefab's crash trigger, and a wall beside the track.
            var triggerObject = new GameObject("CrashTrigger");
            triggerObject.transform.SetParent(race.Player.transform);
            triggerObject.AddComponent<BoxCollider>().isTrigger = true;
            var crashTrigger = triggerObject.AddComponent<CrashTrigger>();
            var wall = new GameObject("Wall").AddComponent<BoxCollider>();
            EngineLoop.Step();
            Assert.True(trackHud.gameObject.activeSelf);

            crashTrigger.SendMessage("OnTriggerEnter", wall);

            Assert.False(trackHud.gameObject.activeSelf);
            Assert.False(boostBar.gameObject.activeSelf);

            EngineLoop.Run(105);

            Assert.True(trackHud.gameObject.activeSelf);
            Assert.True(boostBar.gameObject.activeSelf);
        }
    }
}
