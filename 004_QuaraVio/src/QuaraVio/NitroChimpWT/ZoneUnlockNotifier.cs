/*
 * Raises the current player's last unlocked zone to the configured value when the MapPoint on this
 * object reports success, and may then open the rate-us dialog. Start subscribes the handler to
 * MapPointSuccessEvent and OnDestroy removes it.
 */
using QuaraVio.Core;
using QuaraVio.Core.Map;
using QuaraVio.Core.Map.Events;
using QuaraVio.NitroChimpWTCore.Controllers;
using UnityEngine;

namespace QuaraVio.NitroChimpWT
{
	public class ZoneUnlockNotifier : BaseBehaviour
	{
		[SerializeField]
		int zoneToUnlock = 1;
       
		ProfileManager profileManager;
		public ProfileManager ProfileManager
		{
			get
			{
				// Resolves on first use and caches the result; while the container cannot resolve
				// it, this returns null and retries on the next access.
				if (profileManager == null && C2gs.CanResolve<ProfileManager>())
				{
					profileManager = C2gs.Resolve<ProfileManager>();
				}
				return profileManager;
			}
		}

		MapPoint myPoint;

		protected override void Start()
		{
			myPoint = GetComponent<MapPoint>();

            C2gs.EventAggregator.GetEvent<MapPointSuccessEvent>().Subscribe(OnMapPointSuccess);
			
			base.Start();
		}

		protected override void OnDestroy()
		{
			C2gs.EventAggregator.GetEvent<MapPointSuccessEvent>().Unsubscribe(OnMapPointSuccess);
			myPoint = null;
			profileManager = null;
			
			base.OnDestroy();
		}

        void OnMapPointSuccess(MapPoint point)
        {
            // Success events from every map point arrive here, so the handler matches its own
            // point by reference.
            if (point == myPoint && ProfileManager != null && ProfileManager.CurrentPlayerProfile != null)
            {
                // Only ever raises the zone. With 3 stored and zoneToUnlock 1, nothing changes and
                // no dialog opens.
                if (ProfileManager.CurrentPlayerProfile.LastUnlockedZone < zoneToUnlock)
                {
                    ProfileManager.CurrentPlayerProfile.LastUnlockedZone = zoneToUnlock;
                   
                    //Show the rate us dialog unless player prefs say it has already been shown
					if(PlayerPrefs.GetInt("AllReadyShowRateUs", 0) == 0){
						//Rate us notifier
						MapHUDIntegration.Instance.OpenRateUsDialog();
					}
                }
            }
            else
            {
                // Also reached for events from any other map point.
                C2gs.LogWarning("Omega: There was an error updating the last unlocked zone");
            }
        }
	}
}
