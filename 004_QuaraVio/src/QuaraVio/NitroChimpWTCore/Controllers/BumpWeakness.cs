/*
 * Shows how vulnerable a motorcycle is to bumps, as a whole percentage in text and as a colour on
 * a sprite or image, placed over a followed vehicle or tied to the player. SetMoto finds the
 * motorcycle, either from a C2FollowTransform target or from the track's player vehicle, and
 * subscribes to its bump and crash-restore events. Start, race load, race start and restart all
 * retry it until it succeeds. Update then rewrites the readout every frame while the driver is
 * visible, and race start, restart and crash restore reset it to zero. On race load the object
 * deactivates itself for event types that don't use it.
 */
using QuaraVio.Core;
using QuaraVio.Core.Util;
using QuaraVio.NitroChimpWTCore.Events;
using QuaraVio.NitroChimpWTCore.Interfaces;
using QuaraVio.NitroChimpWTCore.Model;
using Prime31.ZestKit;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using QuaraVio.ActionProcessing;

namespace QuaraVio.NitroChimpWTCore.Controllers
{
    public class BumpWeakness : MonoBehaviour
    {
        public SpriteRenderer sprite;
        public SpriteText weakText1;
        public Image weaknessColor;
        public TextMeshProUGUI weakTextTP;
        public GameObject playerPortrait;
        public Animation pulsateAnimation;

        public Color level1 = Color.red;
        public Color level2 = Color.yellow;
        public Color level3 = Color.blue;

        private const float SCALE_EFFECT_MAGNITUDE = 2f;
        private C2FollowTransform followTransform;
        private Motorcycle moto;
        private float currentWeakness;
        private ITrackController trackController;
        /// <summary>
        /// Set once a motorcycle is found, so later SetMoto calls neither search again nor
        /// subscribe twice.
        /// </summary>
        private bool setupComplete;
        /// <summary>
        /// Scale captured in Awake; ResetScale, which takes a ZestKit tween, puts the portrait back
        /// to it.
        /// </summary>
        private Vector3 originalScale;
        public bool disablePlayerTopPortrait;

        #region properties

        /// <summary>
        /// Holds the truncated percentage last shown, for example 45 for a weakness of 0.456.
        /// </summary>
        private float weakPercentage;
        public float WeakPercentage
        {
            get { return weakPercentage; }
            set { weakPercentage = value; }
        }

        

        public ITrackController TrackController
        {
            get
            {
                if (trackController == null || (trackController != null && trackController.IsDisposed))
                {
                    if(C2gs.CanResolve<ITrackController>())
                    {
                        trackController = C2gs.Resolve<ITrackController>();

                        if (trackController != null && trackController.IsDisposed)
                        {
                            trackController = null;
                        }
                    }
                    else
                    {
                        trackController = null;
                    }
                }

                return trackController;
            }
        }
        
        #endregion

        #region unity behaviour

        private void Awake()
        {
            followTransform = GetComponent<C2FollowTransform>();
            // Reads playerPortrait before Start runs, so the fallback to this gameObject
            // is applied here as well.
            if (!playerPortrait)
            {
                playerPortrait = gameObject;
            }
            originalScale = playerPortrait.transform.localScale;
        }

        public void Start()
        {                                
            SetMoto();
            if (!playerPortrait)
            {
                playerPortrait = gameObject;
            }
            
            C2gs.EventAggregator.GetEvent<RaceStartEvent>().Subscribe(OnRaceStart);
            C2gs.EventAggregator.GetEvent<RaceRestartEvent>().Subscribe(OnRaceRestart);
            C2gs.EventAggregator.GetEvent<RaceLoadedEvent>().Subscribe(OnRaceLoaded);
        }

        private void OnRaceLoaded()
        {
            if(TrackController != null)
            {
                // && binds tighter than ||, so the readout stays active for SpeedCup, HeadToHead,
                // the final tutorial stage or StyleCup. Any other type, or no track controller,
                // deactivates it.
                if(TrackController.TrackInfo.EventType == TrackEventType.SpeedCup ||
                    TrackController.TrackInfo.EventType == TrackEventType.HeadToHead ||
                    (TrackController.TrackInfo.EventType == TrackEventType.Tutorial &&
                    TrackController.TrackInfo.TutorialStage == TutorialStageType.Final ||
                    TrackController.TrackInfo.EventType == TrackEventType.StyleCup)
                    )
                {
                    if(TrackController.PlayerVehicle!= null)
                    {
                        
                    }
                }
                else
                {
                    gameObject.SetActive(false);
                }
            }
            else
            {
                gameObject.SetActive(false);
            }

            // Runs even when the TrackController branch above found it null, so this line
            // checks TrackController again before reading it.
            if (disablePlayerTopPortrait && TrackController != null && TrackController.TrackInfo.EventType == TrackEventType.StyleCup)
            {
                // The check above keeps StyleCup active, so this flag is the only way to hide the
                // readout there.
                gameObject.SetActive(false);
            }

            // Retried here because the follow target or the player vehicle may exist only once the
            // race has loaded.
            SetMoto();
        }

        private void OnVehicleCrashRestore(bool obj)
        {
            // A restored crash clears the readout to 0 percent in the lowest colour.
            weakPercentage = 0;
            UpdateUI(0);
        }

        private void OnVehicleBumped()
        {
            // The pulse plays only when an animation is assigned and the driver is visible; the
            // number updates either way.
            if (playerPortrait && moto.DriverCharacter.IsVisible && pulsateAnimation)
            {
                pulsateAnimation.Play();
            }

            UpdateUI(moto.BumpWeakness);
        }

        private void ResetScale(ITween<Vector3> vector)
        {
            playerPortrait.transform.localScale = originalScale;
        }

        private void OnDestroy()
        {
            C2gs.EventAggregator.GetEvent<RaceStartEvent>().Unsubscribe(OnRaceStart);
            C2gs.EventAggregator.GetEvent<RaceRestartEvent>().Unsubscribe(OnRaceRestart);
            C2gs.EventAggregator.GetEvent<RaceLoadedEvent>().Unsubscribe(OnRaceLoaded);
            
            if (TrackController != null)
            {
            }

            if (moto != null)
            {
                moto.ActionProcessor.ActionObjectEventAggregator.GetEvent<VehicleBumpedEvent>().Unsubscribe(OnVehicleBumped);
                moto.ActionProcessor.ActionObjectEventAggregator.GetEvent<VehicleRestoreCrashEvent>().Unsubscribe(OnVehicleCrashRestore);
            }
        }

        void SetMoto()
        {           
            if (!setupComplete)
            {
                if(followTransform!=null)
                {
                    if (followTransform.TransformFollow != null)
                    {
                        // If the follow target isn't set yet, setupComplete stays false and a
                        // later call tries again. Once found, the marker is lifted half a unit
                        // above the driver's character height.
                        moto = followTransform.TransformFollow.GetComponent("Motorcycle") as Motorcycle;
                        currentWeakness = moto.BumpWeakness;
                        SetColor(level3);
                        setupComplete = true;
                        var pos = followTransform.PositionOffset;
                        pos.y = moto.DriverCharacter.characterHeight + 0.5f;
                        followTransform.PositionOffset = pos;
                    }
                }
                else if(this.TrackController != null && this.TrackController.PlayerVehicle!=null)
                {
                    // Without a C2FollowTransform the component tracks the player vehicle, which
                    // must be a Motorcycle for this cast.
                    moto = (Motorcycle)this.TrackController.PlayerVehicle;
                    currentWeakness = moto.BumpWeakness;
                    SetColor(level3);
                    setupComplete = true;
                }

                if (moto != null)
                {
                    // This sits inside the !setupComplete block, so the handlers are added once
                    // per successful setup and removed in OnDestroy.
                    moto.ActionProcessor.ActionObjectEventAggregator.GetEvent<VehicleBumpedEvent>().Subscribe(OnVehicleBumped);
                    moto.ActionProcessor.ActionObjectEventAggregator.GetEvent<VehicleRestoreCrashEvent>().Subscribe(OnVehicleCrashRestore); //Subscribe
                }
            }
        }

        void Update()
        {
            if (moto != null && moto.DriverCharacter.IsVisible)
            {
                // BumpWeakness is read every frame while the driver is visible, so the display
                // does not rely on bump events alone.
                UpdateUI(moto.BumpWeakness);
            }

            if (Input.GetKeyDown(KeyCode.Y))
            {
                // Pressing Y logs the cached currentWeakness as a whole percentage; only SetMoto
                // and the parameterless UpdateUI write that value.
                C2gs.Log("weak " + (int)(currentWeakness * 100));
            }
        }

        private void UpdateUI()
        {
            weakPercentage = (int)(currentWeakness * 100f);
            // The text gets the percentage of the value cached before this call, while the colour
            // follows the newly read value. Nothing is touched when the two values match.
            if (currentWeakness != moto.BumpWeakness)
            {
                if (weakText1 != null)
                    weakText1.Text = weakPercentage.ToString();

                if (weakTextTP != null)
                    weakTextTP.text = weakPercentage.ToString();

                currentWeakness = moto.BumpWeakness;

                if (currentWeakness >= 0.6f)
                {
                    SetColor(level1);
                }
                else if (currentWeakness >= 0.3f)
                {
                    SetColor(level2);
                }
                else
                {
                    SetColor(level3);
                }
            }
        }

        private void UpdateUI(float weakness)
        {
            // The cast truncates, so 0.456 shows as 45. The thresholds are inclusive: 0.6 and
            // above picks level1, 0.3 up to just under 0.6 picks level2, and anything lower,
            // negatives included, picks level3.
            weakPercentage = (int)(weakness * 100f);
            if (weakText1 != null)
                weakText1.Text = weakPercentage.ToString();

            if (weakTextTP != null)
                weakTextTP.text = weakPercentage.ToString();

            if (weakness >= 0.6f)
            {
                SetColor(level1);
            }
            else if (weakness >= 0.3f)
            {
                SetColor(level2);
            }
            else
            {
                SetColor(level3);
            }
        }

        private void SetColor(Color col)
        {
            // Either target may be left unassigned; each is tinted only when present.
            if (sprite != null)
            {
                sprite.color = col;
            }

            if (weaknessColor != null)
            {
                weaknessColor.color = col;
            }
        }

        private void OnRaceStart()
        {
           // Race start and restart both retry setup before resetting, so a motorcycle that
           // appears late is still found.
           SetMoto();
           
           weakPercentage = 0;
           UpdateUI(0);
        }

        private void OnRaceRestart()
        {
            SetMoto();

            weakPercentage = 0;
            UpdateUI(0);
        }
        #endregion
    }

}
