using System;
using System.Xml.Serialization;
using fastJSON;
using QuaraVio.Contracts.Repository;
using QuaraVio.NitroChimpWTCore.Interfaces;

namespace QuaraVio.NitroChimpWTCore.Model
{
    /// <summary>
    /// Describes a character the store sells: its prefab and bundle paths, the accessories it
    /// wears, the AI profile it races with as a rival and its surprise box odds. It also keeps the
    /// cash and experience bonus of the worn accessories and which accessory sits on the suit,
    /// head and neck points.
    /// </summary>
    public class CharacterBaseDefinition : IItem, ICharacterDefinition
    {
        /// <summary>
        /// Reference points of the worn accessories tracked as the current body, head and neck
        /// gear.
        /// </summary>
        public const string BODY_REFERENCE_POINT = "SuitPosition";
        public const string HEAD_REFERENCE_POINT = "HeadPosition";
        public const string NECK_REFERENCE_POINT = "NeckPosition";

        private string id;
        private int itemVersion;
        private string name;
        private string raceTeamName;
        private CharacterType characterType;
        private string characterPrefabAbsolutePath;
        private string characterBundleAbsolutePath;
        private CharacterPart[] accesories;
        private AIProfile characterAIProfile;
        private CharacterPickupProbability characterPickupAhead;
        private CharacterPickupProbability characterPickupBehind;
        private CharacterPickupProbability characterPickupExtraBehind;

        private string currentBodyAccessory = string.Empty;
        private string currentHeadAccessory = string.Empty;
        private string currentNeckAccessory = string.Empty;

        #region Constructors

        /// <summary>
        /// Starts with no accessories and with zero pickup weights, which a surprise box reads as
        /// equal odds. The AI profile stays null until one is assigned.
        /// </summary>
        public CharacterBaseDefinition()
        {
            this.CharacterPrefabAbsolutePath = string.Empty;
            this.Accesories = new CharacterPart[0];
            this.CharacterPickupAhead = new CharacterPickupProbability();
            this.CharacterPickupBehind = new CharacterPickupProbability();
            this.CharacterPickupExtraBehind = new CharacterPickupProbability();
        }

        #endregion

        #region Properties

        /// <summary>
        /// An empty or null id is replaced with a fresh Guid on first read, so every definition
        /// reports a non-empty Id.
        /// </summary>
        public string Id
        {
            get
            {
                if (string.IsNullOrEmpty(id))
                {
                    id = Guid.NewGuid().ToString();
                }
                return id;
            }
            set { id = value; }
        }

        /// <summary>
        /// A negative stored version reads back as 1 and is written back to the field.
        /// </summary>
        public int ItemVersion
        {
            get
            {
                if (itemVersion < 0)
                {
                    itemVersion = 1;
                }
                return itemVersion;
            }
            set { itemVersion = value; }
        }

        public string Name
        {
            get { return this.name; }
            set { this.name = value; }
        }

        public string RaceTeamName
        {
            get { return this.raceTeamName; }
            set { this.raceTeamName = value; }
        }

        public CharacterType CharacterType
        {
            get { return this.characterType; }
            set { this.characterType = value; }
        }

        public string CharacterPrefabAbsolutePath
        {
            get { return this.characterPrefabAbsolutePath; }
            set { this.characterPrefabAbsolutePath = value; }
        }

        public string CharacterBundleAbsolutePath
        {
            get { return this.characterBundleAbsolutePath; }
            set { this.characterBundleAbsolutePath = value; }
        }

        /// <summary>
        /// The worn accessories. Assigning them recomputes the cash and experience totals; a null
        /// array is kept as an empty one.
        /// </summary>
        public CharacterPart[] Accesories
        {
            get { return this.accesories; }
            set
            {
                this.accesories = value ?? new CharacterPart[0];
                this.UpdateTotalPercents();
            }
        }

        public AIProfile CharacterAIProfile
        {
            get { return this.characterAIProfile; }
            set { this.characterAIProfile = value; }
        }

        public CharacterPickupProbability CharacterPickupAhead
        {
            get { return this.characterPickupAhead; }
            set { this.characterPickupAhead = value; }
        }

        public CharacterPickupProbability CharacterPickupBehind
        {
            get { return this.characterPickupBehind; }
            set { this.characterPickupBehind = value; }
        }

        public CharacterPickupProbability CharacterPickupExtraBehind
        {
            get { return this.characterPickupExtraBehind; }
            set { this.characterPickupExtraBehind = value; }
        }

        /// <summary>
        /// Sum of the worn accessories' cash percents, as of the last UpdateTotalPercents.
        /// </summary>
        [XmlIgnore]
        public int TotalPercentCashAdd { get; private set; }

        /// <summary>
        /// Sum of the worn accessories' experience percents, as of the last UpdateTotalPercents.
        /// </summary>
        [XmlIgnore]
        public int TotalPercentExperiencePointsAdd { get; private set; }

        /// <summary>
        /// Id of the accessory on the suit point; empty when none is tracked.
        /// </summary>
        [XmlIgnore]
        public string CurrentBodyAccessory
        {
            get { return this.currentBodyAccessory; }
        }

        /// <summary>
        /// Id of the accessory on the head point; empty when none is tracked.
        /// </summary>
        [XmlIgnore]
        public string CurrentHeadAccessory
        {
            get { return this.currentHeadAccessory; }
        }

        /// <summary>
        /// Id of the accessory on the neck point; empty when none is tracked.
        /// </summary>
        [XmlIgnore]
        public string CurrentNeckAccessory
        {
            get { return this.currentNeckAccessory; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Recomputes the cash and experience totals from the worn accessories.
        /// </summary>
        public void UpdateTotalPercents()
        {
            int cash = 0;
            int experience = 0;

            if (this.accesories != null)
            {
                for (int i = 0; i < this.accesories.Length; i++)
                {
                    if (this.accesories[i] != null)
                    {
                        cash += this.accesories[i].PercentCashAdd;
                        experience += this.accesories[i].PercentExperiencePointsAdd;
                    }
                }
            }

            this.TotalPercentCashAdd = cash;
            this.TotalPercentExperiencePointsAdd = experience;
        }

        /// <summary>
        /// Records the accessory as the current gear of its point (suit, head or neck). With
        /// removed set, the point is cleared only if it still holds this accessory. Accessories on
        /// other points are not tracked.
        /// </summary>
        public void UpdateCurrentGear(CharacterPart characterPart, bool removed)
        {
            if (characterPart == null)
            {
                return;
            }

            switch (characterPart.PartReferencePointName)
            {
                case BODY_REFERENCE_POINT:
                    this.currentBodyAccessory = UpdatedGear(this.currentBodyAccessory, characterPart.Id, removed);
                    break;
                case HEAD_REFERENCE_POINT:
                    this.currentHeadAccessory = UpdatedGear(this.currentHeadAccessory, characterPart.Id, removed);
                    break;
                case NECK_REFERENCE_POINT:
                    this.currentNeckAccessory = UpdatedGear(this.currentNeckAccessory, characterPart.Id, removed);
                    break;
            }
        }

        /// <summary>
        /// True when the current body accessory is not the given one; null and empty count as
        /// the same "none".
        /// </summary>
        public bool CompareChangedBodyAcccessory(string accessoryId)
        {
            return !SameGear(this.currentBodyAccessory, accessoryId);
        }

        public bool CompareChangedHeadAcccessory(string accessoryId)
        {
            return !SameGear(this.currentHeadAccessory, accessoryId);
        }

        public bool CompareChangedNeckAcccessory(string accessoryId)
        {
            return !SameGear(this.currentNeckAccessory, accessoryId);
        }

        /// <summary>
        /// A deep copy made through a JSON round trip, so the copy shares no accessory, profile or
        /// pickup object with this one. The current gear is not copied.
        /// </summary>
        public CharacterBaseDefinition CopyDefinition()
        {
            return JSON.Instance.DeepCopy(this) as CharacterBaseDefinition;
        }

        private static string UpdatedGear(string currentId, string partId, bool removed)
        {
            if (!removed)
            {
                return partId;
            }

            return SameGear(currentId, partId) ? string.Empty : currentId;
        }

        private static bool SameGear(string firstId, string secondId)
        {
            return string.Compare(firstId ?? string.Empty, secondId ?? string.Empty) == 0;
        }

        #endregion
    }
}
