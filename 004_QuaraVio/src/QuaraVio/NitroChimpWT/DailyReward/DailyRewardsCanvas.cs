/*
 * Keeps a static handle to the rewards panel and, each time the panel is enabled, has DailyRewards
 * recheck the rewards and then redraws the days. UpdateUI reads lastReward and availableReward
 * from DailyRewards, and the debug buttons change DailyRewards before redrawing.
 */
using System;
using UnityEngine;

namespace QuaraVio.NitroChimpWT.DailyReward
{
    /// <summary>
    /// The daily rewards panel: shows each day of the run as claimed, available or to come, and
    /// holds the debug options' time skips.
    /// </summary>
    public class DailyRewardsCanvas : MonoBehaviour
    {
        private static DailyRewardsCanvas instance;
        public static DailyRewardsCanvas Instance { get { return instance; } }

        private void Awake()
        {
            instance = this;
        }

        private void OnDestroy()
        {
            // Clears the handle only if it still points here, so an older panel being destroyed
            // doesn't drop a newer one's handle.
            if (instance == this)
            {
                instance = null;
            }
        }

        private void OnEnable()
        {
            // Skipped when DailyRewards isn't up yet; the days stay as they were.
            if (DailyRewards.Instance != null)
            {
                DailyRewards.Instance.CheckRewards();
                UpdateUI();
            }
        }

        public void UpdateUI()
        {
            // Passing true includes inactive day children, so hidden days are marked too.
            foreach (DailyReward day in GetComponentsInChildren<DailyReward>(true))
            {
                // With lastReward 3, days 1 to 3 are claimed, and day 4 is available only if
                // availableReward is 4.
                day.isClaimed = day.day <= DailyRewards.Instance.lastReward;
                day.isAvailable = day.day == DailyRewards.Instance.availableReward;
                day.Refresh();
            }
        }

        public void OnAdvanceDayClick()
        {
            // Each debug handler redraws right away because the days aren't refreshed otherwise.
            DailyRewards.Instance.AdvanceTime(TimeSpan.FromDays(1));
            UpdateUI();
        }

        public void OnAdvanceHourClick()
        {
            DailyRewards.Instance.AdvanceTime(TimeSpan.FromHours(1));
            UpdateUI();
        }

        public void OnResetClick()
        {
            DailyRewards.Instance.ResetRewards();
            UpdateUI();
        }
    }
}
