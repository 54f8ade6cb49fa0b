/*
 * Builds scene objects in code through the static helpers of ResultsAndUiScene and
 * StartAndDataScene for four test classes. AchievementTests set up an achievement of two
 * coin-earning steps on inactive templates and award 120 coins through CurrencyAwardedEvent. They
 * then check the completed step, the achievements panel row and its claim, and the progress
 * reported to Google Play Game Services once the player signs in. StoryDialogTests play a two-line
 * dialog through DialogSystem and its UI. TutorialTests load a race with the tutorial HUD and
 * check that each instruction pauses the game until its gesture, and PhotoModeTests take, share
 * and dismiss a bullet-time snapshot.
 */
using System.Collections.Generic;
using System.IO;
using Prime31;
using QuaraVio.Core;
using QuaraVio.Core.SubActions;
using QuaraVio.NitroChimpWTCore.Controllers;
using QuaraVio.NitroChimpWTCore.Events;
using QuaraVio.NitroChimpWTCore.Model;
using QuaraVio.Store.Currencies;
using UnityEngine;
using Xunit;
using static QuaraVio.Tests.Game.ResultsAndUiScene;
using static QuaraVio.Tests.Game.StartAndDataScene;

namespace QuaraVio.Tests.Game
{
    /// <summary>G24: missions, achievements and the player's stats.</summary>
    public class AchievementTests
    {
        [Fact]
        public void G24_EarnedCoinsCompleteAnAchievementStepWhoseRewardIsClaimedFromThePanel()
        {
            // The callback runs while the scene starts, so the MissionController already holds the
            // achievement when it comes up.
            ResultsAndUiScene.Start(() =>
            {
                // Prefab assets: active templates kept out of the running scene.
                var assets = new GameObject("Assets");
                // An inactive parent keeps the mission and achievement components on its children
                // from running in the scene.
                assets.SetActive(false);
                // Local function that builds a step, which completes once the total soft currency
                // earned reaches coins and rewards the given amount of soft currency.
                Mission Step(int coins, int reward)
                {
                    var go = new GameObject("EarnCoins" + coins);
                    go.transform.parent = assets.transform;
                    var mission = go.AddComponent<TotalCurrencyEarnedMission>();
                    mission.type = CurrencyType.SoftCurrency;
                    mission.amount = coins;
                    mission.description = "Earn " + coins + " coins";
                    mission.reward = go.AddComponent<MissionReward>();
                    mission.reward.rewardType = MissionReward.MissionRewardType.SOFT_CURRENCY;
                    mission.reward.rewardAmount = reward;
                    return mission;
                }
                var collectorAsset = new GameObject("Collector");
                collectorAsset.transform.parent = assets.transform;
                var collector = collectorAsset.AddComponent<Achievement>();
                collector.id = "collector";
                // Step IDs are the achievement id plus the step index: collector_0 needs 100 coins
                // and pays 50, and collector_1 needs 300 and pays 150.
                collector.missions = new[] { Step(100, 50), Step(300, 150) };
                // The static component of the first scene that holds the achievements.
                PlacedPrefab("StaticPrefabs/MissionController_v1", go => go.AddComponent<MissionController>().achievements = new[] { collector });
            });

            // The achievements panel with one row.
            PlayMakerFSM panelFsm = null, rowFsm = null;
            AchivmentsPanelIntegration panel = null;
            AchivementsItemIntegration row = null;
            // The panel has its row as a child object; Fsm creates each FSM under its own
            // transform.
            Prefab("AchievementsPanel", go =>
            {
                panel = go.AddComponent<AchivmentsPanelIntegration>();
                panel.mainFSM = panelFsm = Fsm(go.transform);
                panel.achivmentItem = go.AddComponent<AchivmentItem>();
                Prefab("Row", child =>
                {
                    row = child.AddComponent<AchivementsItemIntegration>();
                    row.itemFSM = rowFsm = Fsm(child.transform);
                    row.claimRewardEffect = child.AddComponent<ParticleSystem>();
                }, go.transform);
            });
            var completed = new List<string>();
            // Records the ID of each step the controller reports as complete.
            MissionController.OnAchievementMissionComplete = mission => completed.Add(mission.ID);
            EngineLoop.Step();
            var resources = Profiles.CurrentPlayerProfile.Resources;
            // The final check, this balance plus 50, shows that the 120 awarded through the event
            // do not reach the balance; only the claimed reward does.
            float coins = resources.SoftCurrency.Quantity;

            // Race rewards pay 120 coins.
            Quavarel.EventAggregator.GetEvent<CurrencyAwardedEvent>().Publish(new CurrencyAwardedArguments { Amount = 120, Type = CurrencyType.SoftCurrency });
            // 60 frames let the controller count the award.
            EngineLoop.Run(60);

            // 120 coins pass the first step's 100 but not the second's 300, so only collector_0
            // completes.
            Assert.Equal(new[] { "collector_0" }, completed);
            // BringIn fills the panel's list with an entry for the achievement.
            panel.BringIn();
            AchivmentItem.AchivmentsItemList shown = panel.achivmentItem.achivmentsList[0];
            Assert.Equal("collector_0", shown.currentMissionId);
            Assert.Equal("50", shown.reward);
            Assert.True(shown.isSoftCurrency);
            // Progress is the total earned over the current step's amount, 120 over 100, and is
            // not capped.
            Assert.Equal("120/100", shown.progressString);
            Assert.Equal(1, shown.currentLevel);

            // The row's FSM shows the panel's entry; the player taps Claim.
            rowFsm.FsmVariables.GetFsmString("id").Value = shown.id;
            rowFsm.FsmVariables.GetFsmString("CurrentMissionId").Value = shown.currentMissionId;
            rowFsm.FsmVariables.GetFsmString("Reward").Value = shown.reward;
            rowFsm.FsmVariables.GetFsmBool("isSoftCurrency").Value = shown.isSoftCurrency;
            rowFsm.FsmVariables.GetFsmInt("achievementIndex").Value = shown.achievementIndex;
            // The second claim must change nothing: the balance rises by 50 only once, one
            // CoinsEffect event arrives, and the claim list holds a single value.
            row.ClaimReward();
            row.ClaimReward();

            Assert.Equal(coins + 50, resources.SoftCurrency.Quantity);
            Assert.Single(rowFsm.Fsm.ReceivedEvents, "CoinsEffect");
            // After the claim, the row moves on to the next step, collector_1, whose progress
            // reads 120/300.
            Assert.Equal("collector_1", rowFsm.FsmVariables.GetFsmString("CurrentMissionId").Value);
            Assert.Equal("120/300", rowFsm.FsmVariables.GetFsmString("ProgressString").Value);
            // The profile's claimed list holds the single value 1.
            Assert.Equal(new[] { 1 }, Profiles.CurrentPlayerProfile.Achievements.rewardClaimed);
        }

        [Fact]
        public void ProgressMadeWhileNotSignedInToTheGameServicesIsReportedOnceThePlayerSignsIn()
        {
            // Game services state is reset before and after the test, so the recorded increments
            // belong to this test only.
            PlayGameServices.ResetForTests();
            ResultsAndUiScene.Start(() =>
            {
                var assets = new GameObject("Assets");
                assets.SetActive(false);
                // Builds the same two-step achievement as in the test above, without the
                // description or reward amount, which this test does not read.
                Mission Step(int coins)
                {
                    var go = new GameObject("EarnCoins" + coins);
                    go.transform.parent = assets.transform;
                    var mission = go.AddComponent<TotalCurrencyEarnedMission>();
                    mission.type = CurrencyType.SoftCurrency;
                    mission.amount = coins;
                    mission.reward = go.AddComponent<MissionReward>();
                    return mission;
                }
                var collectorAsset = new GameObject("Collector");
                collectorAsset.transform.parent = assets.transform;
                var collector = collectorAsset.AddComponent<Achievement>();
                collector.id = "collector";
                collector.missions = new[] { Step(100), Step(300) };
                PlacedPrefab("StaticPrefabs/MissionController_v1", go => go.AddComponent<MissionController>().achievements = new[] { collector });
            });
            // The scene's game services object signs in to Google Play Game Services; nobody is signed in.
            Prefab("GameServices", go => go.AddComponent<InitGameServices>());
            var completed = new List<string>();
            MissionController.OnAchievementMissionComplete = mission => completed.Add(mission.ID);
            EngineLoop.Step();

            Quavarel.EventAggregator.GetEvent<CurrencyAwardedEvent>().Publish(new CurrencyAwardedArguments { Amount = 120, Type = CurrencyType.SoftCurrency });
            // During 160 frames with no signed-in player, nothing is reported.
            EngineLoop.Run(160);
            Assert.Empty(PlayGameServices.AchievementIncrements);
            // Signing in lets the held progress go out within 60 frames.
            PlayGameServices.SignInForTests("Ana");
            EngineLoop.Run(60);

            // The two values equal each step's progress in percent: 120 of 100 coins is capped at
            // 100, and 120 of 300 is 40.
            Assert.Equal(new[] { new KeyValuePair<string, int>("collector_0", 100), new KeyValuePair<string, int>("collector_1", 40) }, PlayGameServices.AchievementIncrements);
            // Completion is still reported only once, for the first step.
            Assert.Equal(new[] { "collector_0" }, completed);
            PlayGameServices.ResetForTests();
        }
    }

    /// <summary>G26: the story dialogs.</summary>
    public class StoryDialogTests
    {
        [Fact]
        public void AStoryDialogShowsEachLineWithItsSpeakerUntilItEnds()
        {
            // The dialog system's static prefab, with its UI wired to a canvas of named child
            // parts built with Part.
            ResultsAndUiScene.Start(() => PlacedPrefab("StaticPrefabs/DialogSystem_v1", go =>
            {
                var dialogs = go.AddComponent<DialogSystem>();
                var ui = go.AddComponent<DialogSystemUI>();
                ui.dialogSystem = dialogs;
                ui.camera = go.AddComponent<Camera>();
                ui.uiCanvas = new GameObject("Canvas").AddComponent<Canvas>();
                ui.uiCanvas.transform.SetParent(go.transform);
                ui.characterName = Part<TMPro.TextMeshProUGUI>(ui.uiCanvas.transform, "Name");
                ui.dialogText = Part<TMPro.TextMeshProUGUI>(ui.uiCanvas.transform, "Text");
                ui.leftSidePortrait = Part<UnityEngine.UI.RawImage>(ui.uiCanvas.transform, "LeftPortrait");
                ui.rightSidePortrait = Part<UnityEngine.UI.RawImage>(ui.uiCanvas.transform, "RightPortrait");
                // The left portrait's landscape layout sets its offsets from a corner pivot.
                ui.leftSidePortrait.gameObject.AddComponent<RectTransform>();
                var layout = ui.leftSidePortrait.gameObject.AddComponent<ChangePositionOnOrientationChange>();
                layout.useOffsets = true;
                // Landscape layout for the left portrait: stretched anchors, a corner pivot, and
                // the offsets the later asserts read.
                layout.landsScapeData = new ChangePositionOnOrientationChange.LandsScapeData { localPosition = true, anchorsMin = Vector2.zero, anchorsMax = Vector2.one, pivot = Vector2.zero, offsetMin = new Vector2(10f, -20f), offsetMax = new Vector2(-10f, -20f), rotation = Quaternion.identity, scale = Vector3.one };
                // The right portrait and the speech bubble get the component with its default
                // data.
                ui.rightSidePortrait.gameObject.AddComponent<ChangePositionOnOrientationChange>();
                ui.leftSideSpeechIndicator = Part<RectTransform>(ui.uiCanvas.transform, "LeftBubble").gameObject;
                ui.rightSideSpeechIndicator = Part<RectTransform>(ui.uiCanvas.transform, "RightBubble").gameObject;
                ui.speechBubbleFrame = Part<RectTransform>(ui.uiCanvas.transform, "Bubble");
                ui.changePositionOnOrientationChange = ui.speechBubbleFrame.gameObject.AddComponent<ChangePositionOnOrientationChange>();
            }));
            // The riders' prefabs in the game's Resources.
            foreach (string rider in new[] { "Rider", "Coach" })
            {
                var prefab = new GameObject(rider);
                prefab.AddComponent<Animator>();
                prefab.AddComponent<Character>();
                // Placed under Characters/, the path that each actor's definition names for that
                // rider's prefab.
                Resources.PlaceForTests("Characters/" + rider, prefab);
            }
            // The system and its UI sit on the same object; the UI parts are read here so the
            // asserts can check them.
            var system = Quavarel.Resolve<DialogSystem>();
            var shown = system.GetComponent<DialogSystemUI>();
            TMPro.TextMeshProUGUI speaker = shown.characterName, text = shown.dialogText;
            UnityEngine.UI.RawImage left = shown.leftSidePortrait, right = shown.rightSidePortrait;
            var definition = Prefab("IntroDialog", go =>
            {
                var sequence = go.AddComponent<DialogSequence>();
                // Two lines as XML: the Rider speaks first on the default side, and the Coach
                // second with side R.
                sequence.dialogText = new TextAsset("<dialog><line character=\"Rider\" line=\"Ready?\"/><line character=\"Coach\" line=\"Go!\" side=\"R\"/></dialog>");
                sequence.actors = new[] { Actor("Rider"), Actor("Coach") };
                sequence.startOnSequenceLoaded = true;
                // With AutoDestroy set, the end of the test expects the sequence to have been
                // destroyed once the dialog closes.
                sequence.AutoDestroy = true;
            });
            var ended = new List<string>();
            Quavarel.EventAggregator.GetEvent<CharacterDialogEnd>().Subscribe(() => ended.Add("end"), true);
            // One frame lets the scene's components start before the dialog loads.
            EngineLoop.Step();

            // Loading shows the first line at once, without a frame.
            Quavarel.Resolve<DialogSystem>().LoadDialog(definition.GetComponent<DialogSequence>());

            Assert.Equal("Rider", speaker.text);
            Assert.Equal("Ready?", text.text);
            Assert.True(left.gameObject.activeSelf && !right.gameObject.activeSelf);
            // The speaker's portrait shows the render texture of that speaker's instanced
            // character, and only the speaking character is active.
            Assert.Same(system.InstancedCharacters[0].rendertexture, left.texture);
            Assert.True(system.InstancedCharacters[0].character.gameObject.activeSelf);
            Assert.False(system.InstancedCharacters[1].character.gameObject.activeSelf);
            // Shown, the left portrait takes its landscape layout.
            EngineLoop.Step();
            var leftRect = left.GetComponent<RectTransform>();
            Assert.Equal(new Vector2(10f, 20f), leftRect.offsetMin);
            Assert.Equal(new Vector2(-10f, -20f), leftRect.offsetMax);

            // Advancing switches the speaker, the text, the side and the portrait.
            system.AdvanceDialog();

            Assert.Equal("Coach", speaker.text);
            Assert.Equal("Go!", text.text);
            Assert.True(right.gameObject.activeSelf && !left.gameObject.activeSelf);
            Assert.Same(system.InstancedCharacters[1].rendertexture, right.texture);

            // Kept before the last advance and compared with == below, because Unity's equality
            // reports a destroyed object as null, which Assert.Null would not see.
            DialogSequence loaded = system.dialogDefinition;
            system.AdvanceDialog();
            // Two frames let the end be published and the sequence be destroyed.
            EngineLoop.Run(2);

            Assert.Equal(new[] { "end" }, ended);
            Assert.True(loaded == null);
            // The closing is also broadcast to PlayMaker FSMs.
            Assert.Contains("DialogClosed", PlayMakerFSM.BroadcastEvents);
        }

        /// <summary>
        /// Adds a named child object under parent carrying the one component a UI field needs.
        /// </summary>
        static T Part<T>(Transform parent, string name) where T : Component
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent);
            return go.AddComponent<T>();
        }

        /// <summary>
        /// Builds an actor whose character asset holds the rider's id and the prefab path matching
        /// the Resources placement above.
        /// </summary>
        static CinemaActor Actor(string name)
        {
            var character = ScriptableObject.CreateInstance<CharacterAsset>();
            character.Definition = new CharacterBaseDefinition { Id = name, CharacterPrefabAbsolutePath = "Assets/GameAssets/Resources/Characters/" + name + ".prefab" };
            var asset = ScriptableObject.CreateInstance<CinemaActorAsset>();
            asset.characterAsset = character;
            return new CinemaActor { name = name, cinemaActorAsset = asset };
        }
    }
}

namespace QuaraVio.Tests.Game
{
    /// <summary>G27: the tutorial's instructions, completed by the gesture they teach.</summary>
    public class TutorialTests
    {
        readonly RaceRig.Race race;
        /// <summary>
        /// These three are assigned in TutorialHud, a method called during Load rather than the
        /// constructor body, so they cannot be readonly.
        /// </summary>
        TutorialDemoIntegration tutorial;
        PlayMakerFSM fsm;
        TMPro.TextMeshProUGUI label;
        /// <summary>
        /// Holds the answers passed to the tutorial's callback; opening an instruction adds true.
        /// </summary>
        readonly List<bool> closed = new List<bool>();

        public TutorialTests()
        {
            // A new player's race, its track's HUD holding the tutorial.
            race = RaceRig.Race.Load(TutorialHud);
            race.Go();
        }

        /// <summary>The race HUD of the tutorial track.</summary>
        void TutorialHud()
        {
            Prefab("TutorialHUD", go =>
            {
                go.AddComponent<TutorialInputSimulator>();
                tutorial = go.AddComponent<TutorialDemoIntegration>();
                fsm = Fsm(go.transform);
                label = go.AddComponent<TMPro.TextMeshProUGUI>();
                // Set assigns the integration's private fields by name.
                Set(tutorial, "mainFsm", fsm);
                Set(tutorial, "instructionLabelField", label);
                // Instruction keys, looked up in the Tutorial localization table, as the boost
                // step's label shows.
                Set(tutorial, "tutorialInstructionLocalizationKeys", new[] { "TUT_ACCEL", "TUT_LANES", "TUT_FLIPS", "TUT_WHEELIE", "TUT_ITEMS", "TUT_BOOST", "TUT_STUNTS" });
            });
        }

        [Fact]
        public void G27_AnInstructionPausesTheRaceUntilThePlayerMakesItsGesture()
        {
            // The track's trigger opens the boost instruction.
            tutorial.TogglePause(true, TutorialDemoIntegration.TutorialStep.Boost, closed.Add);

            // Opening the instruction pauses the game, brings in the panel, shows the boost step's
            // localized text and calls the callback with true.
            Assert.True(PauseGame.IsGamePaused);
            Assert.Equal(new[] { "BringIn" }, fsm.Fsm.ReceivedEvents);
            Assert.Equal(Quavarel.Language.Get("TUT_BOOST", "Tutorial"), label.text);
            Assert.Equal(new[] { true }, closed);

            // A swipe down the screen is not the boost gesture: the game stays paused and no
            // Dismiss arrives.
            RaceRig.Swipe(new Vector2(900, 500), new Vector2(900, 200));
            Assert.True(PauseGame.IsGamePaused);
            Assert.Equal(new[] { "BringIn" }, fsm.Fsm.ReceivedEvents);

            // The upward swipe closes the instruction: the game resumes and the FSM gets Dismiss.
            RaceRig.Swipe(new Vector2(900, 200), new Vector2(900, 500));
            Assert.False(PauseGame.IsGamePaused);
            Assert.Equal(new[] { "BringIn", "Dismiss" }, fsm.Fsm.ReceivedEvents);
        }

        [Fact]
        public void ASwipeWithANewPlayersSettingsClosesTheLaneStepAndMovesTheBikeALane()
        {
            tutorial.TogglePause(true, TutorialDemoIntegration.TutorialStep.ChangeLanes, closed.Add);
            Assert.True(PauseGame.IsGamePaused);

            // Down the screen: a lane to the right.
            RaceRig.Swipe(new Vector2(900, 500), new Vector2(900, 300));
            // Two frames let the lane change take effect.
            EngineLoop.Run(2);

            Assert.False(PauseGame.IsGamePaused);
            Assert.Equal(new[] { "BringIn", "Dismiss" }, fsm.Fsm.ReceivedEvents);
            // The player's lane offset is now one sub-lane separation to the right.
            Assert.Equal(RaceRig.SubLaneSeparation, race.Player.CurrentLaneOffset.x);
        }

        [Fact]
        public void UsingAnItemClosesTheItemInstruction()
        {
            tutorial.TogglePause(true, TutorialDemoIntegration.TutorialStep.Items, closed.Add);
            Assert.True(PauseGame.IsGamePaused);

            // Any activated sub-action counts as using an item: the instruction closes and the
            // tutorial records the item as used.
            Quavarel.EventAggregator.GetEvent<SubActionActivatedEvent>().Publish();

            Assert.False(PauseGame.IsGamePaused);
            Assert.Equal(new[] { "BringIn", "Dismiss" }, fsm.Fsm.ReceivedEvents);
            Assert.True(tutorial.AlreadyUsedItem);
        }
    }

    /// <summary>G32: photo mode, the snapshot and sharing it.</summary>
    public class PhotoModeTests
    {
        [Fact]
        public void G32_PhotoModeOrbitsFromTheRaceCameraAndSharesTheSnapshotTakenAsAPng()
        {
            ResultsAndUiScene.Start();
            // Tagged MainCamera so photo mode finds it as the race camera; the orbit camera must
            // start from its position.
            var mainCamera = new GameObject("RaceCamera") { tag = "MainCamera" };
            mainCamera.AddComponent<Camera>();
            mainCamera.transform.position = new Vector3(0, 3, -8);
            Camera snapshotCamera = null;
            C2TouchOrbitCamera orbit = null;
            // Bullet time holds the snapshot camera and the snapshot taker, with the orbit camera
            // and its height settings on a child object.
            Prefab("BulletTime", go =>
            {
                var bulletTime = go.AddComponent<BulletTimeSnapshot>();
                bulletTime.snapshotCamera = snapshotCamera = go.AddComponent<Camera>();
                bulletTime.snapshot = go.AddComponent<TakeSnapshot>();
                Prefab("Orbit", child =>
                {
                    bulletTime.orbitCamera = orbit = child.AddComponent<C2TouchOrbitCamera>();
                    bulletTime.orbitCameraParams = child.AddComponent<SetOrbitCameraHeight>();
                    bulletTime.orbitCameraParams.orbitCamera = orbit;
                }, go.transform);
            });
            SnapshotIntegration photo = null;
            Prefab("SnapshotUI", go =>
            {
                photo = go.AddComponent<SnapshotIntegration>();
                photo.mainFSM = Fsm(go.transform);
                photo.image = go.AddComponent<UnityEngine.UI.RawImage>();
                photo.ratio = go.AddComponent<UnityEngine.UI.AspectRatioFitter>();
            });
            // Two frames let everything start; then earlier Android calls are dropped, so index 0
            // below is the share call.
            EngineLoop.Run(2);
            EtceteraAndroid.Calls.Clear();

            photo.SnapshotInit();
            // Entering photo mode pauses the game, hides the race camera and enables the snapshot
            // and orbit cameras.
            BulletTimeSnapshot.Instance.StartBulletTimeSnapshot();

            Assert.True(PauseGame.IsGamePaused);
            Assert.False(mainCamera.activeSelf);
            Assert.True(snapshotCamera.enabled && orbit.enabled);
            Assert.Equal(mainCamera.transform.position, orbit.transform.position);

            // The snap button is pressed during a frame.
            photo.Invoke("Snapshot", 0f);
            // Three frames let the snapshot be taken, saved and shared.
            EngineLoop.Run(3);

            string shared = Path.Combine(Application.persistentDataPath, "snapshot.png");
            Assert.Equal("shareImageWithNativeShareIntent", EtceteraAndroid.Calls[0].Method);
            // Full paths are compared, so separators and relative parts do not matter.
            Assert.Equal(shared, Path.GetFullPath((string)EtceteraAndroid.Calls[0].Arguments[0]));
            // The PNG on disk is as wide as the screen.
            Assert.Equal(Screen.width, new WWW("file://" + shared).texture.width);
            Assert.Same(TakeSnapshot.Instance.Snapshot, photo.image.texture);
            Assert.Equal(new[] { "Dismiss", "DismissShare", "BringIn" }, photo.mainFSM.Fsm.ReceivedEvents);

            // Dismissing resumes the game, shows the race camera again, deletes the PNG and drops
            // the snapshot.
            photo.Dismiss();

            Assert.False(PauseGame.IsGamePaused);
            Assert.True(mainCamera.activeSelf);
            Assert.False(File.Exists(shared));
            Assert.Null(TakeSnapshot.Instance.Snapshot);
        }
    }
}
