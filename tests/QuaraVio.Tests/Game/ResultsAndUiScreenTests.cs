/*
 * Tests for dialogs, settings, the player gates, bindings and the map. Each test starts the first
 * scene through ResultsAndUiScene.Start, optionally placing a prefab at its Resources path inside
 * the callback so that GameSetup uses it. It then builds components on inactive objects with
 * Prefab and runs frames with EngineLoop.Step or Run, so the components start before the test
 * acts. Input is simulated with Input.SetKey and TouchScreenKeyboard.lastOpened. Results are read
 * from the FSM events and variables, the pause state, the saved profile, or the local server
 * tables.
 */
using System;
using System.Collections.Generic;
using QuaraVio.Core;
using QuaraVio.Core.Binding;
using QuaraVio.Core.Effects;
using QuaraVio.Core.Map;
using QuaraVio.Core.Map.Events;
using QuaraVio.NitroChimpWT;
using QuaraVio.NitroChimpWT.Adapters.Legal;
using QuaraVio.NitroChimpWT.Map;
using QuaraVio.NitroChimpWT.ValueConverters;
using QuaraVio.NitroChimpWT.UI;
using QuaraVio.NitroChimpWT.UI.Settings.ViewModels;
using QuaraVio.NitroChimpWTCore.Controllers;
using QuaraVio.NitroChimpWTCore.Interfaces.Repository;
using QuaraVio.NitroChimpWTCore.Model;
using QuaraVio.ObmeZaWT;
using QuaraVio.ObmeZaWT.UI;
using QuaraVio.Store.Currencies;
using QuaraVio.Store.StoreEntities;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static QuaraVio.Tests.Game.ResultsAndUiScene;
using static QuaraVio.Tests.Game.StartAndDataScene;

namespace QuaraVio.Tests.Game
{
    /// <summary>G26: the confirm dialog and the story dialogs.</summary>
    public class DialogTests
    {
        /// <summary>
        /// The dialog that GameSetup took from the placed prefab; xUnit builds a new class
        /// instance, and so a new scene, for each test.
        /// </summary>
        DialogView dialog;
        PlayMakerFSM fsm;

        public DialogTests()
        {
            // The confirm dialog prefab: the view on its root, the FSM panel that shows it below.
            ResultsAndUiScene.Start(() => PlacedPrefab("StaticPrefabs/ConfirmDialog_v2_PREF", go =>
            {
                var view = go.AddComponent<DialogView>();
                Prefab("Message", child =>
                {
                    // The integration and the view point at each other; the tests reach the FSM
                    // only through view.messageDialogIntegration.
                    var integration = child.AddComponent<MessageDialogIntegration>();
                    integration.mainFSM = Fsm(child.transform);
                    integration.dialogView = view;
                    view.messageDialogIntegration = integration;
                }, go.transform);
            }));
            // Found after Start returns, so this is the instance built inside the callback, not a
            // new one made by GameSetup.
            dialog = UnityEngine.Object.FindObjectOfType<DialogView>();
            fsm = dialog.messageDialogIntegration.mainFSM;
            // One frame lets the placed components run their start code before a test shows
            // anything.
            EngineLoop.Step();
        }

        [Fact]
        public void G26_TheConfirmDialogPausesShowsItsTextAndReportsTheChoice()
        {
            var answers = new List<bool>();
            // Resolving the dialog through the container checks that GameSetup registered the
            // placed view: the events asserted below arrive on that view's FSM.
            Quavarel.Resolve<QuaraVio.Contracts.UI.IDialogBox>().ShowDialog("Sync", "Keep the cloud copy?", "Yes", "No", true, answers.Add);

            Assert.True(PauseGame.IsGamePaused);
            Assert.Equal(0f, Time.timeScale);
            // Showing sends Dismiss before BringIn and Refresh; the order is part of what is
            // checked.
            Assert.Equal(new[] { "Dismiss", "BringIn", "Refresh" }, fsm.Fsm.ReceivedEvents);
            Assert.Equal("Sync", fsm.FsmVariables.GetFsmString("MessageTitle").Value);
            Assert.Equal("Keep the cloud copy?", fsm.FsmVariables.GetFsmString("MessageText").Value);
            Assert.Equal("No", fsm.FsmVariables.GetFsmString("CancelLabelText").Value);
            Assert.True(fsm.FsmVariables.GetFsmBool("EnableBanner").Value);

            // The back key cancels the dialog.
            Input.SetKey(KeyCode.Escape, true);
            EngineLoop.Step();

            // Cancel reports false once, and unpausing brings the time scale back from 0 to 1.
            Assert.Equal(new[] { false }, answers);
            Assert.False(PauseGame.IsGamePaused);
            Assert.Equal(1f, Time.timeScale);
            Assert.Equal("Dismiss", fsm.Fsm.ReceivedEvents[fsm.Fsm.ReceivedEvents.Count - 1]);
        }

        [Fact]
        public void AOneButtonDialogShowsOnlyTheSoloOkButtonAndMayKeepTheGamePaused()
        {
            var answers = new List<bool>();
            // With these flags the dialog uses the solo OK layout with no banner, as the four
            // asserts below check.
            dialog.ShowDialog("Saved", false, true, answers.Add);

            Assert.True(fsm.FsmVariables.GetFsmBool("IsSoloOK").Value);
            Assert.False(fsm.FsmVariables.GetFsmBool("OkButton").Value);
            Assert.False(fsm.FsmVariables.GetFsmBool("CancelButton").Value);
            Assert.False(fsm.FsmVariables.GetFsmBool("EnableBanner").Value);

            dialog.OkDialog();

            Assert.Equal(new[] { true }, answers);
            // Unlike the cancel in G26, OK here leaves the game paused.
            Assert.True(PauseGame.IsGamePaused);
        }
    }

    /// <summary>G28: the settings panel.</summary>
    public class SettingsTests
    {
        [Fact]
        public void G28_TheSettingsPanelShowsAndKeepsThePlayersChoices()
        {
            // Passing PlaceSettingsPrefab makes GameSetup take the settings object from that
            // prefab instead of creating a new one.
            ResultsAndUiScene.Start(PlaceSettingsPrefab);
            SettingsViewModel model = SettingsViewModel.Instance;
            // The integration lives on the Panel child that PlaceSettingsPrefab builds under the
            // view model.
            SettingsIntegration integration = model.GetComponentInChildren<SettingsIntegration>();
            PlayMakerFSM fsm = integration.mainFSM;
            EngineLoop.Step();

            // The view is resolved from the container, so GameSetup must register the view from
            // the placed prefab.
            Quavarel.Resolve<SettingsView>().ShowPanel();

            // Unlike the dialog, showing this panel sends no Dismiss first.
            Assert.Equal(new[] { "BringIn", "Refresh" }, fsm.Fsm.ReceivedEvents);
            Assert.True(fsm.FsmVariables.GetFsmBool("EnableMusic").Value);
            Assert.True(fsm.FsmVariables.GetFsmBool("EnableSoundFx").Value);
            // FSM variable names must match exactly as spelled here; with preferences cleared by
            // Start, English is the selected language.
            Assert.True(fsm.FsmVariables.GetFsmBool("lenguageLabel_English").Value);
            Assert.False(string.IsNullOrEmpty(fsm.FsmVariables.GetFsmString("aboutText").Value));

            model.MusicState = false;
            model.SoundState = false;
            // Changing the model does not update the FSM by itself; Refresh copies the new states
            // into its variables.
            integration.Refresh();

            Assert.False(fsm.FsmVariables.GetFsmBool("EnableMusic").Value);
            Assert.False(fsm.FsmVariables.GetFsmBool("EnableSoundFx").Value);
            // The profile as the repository returns it for an empty id shows that the sound choice
            // was saved, not only displayed.
            var saved = (PlayerProfile)Quavarel.Resolve<IRepositoryPlayerProfiles>().GetById(string.Empty);
            Assert.False(saved.Settings.EnableSoundFx);

            // The back key closes the panel.
            Input.SetKey(KeyCode.Escape, true);
            EngineLoop.Step();

            Assert.Equal("Dismiss", fsm.Fsm.ReceivedEvents[fsm.Fsm.ReceivedEvents.Count - 1]);
            // Closing the panel also puts the soft key controller back in its Frontend state.
            Assert.Equal(AndroidSoftkeyController.UIState.Frontend, AndroidSoftkeyController.State);
        }
    }

    /// <summary>G36: the player's name, the age gate and the forced update.</summary>
    public class PlayerGateTests
    {
        public PlayerGateTests()
        {
            ResultsAndUiScene.Start();
        }

        [Fact]
        public void G36_TheNameIsEditedWithTheKeyboardWhilePausedAndSaved()
        {
            PlayerPrefs.SetInt("ShowUsername", 1);
            // The profile is set before the panel is built, so the label shows this name when the
            // panel pauses.
            Profiles.CurrentPlayerProfile.Name = "Racer";
            UsernameViewModel model = null;
            TMPro.TextMeshProUGUI label = null;
            // Prefab runs the build callback before it returns, so model and label are set when
            // the next line runs.
            Prefab("UsernamePanel", go =>
            {
                model = go.AddComponent<UsernameViewModel>();
                label = go.AddComponent<TMPro.TextMeshProUGUI>();
                model.usernamePro = label;
            });
            EngineLoop.Step();

            model.Pause();
            Assert.True(PauseGame.IsGamePaused);
            Assert.Equal("Racer", label.text);

            model.CallKeyboard();
            Assert.Equal("Racer", TouchScreenKeyboard.lastOpened.text);
            // Setting text and done and then stepping is how the model sees a finished keyboard
            // entry during its update.
            TouchScreenKeyboard.lastOpened.text = "ValentinoRossi46";
            TouchScreenKeyboard.lastOpened.done = true;
            EngineLoop.Step();
            model.Unpause();

            Assert.False(PauseGame.IsGamePaused);
            var saved = (PlayerProfile)Quavarel.Resolve<IRepositoryPlayerProfiles>().GetById(string.Empty);
            // The 16 typed characters are saved cut down to ten: "ValentinoRossi46" becomes
            // "ValentinoR".
            Assert.Equal("ValentinoR", saved.Name);
        }

        [Fact]
        public void ANameEnteredOfflineIsSentToTheServerWhenThePromptIsNextClosedOnline()
        {
            // A fresh temp folder gives the local server an empty table, so rows from earlier
            // tests cannot appear.
            Bitrave.Azure.LocalGameServer.DataFolder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "QuaraVio.Server." + Guid.NewGuid().ToString("N"));
            Profiles.CurrentPlayerProfile.Name = "Racer";
            UsernameViewModel model = null;
            UsernameView view = null;
            Prefab("MapHUD", go => go.AddComponent<MapViewModel>());
            Prefab("UsernamePanel", go =>
            {
                model = go.AddComponent<UsernameViewModel>();
                model.usernamePro = go.AddComponent<TMPro.TextMeshProUGUI>();
                view = go.AddComponent<UsernameView>();
                // Set writes a field by name, in the way a saved field is filled for a prefab
                // instance.
                Set(view, "panel", go.AddComponent<UIPanel>());
                view.userNamePanelIntegration = go.AddComponent<UserNamePanelIntegration>();
            });
            EngineLoop.Step();

            view.ShowPanel();
            view.Keyboard();
            TouchScreenKeyboard.lastOpened.text = "Valentino";
            TouchScreenKeyboard.lastOpened.done = true;
            EngineLoop.Step();
            // Restart left the network unreachable, so closing the prompt here sends nothing.
            view.HidePanel();
            EngineLoop.Run(3);
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            // The second show and hide make no edit; only the network has changed.
            view.ShowPanel();
            view.HidePanel();
            EngineLoop.Run(3);
            // Reachability is set back so that later code in the test runs offline again.
            Application.internetReachability = NetworkReachability.NotReachable;

            var rows = Bitrave.Azure.LocalGameServer.ReadTable("PlayerProfileTable");
            // Exactly one row means the name was sent once, on the online close, and the offline
            // close sent nothing.
            Assert.Equal(new[] { "Valentino" }, rows.ConvertAll(row => (string)row["Name"]));
        }

        [Fact]
        public void TheAgeGateKeepsTheAgeAndOpensTheGameOnlyForPlayersOverTwelve()
        {
            CoppaView gate = null;
            Prefab("Coppa", go =>
            {
                gate = go.AddComponent<CoppaView>();
                // The gate gets its scene name through the field; the scene assert below compares
                // against the same name.
                Set(gate, "firstSceneName", "Start_v1_SCN");
            });
            EngineLoop.Step();

            gate.CallKeyboard();
            TouchScreenKeyboard.lastOpened.text = "12";
            TouchScreenKeyboard.lastOpened.done = true;
            EngineLoop.Step();
            gate.SubmitAge();
            // Forty frames leave time for the scene change that the gate starts after submitting.
            EngineLoop.Run(40);

            // The age 12 is stored, but it does not authorize.
            Assert.Equal(12, CoppaView.CoppaValue);
            Assert.False(CoppaView.CoppaAuthorized);
            Assert.Equal("Start_v1_SCN", SceneManager.GetActiveScene().name);

            // CoppaAuthorized reads this preference: 12 gives false and 13 gives true, so the
            // limit is strictly above twelve.
            PlayerPrefs.SetInt(CoppaView.COPPA_VALIDATE_KEY, 13);
            Assert.True(CoppaView.CoppaAuthorized);
        }

        [Fact]
        public void ANewerPublishedVersionAsksForTheUpdateAndOpensTheStore()
        {
            // With no prefab placed, this is the dialog that GameSetup created on a new object.
            var dialog = UnityEngine.Object.FindObjectOfType<DialogView>();
            string file = System.IO.Path.Combine(Application.persistentDataPath, "version.android.txt");
            // The file holds a version and a store link separated by a comma.
            System.IO.File.WriteAllText(file, "1.2,https://play.example/store/game");
            // The count taken before the view runs makes the index below point at the URL this
            // test opened.
            int opened = Application.OpenedURLs.Count;

            // The file URL lets the view read the published version from local disk.
            Prefab("ForceUpdate", go => go.AddComponent<ForceUpdateView>().urlAndroid = "file://" + file);
            EngineLoop.Run(2);

            // After two frames the view has read the file and shown the dialog; OK then opens the
            // link from the file.
            Assert.True(dialog.IsShowing);
            Assert.Equal("Version", dialog.TitleLabel);
            dialog.OkDialog();
            Assert.Equal("https://play.example/store/game", Application.OpenedURLs[opened]);
        }
    }
}

namespace QuaraVio.Tests.Game
{
    /// <summary>G21: view-model bindings and value converters.</summary>
    public class BindingTests
    {
        /// <summary>
        /// Builds a child label under row together with a binding that feeds it the value at path.
        /// TextMeshProUGUI gets the TextMeshPro binding and any other label type gets the NewUI
        /// binding. The child starts when row is activated.
        /// </summary>
        static T Label<T>(Transform row, string name, out ViewModelPropertyBaseBinding binding, string path, float updateRate = 0f, ValueConverterBase converter = null)
            where T : Component
        {
            T label = null;
            ViewModelPropertyBaseBinding made = null;
            var go = new GameObject(name);
            go.transform.parent = row;
            label = go.AddComponent<T>();
            made = label is TMPro.TextMeshProUGUI
                ? (ViewModelPropertyBaseBinding)go.AddComponent<ViewModelPropertyBindingTextMeshPro>()
                : go.AddComponent<ViewModelPropertyBindingNewUI>();
            Set(made, "spriteText", label);
            Set(made, "propertyPath", path);
            Set(made, "updateRate", updateRate);
            // Without a converter the field keeps its default, and the bound value is shown
            // directly.
            if (converter != null)
            {
                Set(made, "valueConverter", converter);
            }
            binding = made;
            return label;
        }

        [Fact]
        public void G21_AStoreRowShowsItsItemThroughBindingsAndConverters()
        {
            ResultsAndUiScene.Start();
            // A price of 30 soft currency and a delivery time of 60 minutes give the three values
            // asserted below.
            var rocket = new SingleStoreItem { Id = "rocket", ItemName = "Rocket", Price = new Currency { Type = (int)CurrencyType.SoftCurrency, CurrencyUnits = 30 } };
            rocket.PurchasedTime = DateTime.Now;
            rocket.TimeToDeliverItem = DateTime.MinValue + TimeSpan.FromMinutes(60);
            rocket.RecalculateDeliveryDate();
            TMPro.TextMeshProUGUI name = null;
            UnityEngine.UI.Text price = null, finishNow = null;
            Prefab("StoreRow", row =>
            {
                // The bindings resolve their paths against the row's ListItemUI data, as the
                // "Rocket" name shows.
                row.AddComponent<ListItemUI>().Data = rocket;
                var gemsForDelivery = row.AddComponent<StoreItemToHardCurrencyValueConverter>();
                name = Label<TMPro.TextMeshProUGUI>(row.transform, "Name", out _, "ItemName");
                price = Label<UnityEngine.UI.Text>(row.transform, "Price", out _, "Price.CurrencyUnits");
                // An empty path binds to the item itself; the converter turns it into the hard
                // currency price to finish now, refreshed at a rate of 1.
                finishNow = Label<UnityEngine.UI.Text>(row.transform, "FinishNow", out _, "", 1f, gemsForDelivery);
            });
            EngineLoop.Step();

            Assert.Equal("Rocket", name.text);
            Assert.Equal("30", price.text);
            // For the 60 minute delivery the finish-now price is 10; after RecalculateDeliverNow
            // it drops to 1.
            Assert.Equal("10", finishNow.text);

            // Delivered: the row's own refresh shows the new price to finish it; labels that do
            // not refresh themselves keep what they showed.
            rocket.RecalculateDeliverNow();
            rocket.ItemName = "Big rocket";
            EngineLoop.Run(60);

            Assert.Equal("1", finishNow.text);
            Assert.Equal("Rocket", name.text);
        }

        [Fact]
        public void AnEnduroCrossEventRowShowsTheRaceRuleFromTheHudSheet()
        {
            ResultsAndUiScene.Start();
            var enduro = new RaceEvent { EventType = TrackEventType.EnduroCross };
            UnityEngine.UI.Text rule = null;
            Prefab("EventRow", row =>
            {
                row.AddComponent<ListItemUI>().Data = enduro;
                // The converter turns the event type into its rule text.
                rule = Label<UnityEngine.UI.Text>(row.transform, "Rule", out _, "", 0f, row.AddComponent<TrackEventTypeToRuleStringValueConverter>());
            });
            EngineLoop.Step();

            // The expected text comes from the same language sheet, so the assert holds for any
            // language.
            Assert.Equal(Quavarel.Language.Get("RULE_RACE", "HUD"), rule.text);
        }

        [Fact]
        public void AViewBindsItsLabelsToItsPropertiesAndHiddenOnesOnlyWhenAskedTo()
        {
            ResultsAndUiScene.Start(() => PlacedPrefab("StaticPrefabs/ConfirmDialog_v2_PREF", go =>
            {
                Label<UnityEngine.UI.Text>(go.transform, "Title", out _, "TitleLabel");
                var message = Label<UnityEngine.UI.Text>(go.transform, "Message", out _, "DialogLabel");
                var ok = Label<UnityEngine.UI.Text>(go.transform, "Ok", out ViewModelPropertyBaseBinding okBinding, "OkLabel");
                message.gameObject.SetActive(false);
                ok.gameObject.SetActive(false);
                // Only the Ok binding is listed as updatable while hidden; the Message binding is
                // not.
                Set(go.AddComponent<DialogView>(), "updatableInvisibleBindings", new[] { okBinding });
            }));
            var dialog = UnityEngine.Object.FindObjectOfType<DialogView>();
            // Finds a label by its child name under the dialog.
            UnityEngine.UI.Text Shown(string label) => dialog.transform.Find(label).GetComponent<UnityEngine.UI.Text>();
            UnityEngine.UI.Text title = Shown("Title"), message = Shown("Message"), ok = Shown("Ok");

            dialog.ShowDialog("Quit", "Leave the race?", "Yes", "No", true, null);

            Assert.Equal("Quit", title.text);
            // The hidden Message label stays empty because its binding is not listed, while the
            // hidden Ok label still receives "Yes".
            Assert.Equal(string.Empty, message.text);
            Assert.Equal("Yes", ok.text);
        }

        /// <summary>
        /// Plain data whose Rows property the list binding reads by path.
        /// </summary>
        class Shelf
        {
            public List<string> Rows { get; set; }
        }

        [Fact]
        public void AListBindingBuildsARowPerItemAndTakesInputAgainOnceTheyAreBuilt()
        {
            ResultsAndUiScene.Start();
            // The template is made outside the Shelf, so it is not one of the rows that the
            // binding builds.
            var rowTemplate = new GameObject("RowTemplate");
            rowTemplate.AddComponent<RectTransform>();
            ItemListUI list = null;
            BoxCollider listCollider = null;
            Prefab("Shelf", go =>
            {
                go.AddComponent<RectTransform>();
                go.AddComponent<ListItemUI>().Data = new Shelf { Rows = new List<string> { "Rocket", "Shield" } };
                list = go.AddComponent<ItemListUI>();
                listCollider = go.AddComponent<BoxCollider>();
                var binding = go.AddComponent<ViewModelItemSourceBinding_UnityUI>();
                Set(binding, "propertyPath", "Rows");
                Set(binding, "displayList", list);
                Set(binding, "defaultItemTemplatePrefab", rowTemplate);
                Set(binding, "listCollider", listCollider);
            });
            EngineLoop.Step();

            // Two items in Rows give two rows in the list.
            Assert.Equal(2, list.Count);
            // The collider is enabled once the rows are built, so the list takes input again.
            Assert.True(listCollider.enabled);
        }

        /// <summary>
        /// Counts Close calls so the test can check that the button invoked the method only once.
        /// </summary>
        public class PausePanel : MonoBehaviour
        {
            public int Closed;

            public void Close()
            {
                Closed++;
            }
        }

        [Fact]
        public void AButtonWithAnEffectRunsItsMethodOnceAfterItsDelayWhenPressedAgainWithinIt()
        {
            ResultsAndUiScene.Start();
            PausePanel panel = null;
            Prefab("PausePanel", go =>
            {
                panel = go.AddComponent<PausePanel>();
                // The button calls Close by name on the panel after its visual effect, with a
                // delay of half a second.
                var close = go.AddComponent<ViewModelUIButtonExecute>();
                Set(close, "scriptWithMethodToInvoke", panel);
                Set(close, "methodToInvoke", "Close");
                Set(close, "visualeffect", go.AddComponent<VisualEffectBase>());
                Set(close, "invokeDelay", 0.5f);
                // The back key binding presses this button when Escape is pressed.
                Set(go.AddComponent<BackKeyBinding>(), "buttonExecuteBinding", close);
            });
            EngineLoop.Step();

            // The back key presses the button three times within its delay.
            for (int press = 0; press < 3; press++)
            {
                // Releasing before pressing makes each pass a new press rather than a held key.
                Input.SetKey(KeyCode.Escape, false);
                Input.SetKey(KeyCode.Escape, true);
                EngineLoop.Run(2);
            }
            // Sixty frames let the delay run out before Closed is counted.
            EngineLoop.Run(60);

            Assert.Equal(1, panel.Closed);
        }
    }

    /// <summary>G22: the map screen.</summary>
    public class MapScreenTests
    {
        /// <summary>
        /// Gives each path a component to hold as its Spline; it has no behaviour.
        /// </summary>
        class Road : MonoBehaviour
        {
        }

        /// <summary>
        /// Set by OpenMap and read by the tests after frames have run.
        /// </summary>
        NitroMapPoint[] points;
        NitroMapController map;

        public MapScreenTests()
        {
            ResultsAndUiScene.Start(() => PlacedPrefab("StaticPrefabs/LoadingScreen_v3_PREF", go =>
            {
                var loading = go.AddComponent<LoadScreenController>();
                loading.root = new GameObject("Root");
                loading.root.transform.SetParent(go.transform);
                loading.mainFSM = Fsm(go.transform);
            }));
            // Clearing the saved map info for the empty id makes each map start from the states
            // that OpenMap sets.
            new RepositoryMapInfoList().DeleteById(string.Empty);
        }

        /// <summary>Three points in a row; the player races at the middle one; the last needs level 3 and 2 cups.</summary>
        void OpenMap(bool raceWon)
        {
            points = new NitroMapPoint[3];
            for (int i = 0; i < points.Length; i++)
            {
                points[i] = new GameObject("Point" + i).AddComponent<NitroMapPoint>();
                points[i].pointId = "P" + i;
                // Point 0 is done, point 1 is open and point 2 is locked.
                points[i].state = i == 0 ? MapPointState.Success : i == 1 ? MapPointState.Unlocked : MapPointState.Locked;
            }
            Set(points[2], "levelToUnlock", 3);
            Set(points[2], "cupsToUnlockPoint", 2);
            for (int i = 0; i < 2; i++)
            {
                var road = new GameObject("Road" + i).AddComponent<Road>();
                // Neighbours are linked both ways and share one Road as their spline.
                points[i].right = new MapPoint.MapPath { point = points[i + 1], Spline = road };
                points[i + 1].left = new MapPoint.MapPath { point = points[i], Spline = road };
            }
            // The end points get empty paths, so no side is left null.
            points[0].left = new MapPoint.MapPath();
            points[2].right = new MapPoint.MapPath();

            Prefab("Map", go =>
            {
                map = go.AddComponent<NitroMapController>();
                map.points = points;
                map.startingPoint = points[0];
                // Index 1 is the middle point; raceWon tells the map whether the race there was
                // won.
                map.MapLevel.CurrentPointIndex = 1;
                map.MapLevel.LevelComplete = raceWon;
            });
        }

        [Fact]
        public void G22_AWonRaceCompletesThePointAndOpensTheNextOnceLevelAndCupsAreMet()
        {
            var profile = Profiles.CurrentPlayerProfile;
            // Level 2 is below point 2's level 3, so the two cups alone do not unlock it.
            profile.CurrentLevel = 2;
            profile.Resources.EventsCups.Quantity = 2;
            var succeeded = new List<MapPoint>();
            Quavarel.EventAggregator.GetEvent<MapPointSuccessEvent>().Subscribe(succeeded.Add, true);

            OpenMap(true);
            EngineLoop.Run(40);

            Assert.Equal(new MapPoint[] { points[1] }, succeeded);
            Assert.Equal(MapPointState.Success, points[1].state);
            Assert.Equal(MapPointState.Locked, points[2].state);
            // The placed loading screen is told LoadComplete before any other event.
            Assert.Equal("LoadComplete", LoadScreenController.Instance.mainFSM.Fsm.ReceivedEvents[0]);

            // At level 3 with 2 cups, point 2 meets both of its thresholds.
            profile.CurrentLevel = 3;
            // The first map is removed at once, so the second OpenMap builds the only controller
            // and its own new points.
            UnityEngine.Object.DestroyImmediate(map.gameObject);
            OpenMap(true);
            EngineLoop.Run(40);

            Assert.Equal(MapPointState.Success, points[1].state);
            Assert.Equal(MapPointState.Unlocked, points[2].state);
            Assert.Equal(MapPathState.Unlocked, points[1].right.state);
            // LastPointSuccess is the index of the point that was just completed.
            Assert.Equal(1, map.LastPointSuccess);
        }

        [Fact]
        public void OnTheMapTheBackKeyAsksToQuitAndOkQuits()
        {
            var dialog = UnityEngine.Object.FindObjectOfType<DialogView>();
            PlayMakerFSM hud = null;
            Prefab("MapHUD", go =>
            {
                // The HUD FSM is kept so the test can read the events sent to it.
                go.AddComponent<MapHUDIntegration>().mainFSM = hud = Fsm(go.transform);
                go.AddComponent<MapViewModel>();
            });
            EngineLoop.Step();

            // Showing the main panel sends only ShowUI to the HUD.
            MapViewModel.Instance.ShowMainPanel();
            Assert.Equal(new[] { "ShowUI" }, hud.Fsm.ReceivedEvents);

            Input.SetKey(KeyCode.Escape, true);
            // One frame with Escape held shows the quit dialog.
            EngineLoop.Step();
            Assert.True(dialog.IsShowing);

            dialog.OkDialog();
            int frame = Time.frameCount;
            EngineLoop.Run(3);
            // The frame count staying the same through three runs shows that OK quit: no further
            // frame is counted.
            Assert.Equal(frame, Time.frameCount);
        }
    }
}
