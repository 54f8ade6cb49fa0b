using System;
using System.Collections.Generic;
using System.Globalization;
using QuaraVio.Core;
using QuaraVio.NitroChimpWT.Adapters.Store;
using QuaraVio.NitroChimpWTCore.Controllers;
using QuaraVio.Store.StoreEntities;

namespace QuaraVio.NitroChimpWTCore.Model
{
    /// <summary>
    /// Maps the trimmed profile elements kept on the server (vehicle and character profiles,
    /// accessory and power-up ids, race event trims) back to game definitions. A definition is a
    /// copy of the store catalogue's one, set to the saved state (parameter levels, worn
    /// accessories, medals and best score), so the catalogue itself is never changed.
    /// </summary>
    public class PlayerProfileMapper
    {
        private ProfileManager profileManager;
        private StoreCatalogController catalogController;

        #region Properties

        public ProfileManager ProfileManager
        {
            get
            {
                // Resolved lazily and kept once found.
                if (profileManager == null && Quavarel.CanResolve<ProfileManager>())
                {
                    profileManager = Quavarel.Resolve<ProfileManager>();
                }

                return profileManager;
            }
        }

        /// <summary>
        /// The store catalogue the definitions are copied from.
        /// </summary>
        protected StoreCatalogController CatalogController
        {
            get
            {
                if (catalogController == null && Quavarel.CanResolve<StoreCatalogController>())
                {
                    catalogController = Quavarel.Resolve<StoreCatalogController>();
                }

                return catalogController;
            }
        }

        /// <summary>
        /// The elements last given to FeedProfileElements; any of them may be null.
        /// </summary>
        public VehicleProfile[] RetrievedVehicles { get; private set; }

        public CharacterProfile[] RetrievedCharacters { get; private set; }

        public string[] RetrievedAccessoryIds { get; private set; }

        public string[] RetrievedPowerupIds { get; private set; }

        public RaceEventTrimProfile[] RetrievedEventDatas { get; private set; }

        #endregion

        #region Public methods

        /// <summary>
        /// Keeps the profile elements read from the server, to be mapped to definitions.
        /// </summary>
        public void FeedProfileElements(VehicleProfile[] vehicles, CharacterProfile[] characters, string[] accessoryIds, string[] powerupIds, RaceEventTrimProfile[] eventDatas)
        {
            RetrievedVehicles = vehicles;
            RetrievedCharacters = characters;
            RetrievedAccessoryIds = accessoryIds;
            RetrievedPowerupIds = powerupIds;
            RetrievedEventDatas = eventDatas;
        }

        /// <summary>
        /// A copy of the catalogue vehicle with the profile's id, with the profile's parameter
        /// levels; null when the profile is null or the vehicle is not in the catalogue.
        /// </summary>
        public MotorcyleBaseDefinition RetrieveVehicleDefinitionFromProfile(VehicleProfile vehicleProfile)
        {
            MotorcyleBaseDefinition result = null;

            if (vehicleProfile != null)
            {
                MotorcyleBaseDefinition catalogVehicle = FindCatalogItem<MotorcyleBaseDefinition>(vehicleProfile.id, StoreCategory.Vehicle);

                if (catalogVehicle != null)
                {
                    result = fastJSON.JSON.Instance.DeepCopy(catalogVehicle) as MotorcyleBaseDefinition;
                }

                if (result != null)
                {
                    if (vehicleProfile.vehicleParameters != null && result.VehicleParameters != null)
                    {
                        for (int i = 0; i < vehicleProfile.vehicleParameters.Length; i++)
                        {
                            VehicleProfile.VehicleProfileParameter savedParameter = vehicleProfile.vehicleParameters[i];

                            if (savedParameter != null)
                            {
                                for (int j = 0; j < result.VehicleParameters.Length; j++)
                                {
                                    VehicleParameter parameter = result.VehicleParameters[j];

                                    if (parameter != null && (int)parameter.ParameterType == savedParameter.type)
                                    {
                                        parameter.ParameterLevel = savedParameter.level;
                                        break;
                                    }
                                }
                            }
                        }
                    }

                    result.RecalculateStats();
                }
                else
                {
                    Quavarel.LogWarning(string.Format("PlayerProfileMapper: vehicle {0} is not in the store catalogue", vehicleProfile.id));
                }
            }

            return result;
        }

        /// <summary>
        /// A copy of the catalogue character with the profile's id, wearing the profile's
        /// accessories (those found in the catalogue); null when the profile is null or the
        /// character is not in the catalogue.
        /// </summary>
        public CharacterBaseDefinition RetrieveCharacterDefinitionFromProfile(CharacterProfile characterProfile)
        {
            CharacterBaseDefinition result = null;

            if (characterProfile != null)
            {
                CharacterBaseDefinition catalogCharacter = FindCatalogItem<CharacterBaseDefinition>(characterProfile.id, StoreCategory.Character);

                if (catalogCharacter != null)
                {
                    result = catalogCharacter.CopyDefinition();
                }

                if (result != null)
                {
                    if (characterProfile.accesoriesId != null)
                    {
                        List<CharacterPart> accessories = new List<CharacterPart>();

                        for (int i = 0; i < characterProfile.accesoriesId.Length; i++)
                        {
                            CharacterPart accessory = RetrieveProfileAccessoryFromId(characterProfile.accesoriesId[i]);

                            if (accessory != null)
                            {
                                accessories.Add(accessory);
                            }
                        }

                        result.Accesories = accessories.ToArray();
                    }
                }
                else
                {
                    Quavarel.LogWarning(string.Format("PlayerProfileMapper: character {0} is not in the store catalogue", characterProfile.id));
                }
            }

            return result;
        }

        /// <summary>
        /// A copy of the catalogue accessory (head, body or neck gear) with the given id, or null.
        /// </summary>
        public CharacterPart RetrieveProfileAccessoryFromId(string accessoryId)
        {
            CharacterPart accessory = FindCatalogItem<CharacterPart>(accessoryId, StoreCategory.CharacterGearHead);

            if (accessory == null)
            {
                accessory = FindCatalogItem<CharacterPart>(accessoryId, StoreCategory.CharacterGearBody);
            }

            if (accessory == null)
            {
                accessory = FindCatalogItem<CharacterPart>(accessoryId, StoreCategory.CharacterGearNeck);
            }

            return accessory != null ? fastJSON.JSON.Instance.DeepCopy(accessory) as CharacterPart : null;
        }

        /// <summary>
        /// A copy of the catalogue power-up with the given id, or null.
        /// </summary>
        public BasePowerUp RetrieveProfilePowerupFromId(string powerupId)
        {
            BasePowerUp powerUp = FindCatalogItem<BasePowerUp>(powerupId, StoreCategory.PowerUps);

            return powerUp != null ? fastJSON.JSON.Instance.DeepCopy(powerUp) as BasePowerUp : null;
        }

        /// <summary>
        /// The event profile a trim describes: a tournament profile for a tournament. The cups are
        /// the medals won in order (1 bronze, 2 bronze and silver, 3 all three). A points score
        /// (score type 1) or a time score (any other type) is restored when its text reads.
        /// </summary>
        public RaceEventProfile BuildRaceEventProfile(RaceEventTrimProfile eventData)
        {
            RaceEventProfile result = null;

            if (eventData != null)
            {
                result = eventData.isTournament ? TournamentProfile.DefaultTournamentProfile() : RaceEventProfile.DefaultRaceEventProfile();
                result.EventId = eventData.eventId;
                result.HasBronceMedal = eventData.cupsWon >= 1;
                result.HasSilverMedal = eventData.cupsWon >= 2;
                result.HasGoldMedal = eventData.cupsWon >= 3;

                if (!string.IsNullOrEmpty(eventData.score))
                {
                    if (eventData.scoreType == 1)
                    {
                        float points;
                        if (float.TryParse(eventData.score, NumberStyles.Float, CultureInfo.InvariantCulture, out points))
                        {
                            result.BestScore = new EventPointsScore() { PointsScore = points };
                        }
                    }
                    else
                    {
                        DateTime time;
                        if (DateTime.TryParse(eventData.score, CultureInfo.InvariantCulture, DateTimeStyles.None, out time))
                        {
                            result.BestScore = new EventTimeScore() { ScoreTime = time };
                        }
                    }
                }
            }

            return result;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// The first item of the given type and id held by the catalogue's items of a category,
        /// locked ones included; null when the catalogue is missing or not loaded.
        /// </summary>
        private T FindCatalogItem<T>(string itemId, StoreCategory category) where T : class
        {
            T result = null;

            if (!string.IsNullOrEmpty(itemId) && CatalogController != null)
            {
                List<StoreItem> storeItems = CatalogController.RetrieveStoreItems(category, false, false);

                for (int i = 0; i < storeItems.Count && result == null; i++)
                {
                    if (storeItems[i] != null && storeItems[i].ContainedItems != null)
                    {
                        for (int j = 0; j < storeItems[i].ContainedItems.Length; j++)
                        {
                            T item = storeItems[i].ContainedItems[j] as T;

                            if (item != null && storeItems[i].ContainedItems[j].Id == itemId)
                            {
                                result = item;
                                break;
                            }
                        }
                    }
                }
            }

            return result;
        }

        #endregion
    }
}
