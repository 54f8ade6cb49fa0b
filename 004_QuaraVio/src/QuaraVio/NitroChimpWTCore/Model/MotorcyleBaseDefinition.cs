/*
 * Describes one motorcycle as a serialisable item. It holds identity, frame asset paths, the parts
 * that make up the bike, effect parts grouped by game event, and four tuning parameters. The
 * constructor creates an owned parts manager, and assigning Parts makes it recompute its totals at
 * once. RecalculateStats also hands the manager the current parameter array before recomputing.
 * The four named parameter properties are fixed slots of VehicleParameters and are excluded from
 * XML, so those values are serialised only through the array.
 */
using System;
using QuaraVio.Contracts.Repository;
using System.Xml.Serialization;
using QuaraVio.NitroChimpWTCore.Interfaces;
using QuaraVio.NitroChimpWTCore;
using QuaraVio.Core;

namespace QuaraVio.NitroChimpWTCore.Model
{
	public class MotorcyleBaseDefinition : IItem
	{
        private string id;
        private int itemVersion;
		private string name;
		private int cylinders;
		private int rating;
		private string framePrefabAbsolutePath;
		private string frameBundleAbsolutePath;
		private VehiclePart[] parts;
		private VehiclePart[] boostersEffects;
		private VehiclePart[] chilliEffects;
		private VehiclePart[] superChilliEffects;
		private VehiclePart[] accelerationEffects;
		private VehiclePart[] jumpEffects;
		private VehiclePart[] landingEffects;
		private VehiclePart[] crashEffects;
		private VehiclePart[] soundEffects;		
		private VehiclePart[] engineSounds;
		private VehiclePart[] overtakeEffects;
		private VehiclePart[] changeLaneEffects;
		private VehiclePart[] turningEffects;
		private VehiclePart[] oilEffects;
		/// <summary>
		/// Holds four slots: 0 speed, 1 acceleration, 2 handling and 3 turbo, read through the
		/// XmlIgnore properties below. Replacing it with a shorter array makes those accessors
		/// throw IndexOutOfRangeException.
		/// </summary>
		private VehicleParameter[] vehicleParameters = new VehicleParameter[4];
		private VehiclePartsManager vehicleStats;
		
		/// <summary>
		/// Static, so one copy is shared by every definition in the process rather than stored per
		/// bike.
		/// </summary>
		public static VehicleParameter[] bikeParamsClipboard;
		public static VehicleGear[] bikeGearsClipboard;
        private bool loadEngineConfigFromCollection = true;
		
		#region Constructors
		
		/// <summary>
		/// The parts manager is created before Parts is assigned, so the Parts setter recalculates
		/// totals for the empty array. Effect arrays other than boosters and acceleration stay null
		/// until they are set.
		/// </summary>
		public MotorcyleBaseDefinition()
		{
			vehicleStats = new VehiclePartsManager();
			this.FramePrefabAbsolutePath = string.Empty;
			this.Parts = new VehiclePart[0];
			this.BoostersEffects = new VehiclePart[0];
			this.AccelerationEffects = new VehiclePart[0];
		}
		#endregion
		
		#region Properties

        /// <summary>
        /// Lazily assigns a new GUID string on the first read while the id is empty, and keeps it
        /// afterwards. Setting it to null or empty means the next read generates a fresh GUID.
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
		
		public int Cylinders
		{
			get
			{
				return this.cylinders;
			}
			set
			{
				this.cylinders = value;
			}
		}
		
		public int Rating
		{
			get
			{
				return this.rating;
			}
			set
			{
				this.rating = value;
			}
		}
				
		public string FramePrefabAbsolutePath
		{
			get
			{
				return framePrefabAbsolutePath;
			}
			set
			{
				framePrefabAbsolutePath = value;
			}
		}

		public string FrameBundleAbsolutePath
		{
			get {
				return frameBundleAbsolutePath;
			}
			set {
				frameBundleAbsolutePath = value;
			}
		}

		/// <summary>
		/// Derived from the absolute prefab path through the GetResourcesRelativePath extension.
		/// The constructor initialises that path to an empty string.
		/// </summary>
		public string FramePrefabRelativePath
		{
			get
			{
				return framePrefabAbsolutePath.GetResourcesRelativePath();
			}
		}
		
		public string FrameBundleRelativePath
		{
			get
			{
				// Null is replaced by an empty string before conversion, because the constructor
				// never sets the bundle path.
				return (frameBundleAbsolutePath ?? string.Empty).GetResourcesRelativePath();
			}
		}
		
		public VehiclePart[] Parts
		{
			get
			{
				return this.parts;
			}
			// Totals are recomputed from the new array on every assignment. This setter does not
			// pass VehicleParameters to the manager; RecalculateStats does that.
			set
			{
				this.parts = value;
                if (this.vehicleStats != null)
                {
					this.vehicleStats.RecalculateTotals(this.parts);
                }
			}
		}
		
		public VehiclePart[] BoostersEffects
		{
			get
			{
				return this.boostersEffects;
			}
			set
			{
				this.boostersEffects = value;
			}
		}		

		public VehiclePart[] ChilliEffects
		{
			get
			{
				return this.chilliEffects;
			}
			set
			{
				this.chilliEffects = value;
			}
		}

		public VehiclePart[] SuperChilliEffects
		{
			get
			{
				return this.superChilliEffects;
			}
			set
			{
				this.superChilliEffects = value;
			}
		}
		
		public VehiclePart[] AccelerationEffects
		{
			get
			{
				return this.accelerationEffects;
			}
			set
			{
				this.accelerationEffects = value;
			}
		}
		
		public VehiclePart[] SoundEffects
		{
			get
			{
				return this.soundEffects;
			}
			set
			{
				this.soundEffects = value;
			}
		}

		public VehiclePart[] JumpEffects
		{
			get
			{
				return this.jumpEffects;
			}
			set
			{
				this.jumpEffects = value;
			}
		}

		public VehiclePart[] LandingEffects
		{
			get
			{
				return this.landingEffects;
			}
			set
			{
				this.landingEffects = value;
			}
		}

		public VehiclePart[] CrashEffects
		{
			get
			{
				return this.crashEffects;
			}
			set
			{
				this.crashEffects = value;
			}
		}
		
		public VehiclePart[] EngineSounds
		{
			get
			{
				return this.engineSounds;
			}
			set
			{
				this.engineSounds = value;
			}
		}

		public VehiclePart[] OvertakeEffects
		{
			get
			{
				return this.overtakeEffects;
			}
			set
			{
				this.overtakeEffects = value;
			}
		}

		public VehiclePart[] TurningEffects
		{
			get
			{
				return this.turningEffects;
			}
			set
			{
				this.turningEffects = value;
			}
		}

		public VehiclePart[] ChangeLaneEffects
		{
			get
			{
				return this.changeLaneEffects;
			}
			set
			{
				this.changeLaneEffects = value;
			}
		}
		
		public VehiclePart[] OilEffects
		{
			get
			{
				return this.oilEffects;
			}
			set
			{
				this.oilEffects = value;
			}
		}
		
		public VehicleParameter[] VehicleParameters
		{
			get
			{
				return vehicleParameters;
			}
			set
			{
				vehicleParameters = value;
			}
		}
		
		public int ItemVersion
		{
			get
			{
				// A negative stored version is corrected to 1 on read and stays corrected. Zero is
				// returned unchanged.
				if(itemVersion < 0)
				{
					itemVersion = 1;
				}
				return itemVersion;
			}
			set
			{
				itemVersion = value;
			}
		}
		
		/// <summary>
		/// Alias for slot 0 of VehicleParameters. It is excluded from XML so the value is
		/// serialised only once, through the array. Slots 1 to 3 follow the same pattern below.
		/// </summary>
		[XmlIgnore]
		public VehicleParameter SpeedParameter
		{
			get
			{
				return vehicleParameters[0];
			}
			set
			{
				vehicleParameters[0] = value;
			}
		}
        
		[XmlIgnore]
		public VehicleParameter AccelerationParameter
		{
			get
			{
				return vehicleParameters[1];
			}
			set
			{
				vehicleParameters[1] = value;
			}
		}
        
		[XmlIgnore]
		public VehicleParameter HandlingParameter
		{
			get
			{
				return vehicleParameters[2];
			}
			set
			{
				vehicleParameters[2] = value;
			}
		}
        
		[XmlIgnore]
		public VehicleParameter TurboParameter
		{
			get
			{
				return vehicleParameters[3];
			}
			set
			{
				vehicleParameters[3] = value;
			}
		}
		
		/// <summary>
		/// Read-only view of the owned parts manager. Its totals reflect the last Parts assignment
		/// or RecalculateStats call.
		/// </summary>
		public IVehicleStat VehicleStats
		{
			get { return vehicleStats; }
		}
		
		/// <summary>
		/// Defaults to true from the field initialiser. This class only stores the flag.
		/// </summary>
		public bool LoadEngineFromCollection
		{
			get { return this.loadEngineConfigFromCollection; }
			set { this.loadEngineConfigFromCollection = value; }
		}
		#endregion
		
		#region Methods
        
        /// <summary>
        /// Assigns the current parameter array to the manager first, then recomputes totals from
        /// Parts, so the totals account for both.
        /// </summary>
        public void RecalculateStats()
        {
            if (vehicleStats != null)
            {
                vehicleStats.VehicleParameters = VehicleParameters;
                vehicleStats.RecalculateTotals(Parts);
            }
        }
        #endregion
	}
}
