using System.IO;
using QuaraVio.NitroChimpWT.Adapters.Store;
using UnityEngine;

namespace QuaraVio.NitroChimpWTCore.Utils.SerializedData
{
    /// <summary>
    /// Where each game data file is read from. Every data set has three sources, tried by the XML
    /// containers in this order:
    /// - the default copy shipped with the game, a Resources path under DEFAULT_DATA_FOLDER;
    /// - the copy cached on the device by the last download, a file under the persistent data
    ///   path (the "cache" form of each getter);
    /// - the copy on the data server, under DataServerUrl. While the device is offline this getter
    ///   gives the cached file instead, so nothing is downloaded.
    /// </summary>
    public static class SerializedDataManager
    {
        /// <summary>
        /// Resources folder of the default data files.
        /// </summary>
        public const string DEFAULT_DATA_FOLDER = "BalanceData";

        /// <summary>
        /// Folder of the cached data files, under the persistent data path.
        /// </summary>
        public const string CACHE_DATA_FOLDER = "BalanceData";

        public const string XP_REWARDS_FILE = "XP_Rewards";
        public const string EVENTS_DATA_FILE = "Events_Data";
        public const string DAILY_REWARDS_FILE = "Daily_Rewards";
        public const string COIN_REWARDS_FILE = "Coin_Rewards";
        public const string GATCHA_TABLE_FILE = "Gatcha_Table";
        public const string GATCHA_PROBABILITY_FILE = "Gatcha_Probability.txt";
        public const string QUALITY_DEFINITIONS_FILE = "Quality_Definitions";
        public const string AI_PROFILES_FILE = "Ai_Profiles";
        public const string TOURNAMENTS_DATA_FILE = "Tournaments_Data";
        public const string VEHICLE_ITEMS_FILE = "Vehicle_Items";
        public const string CHARACTER_ITEMS_FILE = "Character_Items";
        public const string ACCESSORY_ITEMS_FILE = "Accessory_Items";
        public const string POWERUP_ITEMS_FILE = "Powerup_Items";
        public const string IAP_ITEMS_FILE = "IAP_Items";

        private const string DATA_FILE_EXTENSION = ".xml";

        private static string dataServerUrl = "https://storage.example/files/BalanceData/";

        #region Properties

        /// <summary>
        /// Address of the folder of the data files on the server; a setting may point it at this
        /// machine (a file:// folder).
        /// </summary>
        public static string DataServerUrl
        {
            get
            {
                return dataServerUrl;
            }
            set
            {
                // Kept with a closing slash so file names can be appended.
                dataServerUrl = string.IsNullOrEmpty(value) || value.EndsWith("/") ? value : value + "/";
            }
        }

        /// <summary>
        /// True in a debug build.
        /// </summary>
        public static bool DebugEnabled
        {
            get
            {
                return Debug.isDebugBuild;
            }
        }

        #endregion

        #region Store categories

        /// <summary>
        /// The server address of the category's data file, or with getCachePath its cached file.
        /// Offline mode will return the data cached in the device. Categories without a data file
        /// give an empty string.
        /// </summary>
        public static string GetCategoryDataUrl(StoreCategory category, bool getCachePath = false)
        {
            string fileName = GetCategoryFileName(category);
            return string.IsNullOrEmpty(fileName) ? string.Empty : GetDataUrl(fileName, getCachePath);
        }

        /// <summary>
        /// The default data of the category, as a Resources path; empty for categories without a
        /// data file.
        /// </summary>
        public static string GetDefaultDataUrl(StoreCategory category)
        {
            string fileName = GetCategoryFileName(category);
            return string.IsNullOrEmpty(fileName) ? string.Empty : GetDefaultUrl(fileName);
        }

        #endregion

        #region Balance data

        public static string GetDefaultXPRewardsDataUrl()
        {
            return GetDefaultUrl(XP_REWARDS_FILE);
        }

        public static string GetXPRewardDataUrl(bool getCachePath = false)
        {
            return GetDataUrl(XP_REWARDS_FILE, getCachePath);
        }

        public static string GetDefaultEventsDataUrl()
        {
            return GetDefaultUrl(EVENTS_DATA_FILE);
        }

        public static string GetEventDataUrl(bool getCachePath = false)
        {
            return GetDataUrl(EVENTS_DATA_FILE, getCachePath);
        }

        public static string GetDefaultDailyDataUrl()
        {
            return GetDefaultUrl(DAILY_REWARDS_FILE);
        }

        public static string GetDailyRewardDataUrl(bool getCachePath = false)
        {
            return GetDataUrl(DAILY_REWARDS_FILE, getCachePath);
        }

        public static string GetDefaultCoinRewardsDataUrl()
        {
            return GetDefaultUrl(COIN_REWARDS_FILE);
        }

        public static string GetCoinRewardsDataUrl(bool getCachePath = false)
        {
            return GetDataUrl(COIN_REWARDS_FILE, getCachePath);
        }

        public static string GetDefaultGatchaDataUrl()
        {
            return GetDefaultUrl(GATCHA_TABLE_FILE);
        }

        public static string GetGatchaDataUrl(bool getCachePath = false)
        {
            return GetDataUrl(GATCHA_TABLE_FILE, getCachePath);
        }

        /// <summary>
        /// Server address of the text file that holds the probability of the ads surprise box.
        /// </summary>
        public static string GetGatchaProbabilityDownloadPath()
        {
            return DataServerUrl + GATCHA_PROBABILITY_FILE;
        }

        public static string GetDefaultQualitySettingsDataUrl()
        {
            return GetDefaultUrl(QUALITY_DEFINITIONS_FILE);
        }

        public static string GetQualityDataUrl(bool getCachePath = false)
        {
            return GetDataUrl(QUALITY_DEFINITIONS_FILE, getCachePath);
        }

        public static string GetDefaultAiProfileDataUrl()
        {
            return GetDefaultUrl(AI_PROFILES_FILE);
        }

        public static string GetAiProfileDataUrl(bool getCachePath = false)
        {
            return GetDataUrl(AI_PROFILES_FILE, getCachePath);
        }

        public static string GetDefaultTournamentsDataUrl()
        {
            return GetDefaultUrl(TOURNAMENTS_DATA_FILE);
        }

        public static string GetTournamentsDataUrl(bool getCachePath = false)
        {
            return GetDataUrl(TOURNAMENTS_DATA_FILE, getCachePath);
        }

        #endregion

        #region Private methods

        private static string GetCategoryFileName(StoreCategory category)
        {
            string fileName = string.Empty;

            switch (category)
            {
                case StoreCategory.Vehicle:
                    fileName = VEHICLE_ITEMS_FILE;
                    break;
                case StoreCategory.Character:
                    fileName = CHARACTER_ITEMS_FILE;
                    break;
                case StoreCategory.CharacterGearHead:
                case StoreCategory.CharacterGearBody:
                case StoreCategory.CharacterGearNeck:
                    fileName = ACCESSORY_ITEMS_FILE;
                    break;
                case StoreCategory.PowerUps:
                    fileName = POWERUP_ITEMS_FILE;
                    break;
                case StoreCategory.InAppPurchase:
                    fileName = IAP_ITEMS_FILE;
                    break;
            }

            return fileName;
        }

        private static string GetDefaultUrl(string fileName)
        {
            return string.Format("{0}/{1}", DEFAULT_DATA_FOLDER, fileName);
        }

        private static string GetCachePath(string fileName)
        {
            return Path.Combine(Application.persistentDataPath, CACHE_DATA_FOLDER, fileName + DATA_FILE_EXTENSION);
        }

        private static string GetDataUrl(string fileName, bool getCachePath)
        {
            if (getCachePath || Application.internetReachability == NetworkReachability.NotReachable)
            {
                return GetCachePath(fileName);
            }

            return DataServerUrl + fileName + DATA_FILE_EXTENSION;
        }

        #endregion
    }
}
