using System;
using System.Collections.Generic;
using QuaraVio.Core;
using QuaraVio.NitroChimpWT.Adapters.Legal;
using QuaraVio.NitroChimpWT.UI;
using QuaraVio.NitroChimpWT.UI.Settings.ViewModels;
using QuaraVio.NitroChimpWTCore.Controllers;
using QuaraVio.NitroChimpWTCore.Interfaces.Repository;
using QuaraVio.NitroChimpWTCore.Model;
using QuaraVio.ObmeZaWT;
using QuaraVio.ObmeZaWT.UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static QuaraVio.Tests.Game.ResultsAndUiScene;

namespace QuaraVio.Tests.Game
{
    /// <summary>G26: the confirm dialog and the story dialogs.</summary>
    public class DialogTests
    {
        DialogView dialog;
        PlayMakerFSM fsm;

        public DialogTests()
        {
            ResultsAndUiScene.Start();
            // The confirm dialog prefab: the view on its root, the FSM panel that shows it below.
            Prefab("ConfirmDialog", go =>
            {
                dialog = go.AddComponent<DialogView>();
                Prefab("Message", child =>
                {
                    var integration = child.AddComponent<MessageDialogIntegration>();
                    fsm = Fsm(child.transform);
                    integration.mainFSM = fsm;
                    integration.dialogView = dialog;
                    dialog.messageDialogIntegration = integration;
                }, go.transform);
            });
            EngineLoop.Step();
        }

        [Fact]
        public void G26_TheConfirmDialogPausesShowsItsTextAndReportsTheChoice()
        {
            var answers = new List<bool>();
            Quavarel.Resolve<QuaraVio.Contracts.UI.IDialogBox>().ShowDialog("Sync", "Keep the cloud copy?", "Yes", "No", true, answers.Add);

            Assert.True(PauseGame.IsGamePaused);
            Assert.Equal(0f, Time.timeScale);
            Assert.Equal(new[] { "Dismiss", "BringIn", "Refresh" }, fsm.Fsm.ReceivedEvents);
            Assert.Equal("Sync", fsm.FsmVariables.GetFsmString("MessageTitle").Value);
            Assert.Equal("Keep the cloud copy?", fsm.FsmVariables.GetFsmString("MessageText").Value);
            Assert.Equal("No", fsm.FsmVariables.GetFsmString("CancelLabelText").Value);
            Assert.True(fsm.FsmVariables.GetFsmBool("EnableBanner").Value);

            // The back key cancels the dialog.
            Input.SetKey(KeyCode.Escape, true);
            EngineLoop.Step();

            Assert.Equal(new[] { false }, answers);
            Assert.False(PauseGame.IsGamePaused);
            Assert.Equal(1f, Time.timeScale);
            Assert.Equal("Dismiss", fsm.Fsm.ReceivedEvents[fsm.Fsm.ReceivedEvents.Count - 1]);
        }

        [Fact]
        public void AOneButtonDialogShowsOnlyTheSoloOkButtonAndMayKeepTheGamePaused()
        {
            var answers = new List<bool>();
            dialog.ShowDialog("Saved", false, true, answers.Add);

            Assert.True(fsm.FsmVariables.GetFsmBool("IsSoloOK").Value);
            Assert.False(fsm.FsmVariables.GetFsmBool("OkButton").Value);
            Assert.False(fsm.FsmVariables.GetFsmBool("CancelButton").Value);
            Assert.False(fsm.FsmVariables.GetFsmBool("EnableBanner").Value);

            dialog.OkDialog();

            Assert.Equal(new[] { true }, answers);
            Assert.True(PauseGame.IsGamePaused);
        }
    }

    /// <summary>G28: the settings panel.</summary>
    public class SettingsTests
    {
        [Fact]
        public void G28_TheSettingsPanelShowsAndKeepsThePlayersChoices()
        {
            ResultsAndUiScene.Start();
            SettingsViewModel model = null;
            SettingsIntegration integration = null;
            PlayMakerFSM fsm = null;
            var panel = Prefab("Settings", go =>
            {
                model = go.AddComponent<SettingsViewModel>();
                Prefab("Panel", child =>
                {
                    integration = child.AddComponent<SettingsIntegration>();
                    fsm = Fsm(child.transform);
                    integration.mainFSM = fsm;
                    integration.settingsViewModel = model;
                }, go.transform);
                go.AddComponent<SettingsView>();
            });
            EngineLoop.Step();

            Quavarel.Resolve<SettingsView>().ShowPanel();

            Assert.Equal(new[] { "BringIn", "Refresh" }, fsm.Fsm.ReceivedEvents);
            Assert.True(fsm.FsmVariables.GetFsmBool("EnableMusic").Value);
            Assert.True(fsm.FsmVariables.GetFsmBool("EnableSoundFx").Value);
            Assert.True(fsm.FsmVariables.GetFsmBool("lenguageLabel_English").Value);
            Assert.False(string.IsNullOrEmpty(fsm.FsmVariables.GetFsmString("aboutText").Value));

            model.MusicState = false;
            model.SoundState = false;
            integration.Refresh();

            Assert.False(fsm.FsmVariables.GetFsmBool("EnableMusic").Value);
            Assert.False(fsm.FsmVariables.GetFsmBool("EnableSoundFx").Value);
            var saved = (PlayerProfile)Quavarel.Resolve<IRepositoryPlayerProfiles>().GetById(string.Empty);
            Assert.False(saved.Settings.EnableSoundFx);

            // The back key closes the panel.
            Input.SetKey(KeyCode.Escape, true);
            EngineLoop.Step();

            Assert.Equal("Dismiss", fsm.Fsm.ReceivedEvents[fsm.Fsm.ReceivedEvents.Count - 1]);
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
            Profiles.CurrentPlayerProfile.Name = "Nitro";
            UsernameViewModel model = null;
            TMPro.TextMeshProUGUI label = null;
            Prefab("UsernamePanel", go =>
            {
                model = go.AddComponent<UsernameViewModel>();
                label = go.AddComponent<TMPro.TextMeshProUGUI>();
                model.usernamePro = label;
            });
            EngineLoop.Step();

            model.Pause();
            Assert.True(PauseGame.IsGamePaused);
            Assert.Equal("Nitro", label.text);

            model.CallKeyboard();
            Assert.Equal("Nitro", TouchScreenKeyboard.lastOpened.text);
            TouchScreenKeyboard.lastOpened.text = "ValentinoRossi46";
            TouchScreenKeyboard.lastOpened.done = true;
            EngineLoop.Step();
            model.Unpause();

            Assert.False(PauseGame.IsGamePaused);
            var saved = (PlayerProfile)Quavarel.Resolve<IRepositoryPlayerProfiles>().GetById(string.Empty);
            Assert.Equal("ValentinoR", saved.Name);
        }

        [Fact]
        public void TheAgeGateKeepsTheAgeAndOpensTheGameOnlyForPlayersOverTwelve()
        {
            CoppaView gate = null;
            Prefab("Coppa", go =>
            {
                gate = go.AddComponent<CoppaView>();
                Set(gate, "firstSceneName", "Start_v1_SCN");
            });
            EngineLoop.Step();

            gate.CallKeyboard();
            TouchScreenKeyboard.lastOpened.text = "12";
            TouchScreenKeyboard.lastOpened.done = true;
            EngineLoop.Step();
            gate.SubmitAge();
            EngineLoop.Run(40);

            Assert.Equal(12, CoppaView.CoppaValue);
            Assert.False(CoppaView.CoppaAuthorized);
            Assert.Equal("Start_v1_SCN", SceneManager.GetActiveScene().name);

            PlayerPrefs.SetInt(CoppaView.COPPA_VALIDATE_KEY, 13);
            Assert.True(CoppaView.CoppaAuthorized);
        }

        [Fact]
        public void ANewerPublishedVersionAsksForTheUpdateAndOpensTheStore()
        {
            DialogView dialog = null;
            Prefab("ConfirmDialog", go => dialog = go.AddComponent<DialogView>());
            string file = System.IO.Path.Combine(Application.persistentDataPath, "version.android.txt");
            System.IO.File.WriteAllText(file, "1.2,https://play.example/store/nitro");
            int opened = Application.OpenedURLs.Count;

            Prefab("ForceUpdate", go => go.AddComponent<ForceUpdateView>().urlAndroid = "file://" + file);
            EngineLoop.Run(2);

            Assert.True(dialog.IsShowing);
            Assert.Equal("There is a new version of Super Nitro available", dialog.DialogLabel);
            dialog.OkDialog();
            Assert.Equal("https://play.example/store/nitro", Application.OpenedURLs[opened]);
        }
    }
}
