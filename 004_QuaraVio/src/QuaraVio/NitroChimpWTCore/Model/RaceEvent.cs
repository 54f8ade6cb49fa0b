/*
 * Describes one race event as Unity-serialized data: entry requirements, map unlock rules, track,
 * vehicles, characters and pickups, race setup and rewards, plus leaderboard ids and play state.
 * Nearly every property just reads or writes its backing field, so values set in the Inspector and
 * values set through code meet in the same fields. The properties with logic are ProfileId,
 * TotalRacers and the percentage setters. ProfileId creates and stores an id the first time it is
 * needed. TotalRacers lowers the racer count by quality level and event type. The reward
 * percentage setters clamp to 0 to 1.
 */
using System;
using UnityEngine;

using QuaraVio.NitroChimpWTCore.Controllers;
using QuaraVio.ObmeZaWTCore.Controllers;


namespace QuaraVio.NitroChimpWTCore.Model
{
	/// <summary>
	/// Serializable lets Unity store instances inside other serialized objects. The protected
	/// fields are reachable from subclasses, which may also override EventType.
	/// </summary>
	[Serializable]
	public class RaceEvent
	{
		[SerializeField] protected string eventCode;

		[SerializeField] protected bool overrideRewards;

		[SerializeField] protected string name;
		[SerializeField] protected float requiredEnergy;
		[SerializeField] protected int requiredLevel;
		[SerializeField] protected int requiredCups;
		
		[SerializeField] protected float timeLimit;

		[SerializeField] protected bool unlocksNextMapPoint;
		/// <summary>
		/// These true defaults, and 0.1 for cashPercentageOnLoss, apply when an instance is
		/// constructed, before any stored values are loaded over them. Every other field starts at
		/// its type's default.
		/// </summary>
		[SerializeField] protected bool unlockSomeAdjacentPoint = true; 
		[SerializeField] protected bool unlockAnyAdjacentPointOnSuccess = true;

		[SerializeField] protected bool unlockUpPoint;
		[SerializeField] protected bool unlockDownPoint;
		[SerializeField] protected bool unlockLeftPoint;
		[SerializeField] protected bool unlockRightPoint;

		[SerializeField] protected string unlockedByEventID;
		[SerializeField] protected int requiredCylinders;

		[SerializeField] protected TrackAsset eventTrack;
		
		[SerializeField] protected MotorcycleAsset[] eventVehicles;
		[SerializeField] protected CharacterAsset[] eventCharacters;
		
		[SerializeField] protected bool[] irreplaceable;
		[SerializeField] protected PickupEffectType[] eventPickups;
		[SerializeField] protected float[] checkpointsTimeToAdd;
		[SerializeField] protected SurfaceType eventDefaultSurface;
		
		[SerializeField] protected TrackEventType eventType;

        [SerializeField] private TutorialStageType tutorialStage;

		[SerializeField] protected int totalLaps;
		[SerializeField] protected int totalRacers;
		
		/// <summary>
		/// This class only stores the base rewards and the fractions below; it never applies the
		/// fractions to cashReward or experienceReward.
		/// </summary>
		[SerializeField] protected int cashReward;
		/// <summary>
		/// Range only limits the Inspector slider; the property setters clamp to the same 0 to 1
		/// range for values set from code.
		/// </summary>
		[Range(0f,1f)][SerializeField] protected float bronzeCupCashAddPercentage;
		[Range(0f,1f)][SerializeField] protected float silverCupCashAddPercentage;
		[Range(0f,1f)][SerializeField] protected float goldCupCashAddPercentage;
		[Range(0f, 1f)] [SerializeField] protected float cashPercentageOnLoss = .1f;
		
		[SerializeField] protected int experienceReward;
		[Range(0f,1f)][SerializeField] protected float expPercentageOnLoss;
		
		[SerializeField] protected int ticketReward;

        [SerializeField] protected int hardCurrencyReward;
		
		[SerializeField] protected RewardCap[] rewardCaps;
		[SerializeField] protected TrackParametersCap eventParameterCap;
		[SerializeField] protected bool isPlayed;
		[SerializeField] protected bool isBlocked;
		
		[SerializeField] protected string profileId;
		/// <summary>
		/// This field has no SerializeField and is not public, so Unity serialization does not
		/// store it; it lasts only for the current instance.
		/// </summary>
		protected bool networkChallenge;

		//Social network profile
		[SerializeField] protected bool hasPlatformLeaderboard;
		/// <summary>
		/// leaderBoardID and androidLeaderboardID are stored side by side; nothing in this class
		/// chooses between them.
		/// </summary>
		[SerializeField] protected string leaderBoardID;
		[SerializeField] protected string androidLeaderboardID;	

        [SerializeField] protected bool isTutorial;

		[SerializeField] private float bikeParamModifier;

		/// <summary>
		/// A null, empty or empty-GUID value is replaced by a new GUID string and written back to
		/// profileId, so the first read fixes the id and later reads return the same one. Setting
		/// an empty value makes the next read generate a new id.
		/// </summary>
		public string ProfileId {
			get
			{
				if(string.IsNullOrEmpty(profileId) || 
				   profileId == Guid.Empty.ToString())
				{
					profileId = Guid.NewGuid().ToString();
				}
				return profileId;
			}
			set
			{
				profileId = value;
			}
		}
		
		public bool IsBlocked
		{
			get
			{
				return isBlocked;
			}
			set {
				isBlocked = value;
			}
		}

		public bool IsPlayed
		{
			get
			{
				return isPlayed;
			}
			set {
				isPlayed = value;
			}
		}

		public string Name
		{
			get
			{
				return name;
			}
			set
			{
				name = value;
			}
		}

		public float RequiredEnergy
		{
			get
			{
				return requiredEnergy;
			}
			set
			{
				requiredEnergy = value;
			}
		}
		
		public int RequiredLevel
		{
			get
			{
				return requiredLevel;
			}
			set
			{
				requiredLevel = value;
			}
		}

		public int RequiredCups
		{
			get
			{
				return requiredCups;
			}
			set
			{
				requiredCups = value;
			}
		}

		public float BikeParamModifier
		{
			get
			{
				return bikeParamModifier;
			}
			set
			{
				bikeParamModifier = value;
			}
		}

		public bool UnlocksNextMapPoint
		{
			get
			{
				return unlocksNextMapPoint;
			}
			set
			{
				unlocksNextMapPoint = value;
			}
		}

		public bool UnlockSomeAdjacentPoint
		{
			get
			{
				return unlockSomeAdjacentPoint;
			}
			set
			{
				unlockSomeAdjacentPoint = value;
			}
		}

		/// <summary>
		/// This property reads and writes unlockAnyAdjacentPointOnSuccess; its name drops the
		/// OnSuccess part.
		/// </summary>
		public bool UnlockAnyAdjacentPoint
		{
			get
			{
				return unlockAnyAdjacentPointOnSuccess;
			}
			set
			{
				unlockAnyAdjacentPointOnSuccess = value;
			}
		}

		public bool UnlockUpPoint
		{
			get
			{
				return unlockUpPoint;
			}
			set
			{
				unlockUpPoint = value;
			}
		}

		public bool UnlockDownPoint
		{
			get
			{
				return unlockDownPoint;
			}
			set
			{
				unlockDownPoint = value;
			}
		}

		public bool UnlockLeftPoint
		{
			get
			{
				return unlockLeftPoint;
			}
			set
			{
				unlockLeftPoint = value;
			}
		}

		public bool UnlockRightPoint
		{
			get
			{
				return unlockRightPoint;
			}
			set
			{
				unlockRightPoint = value;
			}
		}

		public string UnlockedByEventID
		{
			get
			{
				return unlockedByEventID;
			}
			set
			{
				unlockedByEventID = value;
			}
		}

		public int RequiredCylinders
		{
			get
			{
				return requiredCylinders;
			}
			set
			{
				requiredCylinders = value;
			}
		}

		public float TimeLimit
		{
			get
			{
				return timeLimit;
			}
			set
			{
				timeLimit = value;
			}
		}
		
		public TrackAsset EventTrack
		{
			get
			{
				return eventTrack;
			}
			set
			{
				eventTrack = value;
			}
		}

		/// <summary>
		/// The array getters return the stored arrays themselves, so changing an element through
		/// them changes this event's data.
		/// </summary>
		public MotorcycleAsset[] EventVehicles
		{
			get
			{
				return eventVehicles;
			}
			set
			{
				eventVehicles = value;
			}
		}

		public CharacterAsset[] EventCharacters
		{
			get
			{
				return eventCharacters;
			}
			set
			{
				eventCharacters = value;
			}
		}

		public bool[] Irreplaceable
		{
			get
			{
				return irreplaceable;
			}
			set
			{
				irreplaceable = value;
			}
		}

		public PickupEffectType[] EventPickups
		{
			get
			{
				return eventPickups;
			}
			set
			{
				eventPickups = value;
			}
		}

		public float[] CheckpointsTimeToAdd
		{
			get
			{
				return checkpointsTimeToAdd;
			}
			set
			{
				checkpointsTimeToAdd = value;
			}
		}

		public SurfaceType EventDefaultSurface
		{
			get
			{
				return eventDefaultSurface;
			}
			set
			{
				eventDefaultSurface = value;
			}
		}
		
		/// <summary>
		/// This property is virtual, and TotalRacers reads it rather than the field, so an override
		/// also changes the racer count.
		/// </summary>
		public virtual TrackEventType EventType
		{
			get
			{
				return eventType;
			}
			set
			{
				eventType = value;
			}
		}

        public TutorialStageType TutorialStage
        {
            get
            {
                return tutorialStage;
            }
            set
            {
                tutorialStage = value;
            }
        }

		public int TotalLaps
		{
			get
			{
				return totalLaps;
			}
			set
			{
				totalLaps = value;
			}
		}

		public int TotalRacers
		{
			get
			{
				// Example: totalRacers 6 gives 3 on quality level 2 and 6 on level 4; a TimeAttack
				// event gives 1 at any level. The field keeps the configured value, so the cap
				// applies only when the property is read.
				int racers = totalRacers;
				if(QualitySettings.GetQualityLevel() <= 2 && totalRacers > MAX_RACERS_ON_LOW_END_DEVICES)
					racers = MAX_RACERS_ON_LOW_END_DEVICES;

				// Time attack is checked last, so it wins over the low-end cap and always yields
				// one racer.
				if (EventType == TrackEventType.TimeAttack)
                    racers = 1;

				return racers;
			}
			set
			{
				totalRacers = value;
			}
		}

		/// <summary>
		/// This field is shared by every RaceEvent. Unity serialization skips static fields, so its
		/// value comes only from this initializer or from code that assigns it.
		/// </summary>
		static int MAX_RACERS_ON_LOW_END_DEVICES = 3;

		public int CashReward
		{
			get
			{
				return cashReward;
			}
			set
			{
				cashReward = value;
			}
		}

		public float BronzeCupCashAddPercentage
		{
			get
			{
				return bronzeCupCashAddPercentage;
			}
			set
			{
				// Clamp example: 1.5 is stored as 1 and -0.2 as 0. The getters return the field
				// unchanged, so out-of-range values can still arrive through serialized data.
				bronzeCupCashAddPercentage = Mathf.Clamp(value, 0f, 1f);
			}
		}

		public float SilverCupCashAddPercentage
		{
			get
			{
				return silverCupCashAddPercentage;
			}
			set
			{
				silverCupCashAddPercentage = Mathf.Clamp(value, 0f, 1f);
			}
		}

		public float GoldCupCashAddPercentage
		{
			get
			{
				return goldCupCashAddPercentage;
			}
			set
			{
				goldCupCashAddPercentage = Mathf.Clamp(value, 0f, 1f);
			}
		}
		
		public float CashPercentageOnLoss
		{
			get
			{
				return cashPercentageOnLoss;
			}
			set
			{
				cashPercentageOnLoss = Mathf.Clamp(value, 0f, 1f);
			}
		}

		public int ExperienceReward
		{
			get
			{
				return experienceReward;
			}
			set
			{
				experienceReward = value;
			}
		}
		
		public float ExpPercentageOnLoss
		{
			get
			{
				return expPercentageOnLoss;
			}
			set
			{
				expPercentageOnLoss = Mathf.Clamp(value, 0f, 1f);
			}
		}
		
		public int TicketReward
		{
			get
			{
				return ticketReward;
			}
			set
			{
				ticketReward = value;
			}
		}

        public int HardCurrencyReward
        {
            get
            {
                return hardCurrencyReward;
            }
            set
            {
                hardCurrencyReward = value;
            }
        }
		
		public RewardCap[] RewardCaps
		{
			get
			{
				return rewardCaps;
			}
			set
			{
				rewardCaps = value;
			}
		}

		public TrackParametersCap EventParameterCap
		{
			get
			{
				return eventParameterCap;
			}
			set
			{
				eventParameterCap = value;
			}
		}

		public bool NetworkChallenge
		{
			get
			{
				return networkChallenge;
			}
			set
			{
				networkChallenge = value;
			}
		}
		
		public bool HasPlatformLeaderboard
		{
			get
			{
				return hasPlatformLeaderboard;
			}
			set
			{
				hasPlatformLeaderboard = value;
			}
		}
		
		public string LeaderBoardID
		{
			get
			{
				return leaderBoardID;
			}
			set
			{
				leaderBoardID = value;
			}
		}
		
		public string AndroidLeaderboardID
		{
			get
			{
				return androidLeaderboardID;
			}
			set
			{
				androidLeaderboardID = value;
			}
		}

		public bool OverrideRewards
		{
			get
			{
				return overrideRewards;
			}
			set
			{
				overrideRewards = value;
			}
		}
        
		public string EventCode
		{
			get
			{
				return eventCode;
			}
			set
			{
				eventCode = value;
			}
		}

        public bool IsTutorial
        {
            get
            {
                return isTutorial;
            }
            set
            {
                isTutorial = value;
            }
        }
	}
}
