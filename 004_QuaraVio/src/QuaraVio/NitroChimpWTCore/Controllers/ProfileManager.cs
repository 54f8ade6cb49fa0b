namespace QuaraVio.NitroChimpWTCore.Controllers
{
	#region Namespaces

	using QuaraVio.NitroChimpWT.TrimProfile;
	using QuaraVio.NitroChimpWTCore.Interfaces.Repository;
	using QuaraVio.NitroChimpWTCore.Model;
	using System.Collections.Generic;
	using System.Linq;
    using QuaraVio.Contracts.Repository;
    using QuaraVio.Core;
    using QuaraVio.Contracts.Store;
	using Store;

	#endregion Namespaces

	/// <summary>
	/// Implementation of player profile controller
	/// </summary>
	public class ProfileManager : IInventoryBag
	{
		#region Constants

		/// <summary>
		/// The character accessory type name
		/// </summary>
		public const string CHARACTER_ACCESSORY_TYPE_NAME = "CharacterPart";

		/// <summary>
		/// The character definition type name
		/// </summary>
		public const string CHARACTER_DEFINITION_TYPE_NAME = "CharacterBaseDefinition";

		/// <summary>
		/// The character power ups type name
		/// </summary>
		public const string CHARACTER_POWER_UPS_TYPE_NAME = "CharacterPowerUps";

		/// <summary>
		/// These strings are PlayerPrefs keys. Renaming either one loses the values already stored
		/// on the device.
		/// </summary>
		public const string PLAYER_PREFS_CONTROL_GROUP = "ControlGroup";
        public const string PLAYER_PREFS_DEBUG_ENABLE = "DebugEnable";

		/// <summary>
		/// The vehicle definition type name
		/// </summary>
		public const string VEHICLE_DEFINITION_TYPE_NAME = "MotorcyleBaseDefinition";

		/// <summary>
		/// The vehicle part type name
		/// </summary>
		public const string VEHICLE_PART_TYPE_NAME = "VehiclePart";

        #endregion Constants

        #region Fields

        /// <summary>
        /// Current player profile
        /// </summary>
        private static PlayerProfile currentPlayerProfile;

        /// <summary>
        /// The current race event profile
        /// </summary>
        private static RaceEventProfile currentRaceEventProfile;

        /// <summary>
        /// Static like the other profile fields, so every ProfileManager instance shares the same
        /// current tournament.
        /// </summary>
        private static TournamentProfile currentTournamentProfile;

        /// <summary>
        /// The _repository
        /// </summary>
        private static IRepositoryPlayerProfiles repositoryPlayerProfiles;

	    private IAgentPlayerProfileAsync agentPlayerProfile;

		/// <summary>
		/// The default debug enable value
		/// </summary>
		private static int defaultDebugEnable = 0;

		#endregion Fields

		#region Properties

		public int ControlGroup
		{
			get
			{
				int controlGroup = 0;
				// A read with no stored value writes 0, so after the first read the key always
				// exists.
				if (UnityEngine.PlayerPrefs.HasKey(ProfileManager.PLAYER_PREFS_CONTROL_GROUP))
				{
					controlGroup = UnityEngine.PlayerPrefs.GetInt(ProfileManager.PLAYER_PREFS_CONTROL_GROUP);
				}
				else
				{
					UnityEngine.PlayerPrefs.SetInt(ProfileManager.PLAYER_PREFS_CONTROL_GROUP, controlGroup);
				}

				return controlGroup;
			}

			set
			{
				UnityEngine.PlayerPrefs.SetInt(ProfileManager.PLAYER_PREFS_CONTROL_GROUP, value);

			}
		}
		    
        public int DebugEnable
		{
		    get
		    {
		        // The static field is reset on every read and then mirrors the stored value. A
		        // missing key is written as 0.
		        defaultDebugEnable = 0;
		        if (UnityEngine.PlayerPrefs.HasKey(PLAYER_PREFS_DEBUG_ENABLE))
		        {
		            defaultDebugEnable = UnityEngine.PlayerPrefs.GetInt(PLAYER_PREFS_DEBUG_ENABLE);
		        }
		        else
		        {
		            UnityEngine.PlayerPrefs.SetInt(PLAYER_PREFS_DEBUG_ENABLE, defaultDebugEnable);
		        }
		        return defaultDebugEnable;
		    }
		    set
            {
                UnityEngine.PlayerPrefs.SetInt(PLAYER_PREFS_DEBUG_ENABLE, value);
                defaultDebugEnable = value;
            }
		}

		/// <summary>
		/// Gets or sets the current player profile.
		/// </summary>
		/// <value>The current player profile.</value>
		public PlayerProfile CurrentPlayerProfile
		{
			get
			{
				// Load player profile if not exist
				if (currentPlayerProfile == null)
				{
					// If the repository cannot be resolved or returns nothing, the field stays
					// null and every later read tries the load again.
					LoadCurrentPlayerProfile();
				}

				return currentPlayerProfile;
			}

			set
			{
				currentPlayerProfile = value;
			}
		}

		/// <summary>
		/// Gets or sets the current race event profile.
		/// </summary>
		/// <value>The current race event profile.</value>
		public RaceEventProfile CurrentRaceEventProfile
		{
			get
			{
				return currentRaceEventProfile;
			}

			set
			{
				currentRaceEventProfile = value;
			}
		}

		public TournamentProfile CurrentTournamentProfile
		{
			get
			{
				return currentTournamentProfile;
			}

			set
			{
				currentTournamentProfile = value;
			}
		}

		public IList<PlayerExperienceHistoryRow> ExperienceHistory
		{
			get
			{
				// Requires a loaded profile, otherwise this throws.
				return this.CurrentPlayerProfile.ExperienceHistoryList;
			}
		}

		/// <summary>
		/// Current player's inventory
		/// </summary>
		public IList<ItemQuantityPair> Inventory
		{
			get
			{
				return this.CurrentPlayerProfile.Inventory;
			}
		}

		/// <summary>
		/// Last entry of the experience history
		/// </summary>
		/// <returns>The last level change data.</returns>
		public PlayerExperienceHistoryRow LastLevelChangeData
		{
			get
			{
				PlayerExperienceHistoryRow levelHistoryDataRow = null;

				if (this.ExperienceHistory != null && this.ExperienceHistory.Count > 0)
				{
					// Get the last movement
					levelHistoryDataRow = this.ExperienceHistory[this.ExperienceHistory.Count - 1];
				}

				return levelHistoryDataRow;
			}
		}

		/// <summary>
		/// Gets or sets the repository.
		/// </summary>
		/// <value>The repository.</value>
		protected IRepositoryPlayerProfiles RepositoryPlayerProfiles
		{
			get
			{
				// If repository not initialize
				if (repositoryPlayerProfiles == null && Quavarel.CanResolve<IRepositoryPlayerProfiles>())
				{
					repositoryPlayerProfiles = Quavarel.Resolve<IRepositoryPlayerProfiles>();
				}

				return repositoryPlayerProfiles;
			}
		}

		protected IAgentPlayerProfileAsync AgentPlayerProfile
		{
		    get 
			{
				// If agent not initialize
				if (agentPlayerProfile == null && Quavarel.CanResolve<IAgentPlayerProfileAsync>())
				{
					agentPlayerProfile = Quavarel.Resolve<IAgentPlayerProfileAsync>();
				}

				return agentPlayerProfile;
		    }
		}

        #endregion Properties

        #region Methods

        /// <summary>Normalizes the item type of a specified item.</summary>
		/// <param name="item">The item.</param>
		/// <returns>A normalized IItem type name.</returns>
		public static string NormalizeIItemType(IItem item)
		{
			// Checks run in order and the first match wins. Any other item type gives an empty
			// string, which matches no case in the callers' switches, so those callers do nothing
			// for it.
			string normalizedItemType = string.Empty;

			if (item is MotorcyleBaseDefinition)
			{
				normalizedItemType = ProfileManager.VEHICLE_DEFINITION_TYPE_NAME;
			}
			else if (item is CharacterBaseDefinition)
			{
				normalizedItemType = ProfileManager.CHARACTER_DEFINITION_TYPE_NAME;
			}
			else if (item is VehiclePart)
			{
				normalizedItemType = ProfileManager.VEHICLE_PART_TYPE_NAME;
			}
			else if (item is CharacterPart)
			{
				normalizedItemType = ProfileManager.CHARACTER_ACCESSORY_TYPE_NAME;
			}
			else if (item is BasePowerUp)
			{
				normalizedItemType = ProfileManager.CHARACTER_POWER_UPS_TYPE_NAME;
			}

			return normalizedItemType;
		}

		/// <summary>
		/// Save drawed item to player's inventory
		/// </summary>
		/// <param name="item">Item be drawed</param>
		/// <param name="quantity"> Quantity of item be added</param>
		/// <returns></returns>
		public bool AddItem(IItem item, int quantity)
		{
			bool itemAdded = false;

			// Check if profile exists and item is not null
			if (this.CurrentPlayerProfile != null && item != null)
			{
				string normalizedItemType = ProfileManager.NormalizeIItemType(item);
				Quavarel.Log("Add item of type " + string.Format("{0}", normalizedItemType));

				// Execute the action depending on normalized item type
				switch (normalizedItemType)
				{
					case VEHICLE_DEFINITION_TYPE_NAME:
						itemAdded = AddVehicle(item as MotorcyleBaseDefinition);
						break;
					case CHARACTER_DEFINITION_TYPE_NAME:
						itemAdded = AddCharacter(item as CharacterBaseDefinition);
						break;
					case VEHICLE_PART_TYPE_NAME:
						itemAdded = AddVehiclePart(item as VehiclePart);
						break;
					case CHARACTER_ACCESSORY_TYPE_NAME:
						itemAdded = AddCharacterAccessory(item as CharacterPart);
						break;
					case CHARACTER_POWER_UPS_TYPE_NAME:
						itemAdded = AddCharacterPowerUp(item as BasePowerUp);
						break;
				}
				itemAdded = true;
			}

			return itemAdded;
		}
		public IItem FindItem(string itemId)
		{
			IItem itemFount = null;

			// Check if profile exists
			if (this.CurrentPlayerProfile != null && !string.IsNullOrEmpty(itemId))
			{
				itemFount = GetVehicleById(itemId);
			}

			return itemFount;
		}

		/// <summary>
		/// Gets the character accesory by id.
		/// </summary>
		/// <returns>The character accesory by id.</returns>
		/// <param name="characterAccessoryId">Character accesory identifier.</param>
		public CharacterPart GetCharacterAccessoryById(string characterAccessoryId)
		{
			CharacterPart accesoryFount = null;

			// Check if profile exists
			if (this.CurrentPlayerProfile != null)
			{

				accesoryFount = (
					from characterAccessory
					in this.CurrentPlayerProfile.CharacterAccessories
					where characterAccessory.Id == characterAccessoryId
					select characterAccessory).FirstOrDefault();

			}

			return accesoryFount;
		}

		/// <summary>Gets the character by id.</summary>
		/// <param name="characterId">The character id</param>
		/// <returns>The character baseDefinition data</returns>
		public CharacterBaseDefinition GetCharacterById(string characterId)
		{
			CharacterBaseDefinition characterFount = null;

			// Check if profile exists
			if (this.CurrentPlayerProfile != null)
			{

				characterFount = (
					from character
					in this.CurrentPlayerProfile.Characters
					where character.Id == characterId
					select character).FirstOrDefault();
			}

			return characterFount;
		}

		/// <summary>
		/// gets the event profile depending on its Id, If not found creates a new one (only in profile) and returns it
		/// </summary>
		/// <returns>The event profile by identifier.</returns>
		/// <param name="eventId">Event identifier.</param>
		/// <param name="isTournamentProfile">Whether a tournament profile is created when not found</param>
		public RaceEventProfile GetEventProfileById(string eventId, bool isTournamentProfile)
		{
			RaceEventProfile eventFount = null;

			if (this.CurrentPlayerProfile != null)
			{
			    // The first entry whose EventId equals eventId wins. When an entry is found,
			    // isTournamentProfile is ignored, so a plain race profile can be returned even
			    // when a tournament one was requested.
			    for (int i = 0; i < CurrentPlayerProfile.RaceEventProfilesList.Count; i++)
			    {
			        if (string.Compare(CurrentPlayerProfile.RaceEventProfilesList[i].EventId, eventId) == 0)
			        {
			            eventFount = CurrentPlayerProfile.RaceEventProfilesList[i];
			            break;
			        }
			    }

			    // On a miss, a default entry is created and appended to the profile's list in
			    // memory only. Nothing is saved here, and later calls with the same id return that
			    // entry.
			    if (eventFount == null)
				{
					// Tournament profiles are kept in the same list as race event profiles.
					eventFount = !isTournamentProfile ? RaceEventProfile.DefaultRaceEventProfile() : TournamentProfile.DefaultTournamentProfile();
					eventFount.EventId = eventId;
					this.CurrentPlayerProfile.RaceEventProfilesList.Add(eventFount);
				}
			}
			else
			{
				// In this case the method returns null, and callers must handle it.
				Quavarel.LogError("No profile to use");
			}

			return eventFount;
		}

        public BasePowerUp GetPowerUpById(string powerUpId)
        {
            BasePowerUp powerUpFount = null;

            // Check if profile exists
            if (this.CurrentPlayerProfile != null)
            {

                powerUpFount = (
                    from powerUp
                    in this.CurrentPlayerProfile.CharacterPowerUps
                    where powerUp.Id == powerUpId
                    select powerUp).FirstOrDefault();
            }

            return powerUpFount;
        }

		/// <summary>
		/// Gets all the event profiles of the current player profile
		/// </summary>
		/// <returns>The event profiles.</returns>
		public List<RaceEventProfile> GetAllEventsProfile()
		{
			List<RaceEventProfile> eventFount = null;

			if (this.CurrentPlayerProfile != null)
			{
				// Returns the profile's own list, so changes made to it change the profile.
				eventFount = this.CurrentPlayerProfile.RaceEventProfilesList;
			}

			return eventFount;
		}

		/// <summary>
		/// Gets the vehicle by identifier.
		/// </summary>
		/// <param name="vehicleId">Vehicle identifier.</param>
		/// <returns>The vehicle by identifier.</returns>
		public MotorcyleBaseDefinition GetVehicleById(string vehicleId)
		{
			MotorcyleBaseDefinition vehicleFount = null;

			// Check if profile exists
			if (this.CurrentPlayerProfile != null)
			{

				vehicleFount = (
					from vehicle
					in CurrentPlayerProfile.Vehicles
					where vehicle.Id == vehicleId
					select vehicle).FirstOrDefault();
			}

			return vehicleFount;
		}

		public static MotorcyleBaseDefinition GetVehicleById(MotorcyleBaseDefinition[] vehicles , string vehicleId)
		{
            MotorcyleBaseDefinition vehicleFount = null;

		    // A null array gives null. Otherwise the first vehicle with the id wins.
		    if (vehicles != null)
		    {
		        vehicleFount = (
		            from vehicle
                        in vehicles
		            where vehicle.Id == vehicleId
		            select vehicle).FirstOrDefault();
		    }

            return vehicleFount;
		}

		/// <summary>
		/// Gets the vehicle part by identifier.
		/// </summary>
		/// <param name="partId">Part identifier.</param>
		/// <returns>The vehicle part by identifier.</returns>
		public VehiclePart GetVehiclePartById(string partId)
		{
			VehiclePart partFount = null;

			// Check if profile exists
			if (CurrentPlayerProfile != null)
			{

				partFount = (
					from vehiclePart
					in CurrentPlayerProfile.VehicleParts
					where vehiclePart.Id == partId
					select vehiclePart).FirstOrDefault();
			}

			return partFount;
		}


		/// <summary>
		/// Check if item is equipped in current player profile
		/// </summary>
		/// <param name="item"></param>
		/// <returns></returns>
		public bool IsItemEquipped(IItem item)
		{
			bool isEquipped = false;

			// Check if profile exists
			if (CurrentPlayerProfile != null && item != null)
			{
				string normalizedItemType = ProfileManager.NormalizeIItemType(item);

				// Execute the action depending on normalized item type
				switch (normalizedItemType)
				{
					case VEHICLE_DEFINITION_TYPE_NAME:
						// A vehicle or character counts as equipped when its id is the selected
						// id, and an empty id never does. Power-ups fall to the default case and
						// report false.
						isEquipped = !string.IsNullOrEmpty(item.Id) ? string.Compare(CurrentPlayerProfile.SelectedVehicleId, item.Id) == 0 : false;
						break;
					case CHARACTER_DEFINITION_TYPE_NAME:
						isEquipped = !string.IsNullOrEmpty(item.Id) ? string.Compare(CurrentPlayerProfile.SelectedCharacterId, item.Id) == 0 : false;
						break;
					case VEHICLE_PART_TYPE_NAME:
						isEquipped = IsVehiclePartEquipped(item as VehiclePart);
						break;
					case CHARACTER_ACCESSORY_TYPE_NAME:
						isEquipped = IsCharacterAccessoryEquipped(item as CharacterPart);
						break;
					default:
						break;
				}
			}
			return isEquipped;
		}

		/// <summary>
		/// Check if item is into player's inventory
		/// </summary>
		/// <param name="item"></param>
		/// <returns></returns>
		public bool IsItemInInventory(IItem item)
		{
			bool isInInventory = false;
			if (Inventory != null && item != null && !string.IsNullOrEmpty(item.Id))
			{
				for (int i = 0; i < Inventory.Count; i++)
				{
					// Exact, case-sensitive match on ItemId. Entries with no id are skipped.
					if (!string.IsNullOrEmpty(Inventory[i].ItemId) && Inventory[i].ItemId.Equals(item.Id))
					{
						isInInventory = true;
						break;
					}
				}
			}
			return isInInventory;
		}

		public bool IsPowerUp(IItem item)
		{
			bool isPowerUp = false;
			// Reads the static field instead of the property, so this never triggers a load. Until
			// something else has loaded the profile, the result is false.
			if (currentPlayerProfile != null && item != null)
			{
				string normalizedItemType = ProfileManager.NormalizeIItemType(item);

				// Execute the action depending on normalized item type
				switch (normalizedItemType)
				{
					case VEHICLE_DEFINITION_TYPE_NAME:
					case CHARACTER_DEFINITION_TYPE_NAME:
					case VEHICLE_PART_TYPE_NAME:
					case CHARACTER_ACCESSORY_TYPE_NAME:
						isPowerUp = false;
						break;
					case CHARACTER_POWER_UPS_TYPE_NAME:
						for (int i = 0; i < currentPlayerProfile.CharacterPowerUps.Length; i++)
						{
							if (item.Id == CurrentPlayerProfile.CharacterPowerUps[i].Id )
							{
								isPowerUp = true;
							}
						}
						break;
					default:
						break;
				}
			}
			return isPowerUp;
		}

		public int ItemQuantity(IItem item)
		{
			int quantity = 0;
			// Reads the field, not the property, so no load happens here. An unloaded profile
			// gives 0.
			if (currentPlayerProfile != null && item != null)
			{
				string normalizedItemType = ProfileManager.NormalizeIItemType(item);

				// Execute the action depending on normalized item type
				switch (normalizedItemType)
				{
					case VEHICLE_DEFINITION_TYPE_NAME:
					case CHARACTER_DEFINITION_TYPE_NAME:
					case VEHICLE_PART_TYPE_NAME:
					case CHARACTER_ACCESSORY_TYPE_NAME:
						// These types report 1 without any lookup in the profile.
						quantity = 1;
						break;
					case CHARACTER_POWER_UPS_TYPE_NAME:
						// Counts matching entries, because each owned unit of a power-up is its
						// own array entry. After adding a power-up with ItemQuantity 3 to an empty
						// list this returns 3, and after one RemoveItem it returns 2.
						for (int i = 0; i < currentPlayerProfile.CharacterPowerUps.Length; i++)
						{
							if (item.Id == CurrentPlayerProfile.CharacterPowerUps[i].Id)
							{
								quantity++;
							}
						}
						break;
					default:
						break;
				}
			}
			return quantity;
		}

		// load event profile by event id and sets it as current
		public void LoadCurrentEventProfile(string eventId, bool isTournamentProfile)
		{
			// An unknown id also adds a default entry to the profile.
			currentRaceEventProfile = GetEventProfileById(eventId, isTournamentProfile);
		}

		/// <summary>
		/// Reset event profile values if exists
		/// </summary>
		/// <param name="eventId">Event identifier.</param>
		public void ResetEventProfiles(string eventId, bool isTournament = false)
		{
			if (!string.IsNullOrEmpty(eventId))
			{
				// This goes through GetEventProfileById, so resetting an id that has no entry adds
				// a fresh default one to the profile.
				RaceEventProfile eventProfile = this.GetEventProfileById(eventId, isTournament);

				if (eventProfile != null)
				{
                    eventProfile.RacersEventResults = new EventRacerResults[0];
					eventProfile.HasBronceMedal = false;
					eventProfile.HasGoldMedal = false;
					eventProfile.HasSilverMedal = false;

					if (isTournament)
					{
						// The lookup can return a plain race profile for this id, which is why the
						// type check comes before CurrentEventIndex is touched.
						var tournament = eventProfile as TournamentProfile;
						if (tournament != null)
						{
							tournament.CurrentEventIndex = 0;
						}

					}
				}
			}

			// This save runs even when eventId is null or empty and nothing was reset.
			this.SaveCurrentPlayerProfile();
		}

		/// <summary>
		/// Load player profile form datastore and sets as current
		/// </summary>
		public void LoadCurrentPlayerProfile()
		{
			if (RepositoryPlayerProfiles != null)
			{
				// Overwrites any profile already cached, including changes that were never saved.
				currentPlayerProfile = RepositoryPlayerProfiles.GetById(string.Empty) as PlayerProfile;
			    Quavarel.Log("Player profile loaded");
			    if (currentPlayerProfile != null)
			    {
			        // Other code that resolves ICurrencyBag or IInventoryBag gets these objects.
			        // They are registered only when a profile was actually loaded.
			        Quavarel.RegisterSingleton<ICurrencyBag>(currentPlayerProfile.Resources);
			        Quavarel.RegisterSingleton<IInventoryBag>(this);
			    }
			}
		}

		public bool RemoveItem(IItem item)
		{
			bool itemRemoved = false;

			// Check if profile exists and item is not null
			if (this.CurrentPlayerProfile != null && item != null)
			{
				string normalizedItemType = ProfileManager.NormalizeIItemType(item);
				Quavarel.Log("Remove item of type " + string.Format("{0}", normalizedItemType));

				// Execute the action depending on normalized item type
				switch (normalizedItemType)
				{
					case VEHICLE_DEFINITION_TYPE_NAME:
						itemRemoved = RemoveVehicle(item as MotorcyleBaseDefinition);
						break;
					case CHARACTER_DEFINITION_TYPE_NAME:
						itemRemoved = RemoveCharacter(item as CharacterBaseDefinition);
						break;
					case VEHICLE_PART_TYPE_NAME:
						itemRemoved = RemoveVehiclePart(item as VehiclePart);
						break;
					case CHARACTER_ACCESSORY_TYPE_NAME:
						itemRemoved = RemoveCharacterAccessory(item as CharacterPart);
						break;
					case CHARACTER_POWER_UPS_TYPE_NAME:
						itemRemoved = RemoveCharacterPowerUp(item as BasePowerUp);
						break;
				}
				itemRemoved = true;
			}

			return itemRemoved;
		}

        public void ResetEventProfiles()
		{

			// Requires a loaded profile, otherwise this throws. The list is cleared and saved
			// before the current race and tournament references are dropped.
			this.CurrentPlayerProfile.RaceEventProfilesList.Clear();
			this.SaveTournamentProfile();
			this.CurrentTournamentProfile = null;
			this.CurrentRaceEventProfile = null;
		}

		/// <summary>
		/// Reset current playerProfile's name
		/// </summary>
		public void ResetName()
		{
			string temp = "Nitro";
			// Sets the player and every owned character to the same name in memory, without
			// saving. Requires a loaded profile.
			this.CurrentPlayerProfile.Name = temp;

			//Reset characters name
			if (this.CurrentPlayerProfile.Characters != null)
			{
				for (int i = 0; i < this.CurrentPlayerProfile.Characters.Length; i++)
				{
					this.CurrentPlayerProfile.Characters[i].Name = temp;
				}
			}
		}

		/// <summary>
		/// Restore default values to current player profile
		/// </summary>
		public void RestoreDefaultValuesCurrentPlayerProfile()
		{
			if (RepositoryPlayerProfiles != null && this.CurrentPlayerProfile != null)
			{
				// Deletes the stored profile by its id. The singletons registered at load are then
				// removed so nothing keeps using the old objects.
				RepositoryPlayerProfiles.DeleteById(CurrentPlayerProfile.Id);

			    if (currentPlayerProfile != null)
			    {
			        Quavarel.UnregisterSingleton<ICurrencyBag>();
			        Quavarel.UnregisterSingleton<IInventoryBag>();
			    }
			    // Clearing the cache makes the next CurrentPlayerProfile read call
			    // LoadCurrentPlayerProfile again.
			    CurrentPlayerProfile = null;
			}
		}


		/// <summary>
		/// Save current playerProfile in data store
		/// </summary>
		public void SaveCurrentPlayerProfile()
		{
			if (RepositoryPlayerProfiles != null)
			{
				// A false result is only logged. The in-memory profile keeps its changes either
				// way.
				if (RepositoryPlayerProfiles.Save(this.CurrentPlayerProfile))
				{
                    Quavarel.Log("Player profile saved");
				}
				else
				{
                    Quavarel.Log("Player profile not saved");
				}

			}
		}


		/// <summary>
		/// Save current playerProfile in data store
		/// </summary>
		public void SaveTournamentProfile()
		{
			// Writes the whole player profile, the same as SaveCurrentPlayerProfile. Only the log
			// text differs.
			if (RepositoryPlayerProfiles != null)
			{
				if (RepositoryPlayerProfiles.Save(this.CurrentPlayerProfile))
				{
                    Quavarel.Log("Tournament progress saved");
				}
				else
				{
                    Quavarel.Log("Tournament progress not saved");
				}
			}
		}

		public void SaveSpecialTournamentProfile(TournamentTrimProfile tournamentProfile, bool isSpecialTournament)
		{
			if(tournamentProfile != null && this.CurrentPlayerProfile != null)
			{
				if(isSpecialTournament)
				{
					// This assigns in memory only, so a later save is needed to persist it.
					this.CurrentPlayerProfile.TournamentPro = tournamentProfile;
				}
				else 
				{
					this.CurrentPlayerProfile.Tournament = tournamentProfile;
				}
			}
		}

		public void SaveAchievements(string achievementsTrim)
		{
			if(this.CurrentPlayerProfile != null)
			{
				// Replaces the stored achievements on every call. If the text deserializes to
				// anything other than AchievementsTrim, the as-cast leaves null. Nothing is saved
				// here.
				this.CurrentPlayerProfile.Achievements = fastJSON.JSON.Instance.ToObject(achievementsTrim, typeof(GlobalPlayerStats.AchievementsTrim), new fastJSON.JSONParameters()) as GlobalPlayerStats.AchievementsTrim;
			}
		}
		/// <summary>
		/// Update drawed item in player's inventory
		/// </summary>
		/// <param name="item">Item drawed</param>
		/// <param name="quantity"> Quantity of item be updated</param>
		/// <returns></returns>
		public bool UpdateItem(IItem item, int quantity)
		{
			bool itemUpdated = false;

			// Check if profile exists and item is not null
			if (this.CurrentPlayerProfile != null && item != null)
			{
				string normalizedItemType = ProfileManager.NormalizeIItemType(item);
				Quavarel.Log("Update item of type " + string.Format("{0}", normalizedItemType));

				// Execute the action depending on normalized item type
				switch (normalizedItemType)
				{
					case VEHICLE_DEFINITION_TYPE_NAME:
						itemUpdated = UpdateVehicle(item as MotorcyleBaseDefinition);
						break;
					case CHARACTER_DEFINITION_TYPE_NAME:
						itemUpdated = UpdateCharacter(item as CharacterBaseDefinition);
						break;
					case VEHICLE_PART_TYPE_NAME:
						itemUpdated = UpdateVehiclePart(item as VehiclePart);
						break;
					case CHARACTER_ACCESSORY_TYPE_NAME:
						itemUpdated = UpdateCharacterAccessory(item as CharacterPart);
						break;
					case CHARACTER_POWER_UPS_TYPE_NAME:
						itemUpdated = UpdateCharacterPowerUp(item as BasePowerUp);
						break;
				}
				itemUpdated = true;
			}
			return itemUpdated;
		}

		/// <summary>
		/// Runs synchronously: the callback, if given, is invoked before this returns. Without a
		/// profile it receives the PlayerPrefs value, which is 0 when nothing was stored.
		/// </summary>
		public void GetControlGroupAsync(System.Action<int> actionResult)
		{
			if (CurrentPlayerProfile != null)
			{
				// Copies the profile's values into PlayerPrefs through the setters before
				// reporting.
				ControlGroup = CurrentPlayerProfile.ControlGroup;
			    DebugEnable = CurrentPlayerProfile.DebugEnable;
			    if (actionResult != null)
				{
					actionResult(ControlGroup);
				}
			}
			else
			{
				if (actionResult != null)
				{
					actionResult(ControlGroup);
				}
			}
		}

		#region CHARACTER

		/// <summary>
		/// Adds the character.
		/// </summary>
		/// <returns><c>true</c>, if character was added, <c>false</c> otherwise.</returns>
		/// <param name="characterDefinition">Character definition.</param>
		protected bool AddCharacter(CharacterBaseDefinition characterDefinition)
		{
			bool characterAdded = false;
			if (characterDefinition != null)
			{
				CharacterBaseDefinition fountCharacter = GetCharacterById(characterDefinition.Id);

				if (fountCharacter == null)
				{
					// Building a List from a null array throws, so Characters must be non-null.
					// The profile receives a new array, and anything holding the old array does
					// not see the change.
					List<CharacterBaseDefinition> characters = new List<CharacterBaseDefinition>(this.CurrentPlayerProfile.Characters);
					// A newly added character takes the player's name.
					characterDefinition.Name = CurrentPlayerProfile.Name;
					characters.Add(characterDefinition);

					this.CurrentPlayerProfile.Characters = characters.ToArray();
					characterAdded = true;
				}
				else
				{
					// An id that is already owned is updated instead, and the method then returns
					// false.
					UpdateCharacter(characterDefinition);
				}
			}

			return characterAdded;
		}

		/// <summary>
		/// Adds the character accesory.
		/// </summary>
		/// <returns><c>true</c>, if character accesory was added, <c>false</c> otherwise.</returns>
		/// <param name="characterAccessory">Character accesory</param>
		protected bool AddCharacterAccessory(CharacterPart characterAccessory)
		{
			bool accesoryAdded = false;

			if (characterAccessory != null)
			{
				CharacterPart fountAccesory = this.GetCharacterAccessoryById(characterAccessory.Id);

				if (fountAccesory == null)
				{
					List<CharacterPart> characterAccessories = new List<CharacterPart>(this.CurrentPlayerProfile.CharacterAccessories);
					characterAccessories.Add(characterAccessory);

					this.CurrentPlayerProfile.CharacterAccessories = characterAccessories.ToArray();
					accesoryAdded = true;
				}
				else
				{
					UpdateCharacterAccessory(characterAccessory);
				}
			}

			return accesoryAdded;
		}

		/// <summary>
		/// Adds the character power up.
		/// </summary>
		/// <returns><c>true</c>, if power up was added, <c>false</c> otherwise.</returns>
		/// <param name="powerUp">Power up.</param>
		protected bool AddCharacterPowerUp(BasePowerUp powerUp)
		{
			bool accesoryAdded = false;

			if (powerUp != null)
			{
				List<BasePowerUp> listPowerUp = new List<BasePowerUp>(this.CurrentPlayerProfile.CharacterPowerUps);

			    // Power-ups are stored as one array entry per unit, and every entry added here is
			    // this same instance. An ItemQuantity of zero or less still adds one entry. With
			    // ItemQuantity 3 and two entries already present, the array grows from 2 to 5.
			    int quanity = (powerUp.ItemQuantity > 0) ? powerUp.ItemQuantity : 1;
				for (int i = 0; i < quanity; i++)
				{
					listPowerUp.Add(powerUp);
				}
				
                this.CurrentPlayerProfile.CharacterPowerUps = listPowerUp.ToArray();

				accesoryAdded = true;
			}


			return accesoryAdded;
		}

		/// <summary>
		/// Removes the character.
		/// </summary>
		/// <returns><c>true</c>, if character was removed, <c>false</c> otherwise.</returns>
		/// <param name="characterDefinition">Character definition.</param>
		protected bool RemoveCharacter(CharacterBaseDefinition characterDefinition)
		{
			bool characterRemoved = false;

			if (characterDefinition != null)
			{
				CharacterBaseDefinition fountCharacter = this.GetCharacterById(characterDefinition.Id);

				List<CharacterBaseDefinition> characters = new List<CharacterBaseDefinition>(this.CurrentPlayerProfile.Characters);

				if (fountCharacter != null)
				{
					// Remove fount character
					characters.Remove(fountCharacter);
				}

				// The array is rebuilt and true is returned even when no character had that id.
				this.CurrentPlayerProfile.Characters = characters.ToArray();

				characterRemoved = true;
			}

			return characterRemoved;
		}

		/// <summary>
		/// Removes the character accessory.
		/// </summary>
		/// <returns><c>true</c>, if character accessory was removed, <c>false</c> otherwise.</returns>
		/// <param name="characterAccessory">Character accessory.</param>
		protected bool RemoveCharacterAccessory(CharacterPart characterAccessory)
		{
			bool accesoryRemoved = false;

			if (characterAccessory != null)
			{
				CharacterPart fountAccesory = this.GetCharacterAccessoryById(characterAccessory.Id);

				List<CharacterPart> characterAccessories = new List<CharacterPart>(this.CurrentPlayerProfile.CharacterAccessories);

				if (fountAccesory != null)
				{
					// Remove fount accesory
					characterAccessories.Remove(fountAccesory);
				}

				this.CurrentPlayerProfile.CharacterAccessories = characterAccessories.ToArray();

				accesoryRemoved = true;
			}

			return accesoryRemoved;
		}

		/// <summary>
		/// Removes the character power up.
		/// </summary>
		/// <returns><c>true</c>, if power up was removed, <c>false</c> otherwise.</returns>
		/// <param name="powerUp">Power up.</param>
		protected bool RemoveCharacterPowerUp(BasePowerUp powerUp)
		{
			bool accesoryRemoved = false;

			if (powerUp != null)
			{
				BasePowerUp fountAccesory = this.GetPowerUpById(powerUp.Id);

				List<BasePowerUp> listPowerUp = new List<BasePowerUp>(this.CurrentPlayerProfile.CharacterPowerUps);

				// List.Remove drops only the first match, so one call takes away a single unit of
				// a stacked power-up and leaves the rest of the stack.
				if (fountAccesory != null)
				{
					// Remove fount accesory
					listPowerUp.Remove(fountAccesory);
				}

				this.CurrentPlayerProfile.CharacterPowerUps = listPowerUp.ToArray();

				accesoryRemoved = true;
			}
			return accesoryRemoved;
		}

		/// <summary>
		/// Updates the character.
		/// </summary>
		/// <returns><c>true</c>, if character was updated, <c>false</c> otherwise.</returns>
		/// <param name="characterDefinition">Character definition.</param>
		protected bool UpdateCharacter(CharacterBaseDefinition characterDefinition)
		{
			bool characterUpdated = false;

			if (characterDefinition != null)
			{
				CharacterBaseDefinition fountCharacter = this.GetCharacterById(characterDefinition.Id);

				List<CharacterBaseDefinition> characters = new List<CharacterBaseDefinition>(this.CurrentPlayerProfile.Characters);

				if (fountCharacter != null)
				{
					// Remove fount character
					characters.Remove(fountCharacter);
					// The stored accessories survive the update, and the incoming definition's
					// Accesories are replaced by them.
					characterDefinition.Accesories = fountCharacter.Accesories;
				}

				// The entry is removed and then re-added, so an updated character moves to the end
				// of the array.
				characterDefinition.Name = CurrentPlayerProfile.Name;
				// Add character with same id with new information
				characters.Add(characterDefinition);

				this.CurrentPlayerProfile.Characters = characters.ToArray();
				characterUpdated = true;
			}

			return characterUpdated;
		}

		/// <summary>
		/// Updates the character accessory.
		/// </summary>
		/// <returns><c>true</c>, if character accessory was updated, <c>false</c> otherwise.</returns>
		/// <param name="characterAccessory">Character accessory.</param>
		protected bool UpdateCharacterAccessory(CharacterPart characterAccessory)
		{
			bool accessoryUpdated = false;

			if (characterAccessory != null)
			{
				CharacterPart fountAccessory = this.GetCharacterAccessoryById(characterAccessory.Id);

				List<CharacterPart> characterAccessories = new List<CharacterPart>(this.CurrentPlayerProfile.CharacterAccessories);

				if (fountAccessory != null)
				{
					// Remove fount accessory
					characterAccessories.Remove(fountAccessory);
				}

				// Add character accessory with same id with new information
				characterAccessories.Add(characterAccessory);

				this.CurrentPlayerProfile.CharacterAccessories = characterAccessories.ToArray();

				// The owning character is found by the accessory's CharacterId, not by the
				// selected character.
				CharacterBaseDefinition fountCharacter = this.GetCharacterById(characterAccessory.CharacterId);

				if (fountCharacter != null)
				{
					// Add character accessory to equipped character
					fountCharacter.Accesories = fountCharacter.Accesories.UpdateEquippedPart(characterAccessory);
				}

				accessoryUpdated = true;
			}

			return accessoryUpdated;
		}

		/// <summary>
		/// Updates the character power up.
		/// </summary>
		/// <returns><c>true</c>, if power up was updated, <c>false</c> otherwise.</returns>
		/// <param name="powerUp">Power up.</param>
		protected bool UpdateCharacterPowerUp(BasePowerUp powerUp)
		{
			bool accessoryUpdated = false;

			if (powerUp != null)
			{
				List<BasePowerUp> listPowerUp = new List<BasePowerUp>(this.CurrentPlayerProfile.CharacterPowerUps);

				Quavarel.LogWarning("updateCharacterPowerUp");
				// Every entry with a matching id is replaced in place by the new instance, so the
				// unit count and the positions stay the same.
				for (int i = 0; i < listPowerUp.Count; i++)
				{
					if (listPowerUp[i].Id == powerUp.Id)
					{
						listPowerUp.Remove(listPowerUp[i]);
						listPowerUp.Insert(i, powerUp);
					}
				}

				this.CurrentPlayerProfile.CharacterPowerUps = listPowerUp.ToArray();

				accessoryUpdated = true;
			}

			return accessoryUpdated;
		}

		/// <summary>
		/// Determines whether character accessory is equipped.
		/// </summary>
		/// <returns><c>true</c> if this instance is character accessory equipped; otherwise, <c>false</c>.</returns>
		/// <param name="characterPart">Character part.</param>
		protected bool IsCharacterAccessoryEquipped(CharacterPart characterPart)
		{
			bool isEquipped = false;

			if (CurrentPlayerProfile != null && !string.IsNullOrEmpty(CurrentPlayerProfile.SelectedCharacterId))
			{
				// Only the selected character's accessories count, so an accessory equipped on
				// another character reports false.
				CharacterBaseDefinition fountCharacter = this.GetCharacterById(CurrentPlayerProfile.SelectedCharacterId);

				if (fountCharacter != null && fountCharacter.Accesories != null)
				{
					for (int i = 0; i < fountCharacter.Accesories.Length; i++)
					{
						isEquipped = (string.Compare(fountCharacter.Accesories[i].Id, characterPart.Id) == 0);

						if (isEquipped)
						{
							break;
						}
					}
				}
			}

			return isEquipped;
		}

		#endregion

		#region VEHICLE

		/// <summary>
		/// Adds the vehicle.
		/// </summary>
		/// <returns><c>true</c>, if vehicle was added, <c>false</c> otherwise.</returns>
		/// <param name="vehicleDefinition">Vehicle defintion.</param>
		protected bool AddVehicle(MotorcyleBaseDefinition vehicleDefinition)
		{
			bool vehicleAdded = false;

			if (vehicleDefinition != null)
			{
				MotorcyleBaseDefinition fountVehicle = this.GetVehicleById(vehicleDefinition.Id);
				

				if (fountVehicle == null)
				{
					List<MotorcyleBaseDefinition> vehicles = new List<MotorcyleBaseDefinition>(this.CurrentPlayerProfile.Vehicles);
					vehicles.Add(vehicleDefinition);

					this.CurrentPlayerProfile.Vehicles = vehicles.ToArray();
					vehicleAdded = true;
				}
				else
				{			
					UpdateVehicle(vehicleDefinition);
				}
			}

			return vehicleAdded;
		}

		/// <summary>
		/// Adds the vehicle part.
		/// </summary>
		/// <returns><c>true</c>, if vehicle part was added, <c>false</c> otherwise.</returns>
		/// <param name="vehiclePart">Vehicle part.</param>
		protected bool AddVehiclePart(VehiclePart vehiclePart)
		{
			bool partAdded = false;

			if (vehiclePart != null)
			{
				VehiclePart fountVehiclePart = this.GetVehiclePartById(vehiclePart.Id);

				if (fountVehiclePart == null)
				{
					List<VehiclePart> vehicleParts = new List<VehiclePart>(this.CurrentPlayerProfile.VehicleParts);
					vehicleParts.Add(vehiclePart);

					this.CurrentPlayerProfile.VehicleParts = vehicleParts.ToArray();
					partAdded = true;
				}
				else
				{
					UpdateVehiclePart(vehiclePart);
				}
			}

			return partAdded;
		}

		/// <summary>
		/// Determines whether vehicle part is equipped.
		/// </summary>
		/// <returns><c>true</c> if this instance is vehicle part equipped; otherwise, <c>false</c>.</returns>
		/// <param name="vehiclePart">Vehicle part.</param>
		protected bool IsVehiclePartEquipped(VehiclePart vehiclePart)
		{
			bool isEquipped = false;

			if (CurrentPlayerProfile != null && !string.IsNullOrEmpty(CurrentPlayerProfile.SelectedVehicleId))
			{
				// Only the selected vehicle's parts count.
				MotorcyleBaseDefinition fountVehicle = this.GetVehicleById(CurrentPlayerProfile.SelectedVehicleId);

				if (fountVehicle != null && fountVehicle.Parts != null)
				{
					for (int i = 0; i < fountVehicle.Parts.Length; i++)
					{
						isEquipped = (string.Compare(fountVehicle.Parts[i].Id, vehiclePart.Id) == 0);

						if (isEquipped)
						{
							break;
						}
					}
				}
			}

			return isEquipped;
		}

		/// <summary>
		/// Removes the vehicle.
		/// </summary>
		/// <returns><c>true</c>, if vehicle was removed, <c>false</c> otherwise.</returns>
		/// <param name="vehicleDefinition">Vehicle definition.</param>
		protected bool RemoveVehicle(MotorcyleBaseDefinition vehicleDefinition)
		{
			bool vehicleRemoved = false;

			if (vehicleDefinition != null)
			{
				MotorcyleBaseDefinition fountVehicle = this.GetVehicleById(vehicleDefinition.Id);

				List<MotorcyleBaseDefinition> vehicles = new List<MotorcyleBaseDefinition>(this.CurrentPlayerProfile.Vehicles);

				if (fountVehicle != null)
				{
					// Remove fount vehicle
					vehicles.Remove(fountVehicle);
				}

				// The array is rebuilt and true is returned even when no entry had that id.
				this.CurrentPlayerProfile.Vehicles = vehicles.ToArray();
				vehicleRemoved = true;
			}

			return vehicleRemoved;
		}

		/// <summary>
		/// Removes the vehicle part.
		/// </summary>
		/// <returns><c>true</c>, if vehicle part was removed, <c>false</c> otherwise.</returns>
		/// <param name="vehiclePart">Vehicle part.</param>
		protected bool RemoveVehiclePart(VehiclePart vehiclePart)
		{
			bool vehiclePartRemoved = false;

			if (vehiclePart != null)
			{
				VehiclePart fountVehiclePart = this.GetVehiclePartById(vehiclePart.Id);

				List<VehiclePart> vehicleParts = new List<VehiclePart>(this.CurrentPlayerProfile.VehicleParts);

				if (fountVehiclePart != null)
				{
					// Remove fount part
					vehicleParts.Remove(fountVehiclePart);
				}

				this.CurrentPlayerProfile.VehicleParts = vehicleParts.ToArray();
				vehiclePartRemoved = true;
			}

			return vehiclePartRemoved;
		}

		/// <summary>
		/// Updates the vehicle.
		/// </summary>
		/// <returns><c>true</c>, if vehicle was updated, <c>false</c> otherwise.</returns>
		/// <param name="vehicleDefinition">Vehicle definition.</param>
		protected bool UpdateVehicle(MotorcyleBaseDefinition vehicleDefinition)
		{
			bool vehicleUpdated = false;

			if (vehicleDefinition != null)
			{
				MotorcyleBaseDefinition fountVehicle = this.GetVehicleById(vehicleDefinition.Id);

				List<MotorcyleBaseDefinition> vehicles = new List<MotorcyleBaseDefinition>(this.CurrentPlayerProfile.Vehicles);

				if (fountVehicle != null)
				{
					// Remove fount vehicle
					vehicles.Remove(fountVehicle);
					// Keeps the stored parts and discards the incoming definition's Parts. The
					// vehicle moves to the end of the array.
					vehicleDefinition.Parts = fountVehicle.Parts;
				}

				Quavarel.Log("Update vehicle definition " +
					vehicleDefinition.Name);
				// Add vehicle with same id with new information
				vehicles.Add(vehicleDefinition);
				this.CurrentPlayerProfile.Vehicles = vehicles.ToArray();
				vehicleUpdated = true;
			}

			return vehicleUpdated;
		}

		/// <summary>
		/// Updates the vehicle part.
		/// </summary>
		/// <returns><c>true</c>, if vehicle part was updated, <c>false</c> otherwise.</returns>
		/// <param name="vehiclePart">Vehicle part.</param>
		protected bool UpdateVehiclePart(VehiclePart vehiclePart)
		{
			bool partUpdated = false;

			if (vehiclePart != null)
			{
				VehiclePart fountVehiclePart = this.GetVehiclePartById(vehiclePart.Id);

				List<VehiclePart> vehicleParts = new List<VehiclePart>(this.CurrentPlayerProfile.VehicleParts);

				if (fountVehiclePart != null)
				{
					// Remove fount part
					vehicleParts.Remove(fountVehiclePart);
				}

				// Add vehicle part with same id with new information
				vehicleParts.Add(vehiclePart);

				this.CurrentPlayerProfile.VehicleParts = vehicleParts.ToArray();

				// The owning vehicle is found by the part's VehicleId. If no such vehicle is
				// owned, only the part list changes.
				MotorcyleBaseDefinition fountVehicle = this.GetVehicleById(vehiclePart.VehicleId);

				if (fountVehicle != null)
				{
					// Add vehicle part to its vehicle
					fountVehicle.Parts = fountVehicle.Parts.UpdateEquippedPart(vehiclePart);
				}



				partUpdated = true;
			}

			return partUpdated;
		}

        #endregion VEHICLE

        public void SaveMission(string missionKey, string missionValue)
        {
            if(this.CurrentPlayerProfile != null)
            {
                var missionProfile = new MissionProfile {key = missionKey, value = missionValue};

                // An existing key has its value updated in place, and a new key is appended. If
                // keys repeat, the first match wins. This changes memory only and nothing is saved
                // here.
                if (this.CurrentPlayerProfile.MissionProfilesList.Count > 0)
                {
                    bool founded = false;
                    for (int i = 0; i < this.CurrentPlayerProfile.MissionProfilesList.Count; i++)
                    {
                        if (this.CurrentPlayerProfile.MissionProfilesList[i].key == missionKey)
                        {
                            this.CurrentPlayerProfile.MissionProfilesList[i].value = missionValue;
                            founded = true;
                            break;
                        }
                    }
                    if (!founded)
                    {
                        this.CurrentPlayerProfile.MissionProfilesList.Add(missionProfile);
                    }
                }
                else
                {
                    this.CurrentPlayerProfile.MissionProfilesList.Add(missionProfile);
                }
            }            
        }

        #endregion Methods
    }
}
