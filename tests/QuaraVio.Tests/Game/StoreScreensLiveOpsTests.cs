/*
 * Tests the map's live-ops features on a scene started with the map loaded: the daily reward
 * panel, the chili event multiplier from a served events file, and the message of the day. Helpers
 * build the panels from plain GameObjects, keeping the root inactive while fields are wired so the
 * components start only once it is activated. Served responses come from a ServedWeb that each
 * test disposes at its end. PlayerPrefs values are written to move the last-seen or first-launch
 * times back a day. Assertions read the events the panels' FSMs send and the player's resources
 * from the ProfileManager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Prime31;
using QuaraVio.Core;
using QuaraVio.Core.Audio;
using QuaraVio.NitroChimpWT.Adapters.Store;
using QuaraVio.NitroChimpWT.DailyReward;
using QuaraVio.NitroChimpWT.UI.Store.ViewModels;
using QuaraVio.NitroChimpWTCore.Controllers;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace QuaraVio.Tests.Game
{
    /// <summary>G25: the daily reward, the message of the day and the live-ops multipliers.</summary>
    public class StoreScreensLiveOpsTests
    {
        readonly ProfileManager profiles;

        public StoreScreensLiveOpsTests()
        {
            StoreScene.Start();
            StoreScene.Map();
            profiles = Quavarel.Resolve<ProfileManager>();
        }

        /// <summary>
        /// Creates a GameObject with the given name under the parent and returns the T component
        /// added to it; the panel helpers build every child with it.
        /// </summary>
        static T Child<T>(GameObject parent, string name) where T : Component
        {
            var child = new GameObject(name);
            child.transform.parent = parent.transform;
            return child.AddComponent<T>();
        }

        /// <summary>
        /// A particle effect wired with the particle system, destroyer and audio manager its fields
        /// point at; the profile widget gets one each for coins, gems and experience.
        /// </summary>
        static CoinsUIParticleController Particles(GameObject parent, string name)
        {
            var effect = Child<CoinsUIParticleController>(parent, name);
            effect.particleSystem = effect.gameObject.AddComponent<ParticleSystem>();
            effect.gameObject.AddComponent<ParticleDestroyer>();
            effect.audioManager = effect.gameObject.AddComponent<AudioManager>();
            return effect;
        }

        static Camera UICamera(GameObject parent, string name)
        {
            var camera = Child<Camera>(parent, name);
            camera.gameObject.AddComponent<UICamera>().uiCamera = camera;
            return camera;
        }

        /// <summary>
        /// The map's daily reward panel (its days on a canvas that its FSM shows) with the rewards
        /// table, the UI cameras and the player's profile widget, as the map scene holds them.
        /// </summary>
        static (DailyRewardIntegration panel, DailyReward[] days, PlayerProfileIntegration widget) DailyRewardPanel()
        {
            // The map root stays inactive while the widget, panel and days are wired, so none of
            // them starts with an unset field; SetActive(true) below starts them together.
            var map = new GameObject("Map");
            map.SetActive(false);
            var widget = Child<PlayerProfileIntegration>(map, "ProfileWidget");
            widget.mainFSM = widget.gameObject.AddComponent<PlayMakerFSM>();
            widget.graphicRaycaster = widget.gameObject.AddComponent<GraphicRaycaster>();
            widget.coinsParticleEffect = Particles(map, "Coins");
            widget.gemsParticleEffect = Particles(map, "Gems");
            widget.expParticleEffect = Particles(map, "Experience");

            var panel = Child<DailyRewardIntegration>(map, "DailyReward");
            // The panel object also carries DailyRewards, which the test later reads through
            // DailyRewards.Instance.
            panel.gameObject.AddComponent<DailyRewards>();
            panel.mainFSM = panel.gameObject.AddComponent<PlayMakerFSM>();
            panel.camera = UICamera(map, "UICamera");
            panel.cameraEffect = UICamera(map, "EffectCamera");
            panel.profileIntegration = widget;

            var canvas = Child<DailyRewardsCanvas>(panel.gameObject, "Canvas").gameObject;
            // The canvas of days starts off; the test turns it on by hand after BringIn.
            canvas.SetActive(false);
            var days = new List<DailyReward>();
            // Seven days, numbered 1 to 7 in order, so days[0] is day 1.
            for (int number = 1; number <= 7; number++)
            {
                var day = Child<DailyReward>(canvas, "Day" + number);
                day.day = number;
                day.txtGems = Child<LocalizedBindingWord_TextMeshPro>(day.gameObject, "Gems");
                day.txtCoins = Child<LocalizedBindingWord_TextMeshPro>(day.gameObject, "Coins");
                day.imgBackground = day.gameObject.AddComponent<Image>();
                day.icon = Child<Image>(day.gameObject, "Icon");
                day.images = new[] { new Sprite(), new Sprite(), new Sprite() };
                day.btnClaim = Child<Button>(day.gameObject, "Claim");
                day.btnClaim.gameObject.AddComponent<PlayMakerFSM>();
                day.btnClaimFrame = day.gameObject.AddComponent<Button>();
                day.rays = new GameObject("Rays");
                day.check = new GameObject("Check");
                day.claimRewardEffect = day.gameObject.AddComponent<ParticleSystem>();
                days.Add(day);
            }

            map.SetActive(true);
            // Three frames let the components run their start-up before the test drives the panel.
            EngineLoop.Run(3);
            return (panel, days.ToArray(), widget);
        }

        static string[] PendingDailyReminders()
        {
            // Reminders are matched by their localized title, so any notification scheduled with
            // that title counts.
            string title = Quavarel.Language.Get("DAILY_REWARD_TITLE", "LocalNotifications");
            // Keys are turned into strings so the sets compare by value.
            return EtceteraAndroid.ScheduledNotifications.Where(reminder => reminder.Value == title).Select(reminder => reminder.Key.ToString()).ToArray();
        }

        [Fact]
        public void G25_ADayAfterTheFirstLaunchTheDailyRewardIsOfferedAndClosingThePanelClaimsTheDaysCoins()
        {
            // Taken before the panel exists, so that only reminders scheduled by this test's claim
            // are counted at the end.
            string[] earlierReminders = PendingDailyReminders();
            var (panel, days, widget) = DailyRewardPanel();

            // Before the first launch is moved back, evaluation only loads the map HUD and
            // LAST_REWARD stays 0.
            panel.EvaluateDailyReward();
            Assert.Equal(new[] { "LoadMapHUD" }, PlayMakerFSM.BroadcastEvents);
            Assert.Equal(0, PlayerPrefs.GetInt(DailyRewards.LAST_REWARD));

            // Moving the first launch one day back makes day 1 due; the date is stored in
            // DateTime.ToString's default form.
            PlayerPrefs.SetString("c2.FirstLaunch", DateTime.Now.AddDays(-1).ToString());
            panel.EvaluateDailyReward();
            Assert.Equal("LoadDailyReward", PlayMakerFSM.BroadcastEvents.Last());

            panel.BringIn();
            // The test activates the canvas itself; day 1's rays are expected on and day 2's off,
            // marking the day on offer.
            days[0].transform.parent.gameObject.SetActive(true);
            Assert.Equal(new[] { true, false }, days.Take(2).Select(day => day.rays.activeSelf));

            panel.Dismiss();
            // Dismissing claims the day; a hundred frames let the claim and its effects run.
            EngineLoop.Run(100);

            // Day 1 pays 100 coins, and the widget shows the same amount as text.
            Assert.Equal(100f, profiles.CurrentPlayerProfile.Resources.SoftCurrency.Quantity);
            Assert.Equal("100", widget.mainFSM.FsmVariables.GetFsmString("SoftCurrencyEarned").Value);
            Assert.Contains("Dismiss", panel.mainFSM.Fsm.ReceivedEvents);
            Assert.Equal("LoadMapHUD", PlayMakerFSM.BroadcastEvents.Last());
            // lastReward 1 and availableReward 0: day 1 is claimed, nothing else is due, and
            // exactly one new reminder is scheduled.
            Assert.Equal(1, DailyRewards.Instance.lastReward);
            Assert.Equal(0, DailyRewards.Instance.availableReward);
            Assert.Single(PendingDailyReminders().Except(earlierReminders));
        }

        /// <summary>Serves the live-ops events file with the chili event ending at the time given.</summary>
        static void ServeChiliEvent(ServedWeb web, DateTime end)
        {
            // The event starts an hour before now and ends at the given time; the s format writes
            // sortable dates into the XML attributes, and multiplicator is 2.
            web.Serve("https://config.example/files/EventsConfigFile.txt", string.Format(
                "<events><extraChiliEvent multiplicator=\"2\" startDate=\"{0:s}\" endDate=\"{1:s}\"/></events>", DateTime.Now.AddHours(-1), end));
        }

        /// <summary>The chili store on the map, once the game has read the events file on its start.</summary>
        static (ConsumableItemInventoryIntegration chilies, StoreListItem row) ChiliStoreOnTheMap()
        {
            // Three frames let the game read the events file on start before the power-ups are
            // listed.
            EngineLoop.Run(3);
            new GameObject("StoreViewModel").AddComponent<StoreViewModel>().LoadStoreItemsFilteredByCategory(StoreCategory.PowerUps);
            var store = StoreScreensTests.ChiliStore();
            // Binds the row to the first power-up listed, the pack the comparisons buy.
            store.row.SetItem(0);
            return store;
        }

        [Fact]
        public void WhileTheServedChiliEventRunsAChiliPackRowBuysAsManyPacksAsItsMultiplier()
        {
            // Serving has to begin before StoreScene.Start, since the events file is read as the
            // game starts; the constructor's start ran before anything was served.
            using var web = new ServedWeb();
            ServeChiliEvent(web, DateTime.Now.AddHours(1));
            StoreScene.Start();
            StoreScene.Map();
            profiles.CurrentPlayerProfile.Resources.SoftCurrency.Quantity = 100;
            var (chilies, row) = ChiliStoreOnTheMap();

            // Worked numbers: with multiplier 2 the row buys two packs, 100 − 40 = 60 coins, 30
            // each, and the badge shows 6 chilies, 3 per pack.
            row.CompareItem();
            EngineLoop.Run(5);
            Assert.Equal(40f, profiles.CurrentPlayerProfile.Resources.SoftCurrency.Quantity);
            Assert.Equal("6", chilies.badgeLabel.text);

            // The next launch reads an event that has ended.
            ServeChiliEvent(web, DateTime.Now.AddMinutes(-1));
            // Restart keeps the profile: the 40 coins and 6 chilies carry over.
            StoreScene.Restart();
            (chilies, row) = ChiliStoreOnTheMap();
            row.CompareItem();
            EngineLoop.Run(5);
            // Event over: one pack, 40 − 30 = 10 coins, and 6 + 3 = 9 power-ups.
            Assert.Equal(10f, profiles.CurrentPlayerProfile.Resources.SoftCurrency.Quantity);
            Assert.Equal(9, profiles.CurrentPlayerProfile.CharacterPowerUps.Length);
        }

        [Fact]
        public void TheMessageOfTheDayIsShownADayAfterItWasLastSeenWithTheServedTextAndDeal()
        {
            var messageObject = new GameObject("MessageOfTheDay");
            // Inactive while mainFSM and checkTimeValue are set, so the component starts with
            // them.
            messageObject.SetActive(false);
            var message = messageObject.AddComponent<MessageOfTheDayIntegration>();
            message.mainFSM = messageObject.AddComponent<PlayMakerFSM>();
            message.checkTimeValue = 1;
            messageObject.SetActive(true);
            EngineLoop.Step();

            // Before the last view time is moved back, evaluation only loads the map HUD.
            message.EvaluateTime();
            Assert.Equal(new[] { "LoadMapHUD" }, PlayMakerFSM.BroadcastEvents);

            // A view time a day old makes the message due.
            PlayerPrefs.SetString("LastMessageViewTime", DateTime.Now.AddDays(-1).ToString());
            message.EvaluateTime();
            Assert.Equal("LoadMessageOfTheDay", PlayMakerFSM.BroadcastEvents.Last());

            // Offline, the map's HUD follows at once.
            message.GetMessageFromServerCourutine();
            // Three frames are enough for the coroutine to finish.
            EngineLoop.Run(3);
            Assert.Equal("LoadMapHUD", PlayMakerFSM.BroadcastEvents.Last());

            // Online, with no message to download, the map's HUD follows too.
            using var web = new ServedWeb();
            // Counts the events so far so that the check below looks only at what this call
            // broadcasts.
            int sent = PlayMakerFSM.BroadcastEvents.Count;
            message.GetMessageFromServerCourutine();
            EngineLoop.Run(3);
            Assert.Equal(new[] { "LoadMapHUD" }, PlayMakerFSM.BroadcastEvents.Skip(sent));

            web.Serve("https://cdn.example/files/MessageOfTheDayConfigFile.txt",
                "<config><info message=\"Chilies at a quarter off\" buyDeal=\"1\" discountPercentage=\"0.25\" storeItemName=\"chili_pack\"/></config>");
            // With a message served, the FSM is expected to be brought in and refreshed, with
            // canShowMessage set and the served text in its message variable.
            message.GetMessageFromServerCourutine();
            EngineLoop.Run(3);
            Assert.True(message.mainFSM.FsmVariables.GetFsmBool("canShowMessage").Value);
            Assert.Equal(new[] { "BringIn", "Refresh" }, message.mainFSM.Fsm.ReceivedEvents.TakeLast(2));
            Assert.Equal("Chilies at a quarter off", message.mainFSM.FsmVariables.GetFsmString("message").Value);
            // discountPercentage 0.25 cuts the deal price: 200 × (1 − 0.25) = 150.
            Assert.Equal(150f, message.SetDealNewValue(200f));
        }
    }
}
