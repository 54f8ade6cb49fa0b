using System;
using System.Collections.Generic;
using QuaraVio.Contracts.Util;
using QuaraVio.Core;
using QuaraVio.Core.Interfaces;
using QuaraVio.NitroChimpWT.XMLUtils.XMLDeserialize.Containers;
using QuaraVio.NitroChimpWT.XMLUtils.XMLDeserializables;
using QuaraVio.NitroChimpWTCore.Controllers;
using QuaraVio.NitroChimpWTCore.Utils.SerializedData;
using UnityEngine;

namespace QuaraVio.NitroChimpWT.DailyReward
{
    /// <summary>
    /// The run of daily rewards: one reward a day, claimed in order. The next day's reward is
    /// available 24 hours after the last claim; after 48 hours, or past the last day, the run
    /// starts again at day 1. Days are 1-based.
    /// </summary>
    public class DailyRewards : MonoBehaviour
    {
        public const string LAST_REWARD_TIME = "c2.LastRewardTime";
        public const string LAST_REWARD = "c2.LastReward";
        // The notifications adapter keeps the reminder's platform id under this key, so it is
        // not the key of the last claimed day.
        private const string REMINDER_ID = "c2.DailyRewardReminder";

        private static DailyRewards instance;
        public static DailyRewards Instance { get { return instance; } }

        /// <summary>
        /// One day's reward: the amount, what it is (0 gems, else coins) and its icon.
        /// </summary>
        [Serializable]
        public class Reward
        {
            public int reward;
            public int rewardType;
            public int imageType;
        }

        public List<Reward> rewardsList = new List<Reward>();

        /// <summary>
        /// The day that can be claimed now; 0 when none.
        /// </summary>
        public int availableReward;

        /// <summary>
        /// The last day claimed in this run; 0 before the first claim.
        /// </summary>
        public int lastReward;

        private void Awake()
        {
            instance = this;
        }

        private void Start()
        {
            StartCoroutine(DailyRewardTableContainer.GetWWWTextResourceCR(
                SerializedDataManager.GetDefaultDailyDataUrl(),
                SerializedDataManager.GetDailyRewardDataUrl(true),
                SerializedDataManager.GetDailyRewardDataUrl(false),
                container =>
                {
                    if (container != null && container.ItemList != null)
                    {
                        var days = new List<DeserializableDailyRewardData>(container.ItemList);
                        days.Sort((a, b) => a.Day.CompareTo(b.Day));
                        rewardsList = days.ConvertAll(day => new Reward { reward = day.Reward, rewardType = day.RewardType, imageType = day.ImageType });
                    }
                    else
                    {
                        Quavarel.LogError("Daily rewards table was null");
                    }
                    CheckRewards();
                }));
        }

        private void OnDestroy()
        {
            if (instance == this)
            {
                instance = null;
            }
        }

        private static DateTime LastRewardTime
        {
            get { return PlayerPrefs.GetString(LAST_REWARD_TIME, string.Empty).ParseSerializedStringToDateTime(); }
        }

        public void CheckRewards()
        {
            lastReward = PlayerPrefs.GetInt(LAST_REWARD, 0);
            double hours = (DateTime.Now - LastRewardTime).TotalHours;

            if (lastReward > 0 && (hours >= 48 || lastReward >= rewardsList.Count && hours >= 24))
            {
                lastReward = 0;
                PlayerPrefs.SetInt(LAST_REWARD, lastReward);
            }

            availableReward = lastReward == 0 || hours >= 24 ? lastReward + 1 : 0;
        }

        /// <summary>
        /// Gives the day's reward (gems for reward type 0, else coins) when that day is the
        /// available one.
        /// </summary>
        public void ClaimPrize(int day)
        {
            if (day != availableReward || day < 1 || day > rewardsList.Count)
            {
                return;
            }

            Reward reward = rewardsList[day - 1];
            ProfileManager profileManager = Quavarel.Resolve<ProfileManager>();
            if (profileManager != null && profileManager.CurrentPlayerProfile != null)
            {
                var resources = profileManager.CurrentPlayerProfile.Resources;
                var currency = reward.rewardType == 0 ? resources.HardCurrency : resources.SoftCurrency;
                currency.Quantity += reward.reward;
                profileManager.SaveCurrentPlayerProfile();
            }

            lastReward = day;
            availableReward = 0;
            PlayerPrefs.SetInt(LAST_REWARD, lastReward);
            PlayerPrefs.SetString(LAST_REWARD_TIME, DateTime.Now.ConvertToSerializedString());
            PlayerPrefs.Save();
            ScheduleLocalNotification();
        }

        /// <summary>
        /// Reminds the player when the next reward becomes available.
        /// </summary>
        public void ScheduleLocalNotification()
        {
            INotifications notifications = Quavarel.Resolve<INotifications>();
            if (notifications == null)
            {
                return;
            }

            DateTime nextReward = LastRewardTime == DateTime.MinValue ? DateTime.Now.AddDays(1) : LastRewardTime.AddDays(1);
            int seconds = Math.Max(1, (int)(nextReward - DateTime.Now).TotalSeconds);
            notifications.CancelNotification(REMINDER_ID);
            notifications.ScheduleLocalNotification(seconds,
                Quavarel.Language.Get("DAILY_REWARD_TITLE", "LocalNotifications"),
                Quavarel.Language.Get("DAILY_REWARD_READY", "LocalNotifications"),
                Quavarel.Language.Get("DAILY_REWARD_TICKER", "LocalNotifications"),
                1, string.Empty, string.Empty, string.Empty, REMINDER_ID);
        }

        /// <summary>
        /// Moves the last claim back in time (the debug options' day and hour skips).
        /// </summary>
        public void AdvanceTime(TimeSpan time)
        {
            DateTime last = LastRewardTime == DateTime.MinValue ? DateTime.Now : LastRewardTime;
            PlayerPrefs.SetString(LAST_REWARD_TIME, (last - time).ConvertToSerializedString());
            CheckRewards();
        }

        public void ResetRewards()
        {
            PlayerPrefs.DeleteKey(LAST_REWARD);
            PlayerPrefs.DeleteKey(LAST_REWARD_TIME);
            CheckRewards();
        }
    }
}
