/*
 * Serialisable record of everything saved for one player: identity, resources, owned characters,
 * vehicles and parts, selections, settings, tournament and mission progress, and timestamps.
 * Several collections are kept as lists internally and exposed twice, as a live list for in-game
 * edits and as an array copy for serialisation. The array setter replaces the list with a copy.
 * Timestamps are stored as strings and surfaced as DateTime through parse and convert extensions,
 * and the private DateTime setters are reached through the Set methods or CreateDefaultProfile.
 */
using System;
using System.Collections.Generic;
using QuaraVio.Contracts.Repository;
using UnityEngine;
using QuaraVio.Contracts.Util;
using QuaraVio.Contracts.Store;
using QuaraVio.NitroChimpWT.TrimProfile;

namespace QuaraVio.NitroChimpWTCore.Model
{
    [Serializable]
    public class PlayerProfile : IRepositoryEntityBase
    {
        #region Fields
        [SerializeField]
        private string id;
        [SerializeField]
        private string facebookId;
        [SerializeField]
        private string name;
        [SerializeField]
        private int itemVersion;
        [SerializeField]
        private string modifiedDateString;

        [SerializeField]
        private PlayerResources resources = new PlayerResources();
        [SerializeField]
        private CharacterBaseDefinition[] characters = new CharacterBaseDefinition[0];
        [SerializeField]
        private MotorcyleBaseDefinition[] vehicles = new MotorcyleBaseDefinition[0];
        [SerializeField]
        private VehiclePart[] vehicleParts = new VehiclePart[0];
        [SerializeField]
        private CharacterPart[] characterAccessories = new CharacterPart[0];
        [SerializeField]
        private BasePowerUp[] characterPowerUps = new BasePowerUp[0];
        [SerializeField]
        private int currentLevel;
        [SerializeField]
        private int lastUnlockedZone;
        [SerializeField]
        private int controlGroup;
        [SerializeField]
        private int debugEnable;

        [SerializeField]
        private string selectedCharacterId;
        [SerializeField]
        private string selectedVehicleId;
        [SerializeField]
        private string currentTournamentId;
        [SerializeField]
        private int currentTournamentEventIndex;

        /// <summary>
        /// Not marked SerializeField, unlike its neighbours, so Unity serialisation skips it. It is
        /// reachable through Inventory and StoreInventory.
        /// </summary>
        private List<ItemQuantityPair> storeInventory = new List<ItemQuantityPair>();

        [SerializeField]
        private GameSettings settings = new GameSettings();
        /// <summary>
        /// No initialiser, so this stays null until ExperienceHistoryList creates it on first read.
        /// The race event, mission and unlocked-item lists below work the same way.
        /// </summary>
        [SerializeField]
        private List<PlayerExperienceHistoryRow> experienceHistory;

        /// <summary>
        /// Regular and pro tournament progress are separate instances, so updating one leaves the
        /// other unchanged.
        /// </summary>
        [SerializeField]
        private TournamentTrimProfile tournamentTrim = new TournamentTrimProfile();
        [SerializeField]
        private TournamentTrimProfile tournamentProTrim = new TournamentTrimProfile();
        [SerializeField]
        private TournamentItemsProfile tournamentItems = new TournamentItemsProfile();
        [SerializeField]
        private string lastTournamentRewardGivenTime;
        [SerializeField]
        private string lastEnergyRefillTime;
        [SerializeField]
        private List<RaceEventProfile> raceEventProfiles;

        [SerializeField]
        private List<MissionProfile> missionProfiles;

        [SerializeField]
        private List<StoreUnlockedItemRegistry> unlockedItems; 

        [SerializeField] 
        private GlobalPlayerStats.AchievementsTrim achievementsTrim = new GlobalPlayerStats.AchievementsTrim();
        
        [SerializeField]
        private int[] promotions = new int[0];

        [SerializeField]
        private bool userCompletedIAP;
        #endregion

        #region Constructor
        /// <summary>
        /// Only PlayerStats is created here. Other reference fields come from their initialisers,
        /// and the lazily created lists stay null until first read.
        /// </summary>
        public PlayerProfile()
        {
            PlayerStats = new PlayerStats();
        }

        #endregion

        #region Properties

		/// <summary>
		/// Auto-property without a SerializeField backing field, so Unity serialisation of this
		/// class does not carry it.
		/// </summary>
		public PlayerStats PlayerStats { get; set; }

        public bool UserCompletedIAP
        {
            get { return userCompletedIAP; }
            set { userCompletedIAP = value; }
        }

        public string FacebookId
        {
            get
            {
                return facebookId;
            }
            set
            {
                facebookId = value;
            }
        }
        
        public string Id
        {
            get
            {
                return id;
            }
            set
            {
                id = value;
            }
        }

        public string Name
        {
            get
            {
                return this.name;
            }
            set
            {
                this.name = value;
            }
        }
        
        public int CurrentLevel
        {
            get
            {
                return this.currentLevel;
            }
            set
            {
                this.currentLevel = value;
            }
        }
        
        public int LastUnlockedZone
        {
            get
            {
                return this.lastUnlockedZone;
            }
            set
            {
                this.lastUnlockedZone = value;
            }
        }
        
        public int ControlGroup
        {
            get
            {
                return this.controlGroup;
            }
            set
            {
                this.controlGroup = value;
            }
        }
        
        public int DebugEnable
        {
            get
            {
                return this.debugEnable;
            }
            set
            {
                this.debugEnable = value;
            }
        }

        public PlayerResources Resources
        {
            get
            {
                return resources;
            }
            set
            {
                resources = value;
            }
        }

        public CharacterBaseDefinition[] Characters
        {
            get { return this.characters; }
            set { this.characters = value; }
        }

        public MotorcyleBaseDefinition[] Vehicles
        {
            get { return this.vehicles; }
            set { this.vehicles = value; }
        }

        public VehiclePart[] VehicleParts
        {
            get { return this.vehicleParts; }
            set { this.vehicleParts = value; }
        }

        public CharacterPart[] CharacterAccessories
        {
            get { return this.characterAccessories; }
            set { this.characterAccessories = value; }
        }

        public BasePowerUp[] CharacterPowerUps
        {
            get { return this.characterPowerUps; }
            set { this.characterPowerUps = value; }
        }
        
        public string SelectedCharacterId
        {
            get { return this.selectedCharacterId; }
            set { this.selectedCharacterId = value; }
        }

        public string SelectedVehicleId
        {
            get { return this.selectedVehicleId; }
            set { this.selectedVehicleId = value; }
        }

        public string ModifiedDateString
        {
            get
            {
                return modifiedDateString;
            }
            set
            {
                modifiedDateString = value;
            }
        }

        public int ItemVersion
        {
            get
            {
                return itemVersion;
            }
            set
            {
                itemVersion = value;
            }
        }

        public GameSettings Settings
        {
            get
            {
                return settings;
            }
            set
            {
                settings = value;
            }
        }
        
        
        /// <summary>
        /// Parsed from modifiedDateString on every read, so it follows whatever string was last
        /// assigned.
        /// </summary>
        public DateTime ModifiedDate
        {
            get { return modifiedDateString.ParseSerializedStringToDateTime(); }
            private set { modifiedDateString = value.ConvertToSerializedString(); }
        }
        
        public string CurrentTournamentId { get { return currentTournamentId; } set { currentTournamentId = value; } }
        
        public int CurrentTournamentEventIndex { get { return currentTournamentEventIndex; } set { currentTournamentEventIndex = value; } }

        /// <summary>
        /// Returns the live list, so adds and removes change the profile directly. StoreInventory
        /// gives a copy instead.
        /// </summary>
        public IList<ItemQuantityPair> Inventory
        {
            get
            {
                return storeInventory;
            }
        }

        public ItemQuantityPair[] StoreInventory
        {
            get { return storeInventory.ToArray(); }
            // Copies the array into a new list. A null array makes the List constructor throw
            // ArgumentNullException, and the same holds for the other array setters here.
            set { storeInventory = new List<ItemQuantityPair>(value); }
        }

        public List<PlayerExperienceHistoryRow> ExperienceHistoryList
        {
            // Creates and stores an empty list on the first read while the field is null, so
            // callers never receive null.
            get { return experienceHistory ?? (experienceHistory = new List<PlayerExperienceHistoryRow>()); }
        }

        public PlayerExperienceHistoryRow[] ExperienceHistory
        {
            // Reads through ExperienceHistoryList, so serialising a profile with a null field
            // yields an empty array and leaves an empty list in place.
            get { return ExperienceHistoryList.ToArray(); }
            set { experienceHistory = new List<PlayerExperienceHistoryRow>(value); }
        }

        public List<RaceEventProfile> RaceEventProfilesList
        {
            // Same lazy creation as ExperienceHistoryList, applied to race event profiles.
            get { return raceEventProfiles ?? (raceEventProfiles = new List<RaceEventProfile>()); }
        }

        public RaceEventProfile[] RaceEventProfiles
        {
            get { return RaceEventProfilesList.ToArray(); }
            set { raceEventProfiles = new List<RaceEventProfile>(value); }
        }

        public List<StoreUnlockedItemRegistry> UnlockedItemsList
        {
            // Unlocked items start null even in CreateDefaultProfile, so this getter is where the
            // list first appears.
            get { return unlockedItems ?? (unlockedItems = new List<StoreUnlockedItemRegistry>()); }
        }

        public StoreUnlockedItemRegistry[] UnlockedItems
        {
            get { return UnlockedItemsList.ToArray(); }
            set { unlockedItems = new List<StoreUnlockedItemRegistry>(value); }
        }

        public TournamentTrimProfile Tournament
        {
            get { return tournamentTrim; }
            set { tournamentTrim = value; }
        }

        public TournamentTrimProfile TournamentPro
        {
            get { return tournamentProTrim; }
            set { tournamentProTrim = value; }
        }

        public TournamentItemsProfile TournamentItems
        {
            get { return tournamentItems; }
            set { tournamentItems = value; }
        }

        public GlobalPlayerStats.AchievementsTrim Achievements
        {
            get { return achievementsTrim; }
            set { achievementsTrim = value; }
        }
        
        public int[] Promotions
        {
            get { return promotions; }
            set { promotions = value; }
        }
        
        public List<MissionProfile> MissionProfilesList
        {
            // Mission profiles also start null in CreateDefaultProfile and are created here on
            // first read.
            get { return missionProfiles ?? (missionProfiles = new List<MissionProfile>()); }
        }

        public MissionProfile[] MissionProfiles
        {
            get { return MissionProfilesList.ToArray(); }
            set { missionProfiles = new List<MissionProfile>(value); }
        }

        public string LastTournamentRewardGivenTimeString
        {
            get { return lastTournamentRewardGivenTime; }
            set { lastTournamentRewardGivenTime = value;  }
        }

        public DateTime LastTournamentRewardGivenTime
        {
            // Round-trips through the string property. Because the setter is private, outside code
            // changes this value through SetLastTournamentRewardGivenTime or by assigning the
            // string.
            get { return LastTournamentRewardGivenTimeString.ParseSerializedStringToDateTime(); }
            private set { LastTournamentRewardGivenTimeString = value.ConvertToSerializedString(); }
        }

        public string LastEnergyRefillTimeString
        {
            get { return lastEnergyRefillTime; }
            set { lastEnergyRefillTime = value; }
        }

        public DateTime LastEnergyRefillTime
        {
            // Same string round-trip as the tournament reward time. Outside code sets it through
            // SetLastEnergyRefillTime.
            get { return LastEnergyRefillTimeString.ParseSerializedStringToDateTime(); }
            private set { LastEnergyRefillTimeString = value.ConvertToSerializedString(); }
        }

        #endregion

        #region Public methods

        public static PlayerProfile CreateDefaultProfile()
        {
            // The object initialiser runs inside the class, so it can assign the private DateTime
            // setters and backing list fields. Both timestamps start at DateTime.MinValue. Mission
            // and unlocked-item lists stay null for lazy creation.
            PlayerProfile profile = new PlayerProfile
                                    {
                                        Id = Guid.NewGuid().ToString(),
                                        Name = "Nitro",
                                        Resources = PlayerResources.DefaultResources(),
                                        Settings = new GameSettings(),
                                        experienceHistory = new List<PlayerExperienceHistoryRow>(),
                                        raceEventProfiles = new List<RaceEventProfile>(),
                                        LastTournamentRewardGivenTime = DateTime.MinValue,
                                        LastEnergyRefillTime = DateTime.MinValue
                                    };
            return profile;
        }

        public void SetLastTournamentRewardGivenTime(DateTime value)
        {
            // Stored through the private setter, which serialises the date into
            // LastTournamentRewardGivenTimeString.
            LastTournamentRewardGivenTime = value;
        }
        
        public void SetLastEnergyRefillTime(DateTime value)
        {
            LastEnergyRefillTime = value;
        }
        #endregion
    }
}
