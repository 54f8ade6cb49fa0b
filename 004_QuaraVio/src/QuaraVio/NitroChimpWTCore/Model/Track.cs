/*
 * Serializable settings for one track, covering scene names, racer and lap counts, event and
 * tutorial types, surface and pickups, cash, experience, ticket and hard-currency rewards, reward
 * caps, feature flags and parameter limits. Most properties pass their value straight through to a
 * field. The setters for the cup and loss percentages clamp to 0 to 1, and the ticket setter
 * clamps to 0 to 99, so code cannot store values that the inspector ranges would refuse.
 */
using System;
using UnityEngine;

namespace QuaraVio.NitroChimpWTCore.Model
{
    [Serializable()]
    public class Track
    {
        [UnityEngine.SerializeField] private string name;
        [UnityEngine.SerializeField] private string trackSceneName;
        [UnityEngine.SerializeField] private string bundleTrackSceneName;
        /// <summary>
        /// Unlike the fields around it, this one is private and has no SerializeField, so Unity
        /// serialization does not store it.
        /// </summary>
        private string eventID;

        /// <summary>
        /// Both counts default to 1.
        /// </summary>
        [UnityEngine.SerializeField] private int totalRacers =1;
        [UnityEngine.SerializeField] private int totalLaps = 1;

        [UnityEngine.SerializeField] private float timeLimit;
        /// <summary>
        /// A new track defaults to SpeedCup with the Acceleration tutorial stage.
        /// </summary>
        [UnityEngine.SerializeField] private TrackEventType eventType = TrackEventType.SpeedCup;
        [UnityEngine.SerializeField] private TutorialStageType tutorialStage=TutorialStageType.Acceleration;
        /// <summary>
        /// Defaults to 20.
        /// </summary>
        [UnityEngine.SerializeField] private float timeTopProgressBar=20.0f;

        [UnityEngine.SerializeField] private SurfaceType defaultSurfaceType;
        [UnityEngine.SerializeField] private PickupEffectType[] pickupTypes;

        [UnityEngine.SerializeField] private int cashReward;
        /// <summary>
        /// The Range attribute limits only the inspector slider, while the matching property setter
        /// clamps values set from code.
        /// </summary>
        [UnityEngine.SerializeField, UnityEngine.Range(0, 1)] protected float bronzeCupCashAddPercentage;
        [UnityEngine.SerializeField, UnityEngine.Range(0, 1)] protected float silverCupCashAddPercentage;
        [UnityEngine.SerializeField, UnityEngine.Range(0, 1)] protected float goldCupCashAddPercentage;
        /// <summary>
        /// Defaults to 0.1, while the three cup percentages default to 0.
        /// </summary>
        [UnityEngine.SerializeField, UnityEngine.Range(0, 1)] protected float cashPercentageOnLoss=0.1f;

        [UnityEngine.SerializeField] private int experienceReward;
        [UnityEngine.SerializeField, UnityEngine.Range(0, 1)] protected float expPercentageOnLoss;

        [UnityEngine.SerializeField] private int ticketReward;
        [UnityEngine.SerializeField] private int hardCurrencyReward;
        /// <summary>
        /// Three slots that start out as null references until they are assigned.
        /// </summary>
        [UnityEngine.SerializeField] private RewardCap[] rewardCaps = new RewardCap[3];
        
        /// <summary>
        /// All three feature flags default to true.
        /// </summary>
        [UnityEngine.SerializeField] private bool hasRamps = true;
        [UnityEngine.SerializeField] private bool hasHazards = true;
        [UnityEngine.SerializeField] private bool hasBoost = true;
        [UnityEngine.SerializeField] private TrackParametersCap maxParamsAllowed;

        /// <summary>
        /// These fields are public and also wrapped by properties, so they can be written directly
        /// without going through HudMapPath and BackgroundMusicPath.
        /// </summary>
        [UnityEngine.SerializeField] public string hudMapPath;
        [UnityEngine.SerializeField] public string backgroundMusicPath;


        public string HudMapPath
        {
            get { return hudMapPath; }
            set { hudMapPath = value; }
        }

        public string BackgroundMusicPath
        {
            get { return backgroundMusicPath; }
            set { backgroundMusicPath = value; }
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public string TrackSceneName
        {
            get { return trackSceneName; }
            set { trackSceneName = value; }
        }

        public string BundleTrackSceneName
        {
            get { return bundleTrackSceneName; }
            set { bundleTrackSceneName = value; }
        }

        public int TotalRacers
        {
            get { return totalRacers; }
            set { totalRacers = value; }
        }

        public int TotalLaps
        {
            get { return totalLaps; }
            set { totalLaps = value; }
        }

        public TrackEventType EventType
        {
            get { return eventType; }
            set { eventType = value; }
        }

        public TutorialStageType TutorialStage
        {
            get { return tutorialStage; }
            set { tutorialStage = value; }
        }

        public string EventID
        {
            get { return eventID; }
            set { eventID = value; }
        }

        public float TimeLimit
        {
            get { return timeLimit; }
            set { timeLimit = value; }
        }

        public float TimeTopProgressBar
        {
            get { return timeTopProgressBar; }
            set { timeTopProgressBar = value; }
        }

        public SurfaceType DefaultSurfaceType
        {
            get { return defaultSurfaceType; }
            set { defaultSurfaceType = value; }
        }

        public PickupEffectType[] PickupTypes
        {
            get { return pickupTypes; }
            set { pickupTypes = value; }
        }


        public int CashReward
        {
            get { return cashReward; }
            set { cashReward = value; }
        }

        public float BronzeCupCashAddPercentage
        {
            get { return bronzeCupCashAddPercentage; }
            // Worked example: 1.5 is stored as 1 and -0.2 as 0, and the silver, gold, loss and
            // experience percentages follow the same rule.
            set { bronzeCupCashAddPercentage = Mathf.Clamp(value, 0, 1); }
        }

        public float SilverCupCashAddPercentage
        {
            get { return silverCupCashAddPercentage; }
            set { silverCupCashAddPercentage = Mathf.Clamp(value, 0, 1); }
        }

        public float GoldCupCashAddPercentage
        {
            get { return goldCupCashAddPercentage; }
            set { goldCupCashAddPercentage = Mathf.Clamp(value, 0, 1); }
        }

        public float CashPercentageOnLoss
        {
            get { return cashPercentageOnLoss; }
            // Clamped like the cup percentages, so a value of 2 is stored as 1.
            set { cashPercentageOnLoss = Mathf.Clamp(value, 0, 1); }
        }


        public int ExperienceReward
        {
            get { return experienceReward; }
            set { experienceReward = value; }
        }

        public float ExpPercentageOnLoss
        {
            get { return expPercentageOnLoss; }
            set { expPercentageOnLoss = Mathf.Clamp(value, 0, 1); }
        }

        public int TicketReward
        {
            get { return ticketReward; }
            // Worked example: 150 is stored as 99 and -3 as 0.
            set { ticketReward = Mathf.Clamp(value, 0, 99); }
        }

        public int HardCurrencyReward
        {
            get { return hardCurrencyReward; }
            // Unlike tickets, this reward and the cash and experience rewards are not clamped.
            set { hardCurrencyReward = value; }
        }

        public RewardCap[] RewardCaps
        {
            get { return rewardCaps; }
            // The setter replaces the whole array and can change its length from the default
            // three.
            set { rewardCaps = value; }
        }

        public bool HasRamps
        {
            get { return hasRamps; }
            set { hasRamps = value; }
        }

        public bool HasHazards
        {
            get { return hasHazards; }
            set { hasHazards = value; }
        }

        public bool HasBoost
        {
            get { return hasBoost; }
            set { hasBoost = value; }
        }

        public TrackParametersCap MaxParamsAllowed
        {
            get { return maxParamsAllowed; }
            set { maxParamsAllowed = value; }
        }
    }
}
