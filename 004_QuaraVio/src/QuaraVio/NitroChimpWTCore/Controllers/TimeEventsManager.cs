/*
 * Refills the player's energy over time. At startup it credits the energy earned while the app was
 * closed. It then schedules a timer event with the configured refill period, and
 * OnRefillEnergyPeriodPassed adds one unit each time at least one period has passed since the
 * profile's last refill timestamp. Managers and the time source are resolved lazily from Quavarel
 * and cached, and the timer is stopped on destroy.
 */
using System;
using QuaraVio.Contracts;
using QuaraVio.Contracts.Trace;
using QuaraVio.Contracts.Util;
using QuaraVio.Core;
using QuaraVio.NitroChimpWTCore.Controllers;
using QuaraVio.NitroChimpWTCore.Controllers.Analytics;
using QuaraVio.NitroChimpWTCore.Model;
using UnityEngine;

namespace QuaraVio.NitroChimpWTCore.Controllers
{
    public class TimeEventsManager : BaseBehaviour
    {
        private TimeEvent checkEnergyRefillTime;
        private GameConfigurationManager gameConfigurationManager;
        private ProfileManager profileManager;
        private IServerTimeInfo serverTime;

        #region Properties

		/// <summary>
		/// Resolved on first use and cached; returns null while nothing is registered, which
		/// CurrentConfigurationFile does not guard against.
		/// </summary>
		public GameConfigurationManager GameConfigurationManager
		{
			get
			{
				if (gameConfigurationManager == null &&
				    Quavarel.CanResolve<GameConfigurationManager>())
				{
					gameConfigurationManager = Quavarel.Resolve<GameConfigurationManager>();
				}
				return gameConfigurationManager;
			}
		}

        public NitroGameConfiguration CurrentConfigurationFile
        {
            get { return this.GameConfigurationManager.CurrentConfigurationFile; }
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

        public IServerTimeInfo ServerTime
        {
            get
            {
                if(this.serverTime == null && Quavarel.CanResolve<IServerTimeInfo>())
                {
                    serverTime = Quavarel.Resolve<IServerTimeInfo>();
                }

                return serverTime;
            }
        }

		#endregion

		#region Unity methods

		protected override void Start()
		{
            // Startup credit runs before the timer is scheduled, so the periodic check starts from
            // the timestamp it writes.
            this.RefillEnergyOnStartup();

            this.checkEnergyRefillTime = Quavarel.Timer.ScheduleTimeEvent(this.OnRefillEnergyPeriodPassed,
                this.CurrentConfigurationFile.EnergyConfiguration.TimeToAddResourceInSeconds, true);

            base.Start();
		}

        protected override void OnDestroy()
        {
            if (!IsDisposed)
            {
                gameConfigurationManager = null;
                // Stops the scheduled refill so the callback does not run against a destroyed
                // manager.
                Quavarel.Timer.StopTimeEvent(this.checkEnergyRefillTime);
                this.checkEnergyRefillTime = null;
            }
            base.OnDestroy();
        }

        #endregion

        #region Class methods

        /// <summary>
        /// This method calculates the energy to be added when the app has been off for some time
        /// </summary>
        private void RefillEnergyOnStartup()
        {
            Quavarel.Log("<color=orange>Entered RefillEnergyOnStartup.</color>");
            // Does nothing unless the profile and a time source are available. A
            // LastEnergyRefillTime of DateTime.MinValue means no refill has been recorded yet, so
            // no credit is given, but the timestamp is still set below.
            if (ProfileManager != null && ProfileManager.CurrentPlayerProfile != null && ServerTime != null)
            {
				DateTime lastRefillTime = this.ProfileManager.CurrentPlayerProfile.LastEnergyRefillTime;

                if(lastRefillTime > DateTime.MinValue)
                {
                    // A recorded refill time later than the current system time gives no credit.
                    if(lastRefillTime > this.ServerTime.CurrentSystemTime)
                    {
                        TraceContextParameterCollection context = new GameContextParameterCollection();
                        context.Add(new TraceContextParameter("SystemTime", this.ServerTime.CurrentSystemTime.ConvertToSerializedString()));
                        context.Add(new TraceContextParameter("LastEnergyRefillTime", lastRefillTime.ConvertToSerializedString()));
                    }
                    else
                    {
                        float timeToAddEnergy = this.CurrentConfigurationFile.EnergyConfiguration.TimeToAddResourceInSeconds;
                        // The credit is computed when the async server time arrives.
                        // lastRefillTime is the captured local, so the timestamp reset below does
                        // not change it.
                        this.ServerTime.GetCurrentServerTimeAsync(currentDateTime =>
                                                                        {
                            TimeSpan resultSpan = currentDateTime - lastRefillTime;
                            float result = (float)resultSpan.TotalSeconds;
                            // Example: 900 seconds elapsed with a 300-second period gives 3
                            // energy, capped at MaxQuantity. 450 seconds gives 1.5, because the
                            // ratio is not rounded here.
                            float energyValue = Mathf.Clamp(Math.Abs(result / timeToAddEnergy),
                                                             0,
                                                             this.ProfileManager.CurrentPlayerProfile.Resources.Energy.MaxQuantity);
                            Quavarel.Log(string.Format("<color=orange>Energy value to refill: {0}</color>", energyValue));

                            // Less than one full period elapsed adds nothing, even though
                            // energyValue is already computed.
                            if (result >= timeToAddEnergy)
                            {
                                Quavarel.Log("<color=orange>Refilling energy on startup. Setting new lastRefillTime value.</color>");
                                this.ProfileManager.CurrentPlayerProfile.Resources.Energy.Quantity += energyValue;
                            }
                            if (result < 0)
                            {
                                Quavarel.Log("<color=orange>Removing energy on startup since device time is later than server. Setting new lastRefillTime value.</color>");
                            }
                        });
                    }
                }
				// The refill time is recorded using the same system time that elapsed time
				// is measured against.
				this.ProfileManager.CurrentPlayerProfile.SetLastEnergyRefillTime(this.ServerTime.CurrentSystemTime);
            }
        }

		/// <summary>
		/// Timer callback. It uses the system time rather than the async server time.
		/// </summary>
		private void OnRefillEnergyPeriodPassed()
		{
			Quavarel.Log("<color=orange>Entered RefillEnergyOnPeriodPassed.</color>");
			DateTime currentServerTime = ServerTime.CurrentSystemTime;
			DateTime lastRefillTime = ProfileManager.CurrentPlayerProfile.LastEnergyRefillTime;
			float timeToRefill = CurrentConfigurationFile.EnergyConfiguration.TimeToAddResourceInSeconds;

			Quavarel.Log(string.Format("<color=orange>Comparing times: ServerTime: {1} / lastRefillTime: {0}</color>",
			                        lastRefillTime, currentServerTime));

			var spanTime = currentServerTime - lastRefillTime;
			var direction = spanTime.TotalSeconds < 0
								? "Past"
                                : spanTime.TotalSeconds> 0
								 	? "Future"
								 	: "Present";
			Quavarel.Log(string.Format("<color=orange>Total secs in span: {1} / Time to refill: {0}</color>",
			                       timeToRefill, spanTime.TotalSeconds));
			Quavarel.Log(string.Format("<color=orange>Time span is in {0} time.</color>", direction));

            // Example with a 300-second period: 299 seconds elapsed adds nothing and keeps the old
            // timestamp, so the next tick still measures from it.
            if (spanTime.TotalSeconds >= timeToRefill)
            {
                Quavarel.Log("<color=orange>Refilling energy on period passed. Setting new lastRefillTime value.</color>");
                // The clamp gives 1 when MaxQuantity is at least 1, and 0 when MaxQuantity is 0.
                this.ProfileManager.CurrentPlayerProfile.Resources.Energy.Quantity += Mathf.Clamp(1, 0,
                                     this.ProfileManager.CurrentPlayerProfile.Resources.Energy.MaxQuantity);

                // The timestamp moves only when energy was added, so partial periods carry over
                // between ticks.
                this.ProfileManager.CurrentPlayerProfile.SetLastEnergyRefillTime(currentServerTime);
            }
		}
		
        #endregion
   }
}
