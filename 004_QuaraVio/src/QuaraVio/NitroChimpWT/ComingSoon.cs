/*
 * Shows a teaser texture in the message-of-the-day panel when the MapPoint on this GameObject
 * reports success. Start caches that MapPoint and subscribes to the shared success event, and
 * OnDestroy unsubscribes, so the handler runs only while this component exists.
 */
using System;
using QuaraVio.Core;
using QuaraVio.Core.Map;
using QuaraVio.Core.Map.Events;
using UnityEngine;

namespace QuaraVio.NitroChimpWT
{
    public class ComingSoon : BaseBehaviour
    {
        public MessageOfTheDayIntegration messageOfTheDayIntegration;
        private MapPoint myPoint;
        
        protected override void Start()
        {
            myPoint = GetComponent<MapPoint>();
            C2gs.EventAggregator.GetEvent<MapPointSuccessEvent>().Subscribe(OnMapPointSuccess);
            base.Start();
        }

        protected override void OnDestroy()
        {
            // Unsubscribing keeps the shared event from calling into a destroyed component.
            C2gs.EventAggregator.GetEvent<MapPointSuccessEvent>().Unsubscribe(OnMapPointSuccess);
            myPoint = null;
           
            base.OnDestroy();
        }

        [ContextMenu("ComingSoon")]
        private void ShowComingSoon()
        {
            messageOfTheDayIntegration.imageOfTheDay = Resources.Load<Texture>("Teaser_New_Zone_V1_UI");
            messageOfTheDayIntegration.BringIn();
        }
        
        private void OnMapPointSuccess(MapPoint point)
        {
            // The event fires for every map point, so only the one cached in Start shows the
            // teaser.
            if (point == myPoint)
            {
                ShowComingSoon();
            }
        }
        
    }
}
