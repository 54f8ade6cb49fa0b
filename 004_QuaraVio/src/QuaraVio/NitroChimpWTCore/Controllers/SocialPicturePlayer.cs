/*
 * Shows the local player's character portrait on a UI Image at race start for some event types.
 * Awake registers the component as a Quavarel singleton and caches the Image. Start subscribes to
 * RaceLoadedEvent, and OnDestroy unsubscribes. When a race loads, SpeedCup, HeadToHead, StyleCup
 * and the final tutorial stage activate the object with the sprite mapped through
 * SocialPictureInfo. Other event types hide it, and nothing changes when no track controller
 * resolves.
 */
using UnityEngine;
using QuaraVio.Core;
using QuaraVio.Core.Interfaces;
using QuaraVio.NitroChimpWTCore.Events;
using QuaraVio.NitroChimpWTCore.Interfaces;
using QuaraVio.NitroChimpWTCore.Model;
using UnityEngine.UI;

namespace QuaraVio.NitroChimpWTCore.Controllers
{
    public class SocialPicturePlayer : BaseBehaviour
    {
        public Image image;
        /// <summary>
        /// Holds the sprite loaded on the last qualifying race load.
        /// </summary>
        public Sprite picture;

        private ISocial social;
        private RaceResultPicture raceResultPicture;
        private ITrackController trackController;

        protected ISocial Social
        {
            get
            {
                if (social == null && Quavarel.CanResolve<ISocial>()) {
                    social = Quavarel.Resolve<ISocial>();
                }
                return social;
            }
        }
        
        /// <summary>
        /// Re-resolves from Quavarel on every access and falls back to the last cached instance
        /// when resolution is unavailable.
        /// </summary>
        public RaceResultPicture PictureMaterial
        {
            get
            {
                if (Quavarel.CanResolve<RaceResultPicture>()) {
                    raceResultPicture = Quavarel.Resolve<RaceResultPicture>();
                }
                return raceResultPicture;
            }
        }
        
        /// <summary>
        /// Re-resolves whenever the cached controller is missing or disposed, and returns null
        /// instead of a disposed instance.
        /// </summary>
        public ITrackController TrackController
        {
            get
            {
                if ((trackController == null) || (trackController != null && trackController.IsDisposed)) {
                    if (Quavarel.CanResolve<ITrackController>()) {
                        trackController = Quavarel.Resolve<ITrackController>();
                        if (trackController != null && trackController.IsDisposed) {
                            trackController = null;
                        }
                    }
                    else {
                        trackController = null;
                    }
                }
                return trackController;
            }
        }

        void Awake()
        {
            Quavarel.RegisterSingleton<SocialPicturePlayer>(this);
            // Image may be null if the GameObject has none; OnRaceLoaded checks before assigning
            // the sprite.
            image = GetComponent<Image>();
        }

        public void Start() {
            // Paired with the Unsubscribe in OnDestroy. SetActive(false) does not call OnDestroy,
            // so a hidden object still receives later race loads and can show itself again.
            Quavarel.EventAggregator.GetEvent<RaceLoadedEvent>().Subscribe(OnRaceLoaded);
        }

        void OnDestroy()
        {
            Quavarel.EventAggregator.GetEvent<RaceLoadedEvent>().Unsubscribe(OnRaceLoaded);
            Quavarel.UnregisterSingleton<SocialPicturePlayer>();
        }
        
        private void OnRaceLoaded()
        {
            if (TrackController != null)
            {
                if (TrackController.TrackInfo.EventType == TrackEventType.SpeedCup || TrackController.TrackInfo.EventType == QuaraVio.NitroChimpWTCore.Model.TrackEventType.HeadToHead ||
                        (TrackController.TrackInfo.EventType == QuaraVio.NitroChimpWTCore.Model.TrackEventType.Tutorial && TrackController.TrackInfo.TutorialStage == TutorialStageType.Final) ||
                        TrackController.TrackInfo.EventType == QuaraVio.NitroChimpWTCore.Model.TrackEventType.StyleCup) {
                    string pictureName = "NitroDefault";
                    // Scans every loaded Motorcycle, and the first one flagged IsPlayer decides
                    // the character. With no player bike the portrait stays NitroDefault.
                    Motorcycle[] motorcycle = FindObjectsOfType(typeof(Motorcycle)) as Motorcycle[];
                    QuaraVio.NitroChimpWTCore.Model.Character character = null;

                    for (int i = 0; i < motorcycle.Length; i++)
                    {
                        if (motorcycle[i].IsPlayer)
                        {
                            character = motorcycle[i].Character as QuaraVio.NitroChimpWTCore.Model.Character;
                            break;
                        }
                    }

                    if (character != null)
                    {
                        pictureName = SocialPictureInfo.GetPictureName(character.CharacterType);
                    }
                    
                    // Loads the resource as a Sprite. For example, a Rex player loads
                    // SocialPicture/RexDefault.
                    picture = Resources.Load(string.Format("SocialPicture/{0}", pictureName), typeof(Sprite)) as Sprite;
                    if (image != null)
                    {
                        image.sprite = picture;
                    }
                    gameObject.SetActive(true);
                }
                else {
                    gameObject.SetActive(false);
                }
            }
        }

    }
}
