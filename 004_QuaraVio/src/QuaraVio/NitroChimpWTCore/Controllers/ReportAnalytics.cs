/*
 * Keeps the text of analytics event names, parameter keys and a few fixed parameter values as
 * public constants, along with enums that list allowed values for several of those parameters.
 * Extension methods sort raw integers, percentages and minute/second times into coarse labels such
 * as "6-10" or "2m:31s - 2m:35s", so a reported value lands in a small fixed set of strings. Two
 * lookups build report fields from game state: one finds an event's UnlockOrder in the loaded
 * event balance data, and one names the running device as an Android tablet or phone. The class
 * has no fields that change, so nothing here must be called in any particular order.
 */
using UnityEngine;
using QuaraVio.Core;
using QuaraVio.DynamicAudio;
using QuaraVio.NitroChimpWT.XMLUtils.XMLDeserializables;

namespace QuaraVio.NitroChimpWTCore.Controllers
{
    /// <summary>
    /// Declared static so the Range* methods below can be extension methods, because C# only allows
    /// extension methods in a non-generic static class.
    /// </summary>
    public static class ReportAnalytics
    {
        #region EventString

        //
        // ANALYTICS EVENT CODES
        //

        //data reporting
        public const string EVENT_CONTROL_DATA = "Run control data";
        /// <summary>
        /// The constants from here down to EVENT_BUMPS name events as readable phrases with spaces
        /// and capitals, unlike the lowercase underscore names further down. Because they are
        /// const, each caller compiles the text into itself, so a changed value only takes effect
        /// in code compiled against it.
        /// </summary>
        public const string EVENT_ITEM_BUY = "Purchased item";
        public const string EVENT_AI_REPORTS = "AI reports";
        public const string EVENT_USER_ABORT_RACE = "User aborted race";
        public const string EVENT_DEATH_DETAILS = "Death details";
        public const string EVENT_SINGLE_DEATH_DETAIL = "Single death detail";
        /// <summary>
        /// The trailing full stop is part of the event name, so anything that filters reports by
        /// this name must include it.
        /// </summary>
        public const string EVENT_DEATH_REPORTS = "Deaths at Race End.";
        public const string EVENT_RACE_CRASH_DISTANCE = "Dist. before crash";
        public const string EVENT_RACE_END_RESULTS = "Race End result";
        public const string EVENT_RACE_START_DATA = "Race start data";
        public const string EVENT_CONSUMABLE_USED = "Consumable used";
        public const string EVENT_PICKUP_USED = "Pickup used";
        public const string EVENT_VEHICLE_STUCK_CRASH = "Vehicle stuck crash";
        public const string EVENT_SINGLE_PICKUP_GIVEN = "Single Pickup given";
        public const string EVENT_PICKUPS_GIVEN = "Pickups given";
        public const string EVENT_BOOSTING_TIME = "Boosting time";
        public const string EVENT_MAXSPEED_TIME = "Max Speed time";
        public const string EVENT_STUNT_REPORT = "Single stunt report";
        public const string EVENT_STUNTS_RACE = "Stunts x race";
        public const string EVENT_TIME_CHEAT_ALERT = "Time cheat alert";
        public const string EVENT_TIME_TO_USE_POWER = "Time to use power";
        public const string EVENT_COMBO_COMPLETED = "Stunts combos";
        public const string EVENT_OVERTAKES = "Overtakes";
        public const string EVENT_BUMPS = "Bumps";
        
        //start - NEW EVENT STRINGS
        public const string EVENT_NEW_LOADSCREEN = "screen_load_main";
        /// <summary>
        /// The lowercase underscore names begin here, and their prefixes group them by where they
        /// fire: screen_, menu_, garage_, gameplay_ and so on.
        /// </summary>
        public const string EVENT_NEW_DOWNLOAD_START = "loading_download_start";
        public const string EVENT_NEW_DOWNLOAD_FINISH = "loading_download_end";
        
        //menus
        public const string EVENT_NEW_SCREEN_MAP = "screen_map";
        public const string EVENT_NEW_SCREEN_STORE = "screen_store";
        public const string EVENT_NEW_SCREEN_RACEINTRO = "screen_gameplay";
        public const string EVENT_NEW_DAILY_WALLET = "daily_wallet_size";
        public const string EVENT_NEW_MAP_TOUCHPOINT = "map_waypoint";
        /// <summary>
        /// Identifiers ending in _PARAM_NAME hold parameter keys rather than event names, and those
        /// ending in _PARAM_VAL hold parameter values. Their text ("WaypointID" here) is what
        /// reports show, not the identifier.
        /// </summary>
        public const string EVENT_NEW_MAP_TOUCHPOINT_PARAM_NAME = "WaypointID";

        public const string EVENT_NEW_MENU_MAP_FB_LOGIN = "menu_map_facebook_login";
        public const string EVENT_NEW_FB_SUCCESS_LOGIN = "facebook_login_success";
        public const string EVENT_NEW_FB_FAIL_LOGIN = "facebook_login_fail";
        public const string EVENT_NEW_MENU_MAP_HELP = "menu_map_help";
        public const string EVENT_NEW_MENU_MAP_GARAGE = "menu_map_garage";
        public const string EVENT_NEW_MENU_MAP_SETTINGS = "menu_map_settings";
        public const string EVENT_NEW_MENU_MAP_OK = "menu_map_ok";
        public const string EVENT_NEW_MENU_ADD_RESOURCES = "menu_map_add_currency";
        public const string EVENT_NEW_MENU_MAP_ACHIEVEVEMENTS = "menu_map_achievements";
        public const string EVENT_NEW_MENU_MAP_TOURNAMENTS = "menu_map_tournaments";

        //settings
        public const string EVENT_NEW_MENU_SETTINGS_BGM = "menu_settings_music";
        public const string EVENT_NEW_MENU_SETTINGS_SFX = "menu_settings_sounds";
        public const string EVENT_NEW_MENU_SETTINGS_FB_LOGIN = "menu_settings_facebook_login";
        public const string EVENT_NEW_MENU_SETTINGS_LANG = "menu_settings_language";
        public const string EVENT_NEW_MENU_SETTINGS_SUPPORT = "menu_settings_support";
        public const string EVENT_NEW_MENU_SETTINGS_ABOUT = "menu_settings_about";

        //store
        public const string EVENT_NEW_MENU_STORE_BUY_SPD = "menu_garage_speed_buy";
        public const string EVENT_NEW_MENU_STORE_BUY_ACC = "menu_garage_acceleration_buy";
        public const string EVENT_NEW_MENU_STORE_BUY_HANDL = "menu_garage_steering_buy";
        public const string EVENT_NEW_MENU_STORE_BUY_TURBO = "menu_garage_turbo_buy";
        public const string EVENT_NEW_MENU_STORE_BIKES = "menu_garage_bikes";
        public const string EVENT_NEW_MENU_STORE_CHARACTERS = "menu_garage_characters";
        /// <summary>
        /// These two names cover the confirm and back choices on the not-enough-money prompt, which
        /// is why their values start with menu_notenoughmoney rather than menu_garage.
        /// </summary>
        public const string EVENT_NEW_MENU_STORE_PURCHASECURRENCY_CONFIRM = "menu_notenoughmoney_confirm";
        public const string EVENT_NEW_MENU_STORE_PURCHASECURRENCY_BACK = "menu_notenoughmoney_back";

        //garage
        public const string EVENT_NEW_GARAGE_CONSUMS_BUY = "garage_consumable_buy";
        public const string EVENT_NEW_GARAGE_BIKES_EQUIP = "garage_bikes_equip";
        public const string EVENT_NEW_GARAGE_BIKES_BUY = "garage_bikes_buy";
        public const string EVENT_NEW_GARAGE_CHARACTER_EQUIP = "garage_characters_equip";
        public const string EVENT_NEW_GARAGE_CHARACTER_BUY = "garage_characters_buy";
        public const string EVENT_NEW_GARAGE_SUITS_EQUIP = "garage_suits_equip";
        public const string EVENT_NEW_GARAGE_SUITS_BUY = "garage_suits_buy";
        public const string EVENT_NEW_GARAGE_ACCS_EQUIP = "garage_accessory_equip";
        public const string EVENT_NEW_GARAGE_ACCS_BUY = "garage_accessory_buy";
        public const string EVENT_NEW_GARAGE_HELMS_BUY = "garage_helmets_buy";
        public const string EVENT_NEW_GARAGE_HELMS_EQUIP = "garage_helmets_equip";
        /// <summary>
        /// The four *_SECT identifiers say STORE, but their values report garage tab names
        /// (menu_garage_tab_...), and the value is what reports see.
        /// </summary>
        public const string EVENT_NEW_MENU_STORE_CHARACTERS_SECT = "menu_garage_tab_character";
        public const string EVENT_NEW_MENU_STORE_ACCS_SECT = "menu_garage_tab_accessory";
        public const string EVENT_NEW_MENU_STORE_HELM_SECT = "menu_garage_tab_helmets";
        public const string EVENT_NEW_MENU_STORE_SUITS_SECT = "menu_garage_tab_suits";

        //login/logout
        public const string EVENT_NEW_MENU_GAMECENTER_LOGGED_IN = "gamecenter_logged_in";
        public const string EVENT_NEW_MENU_PLAYGAMES_LOGGED_IN = "playgames_logged_in";
        public const string EVENT_NEW_MENU_GAMECIRCLE_LOGGED_IN = "gamecircle_logged_in";

        //events
        public const string EVENT_NEW_MENU_EVENT_SELECT  = "menu_event_select";
        public const string EVENT_NEW_MENU_EVENT_CONFIRM = "menu_event_confirm";
        public const string EVENT_NEW_MENU_LOAD_RACE = "menu_event_race";
        public const string EVENT_NEW_MENU_EVENT_SELECT_EVENT_PARAM_NAME = "EventID";

        //in screen purchases
        public const string EVENT_NEW_MENU_GARAGE_TAB_IAP = "menu_garage_tab_iap";
        public const string EVENT_NEW_MENU_GARAGE_TAB_CONSUMS  = "menu_garage_tab_consumables";
        public const string EVENT_NEW_MENU_GARAGE_IAP_BUY = "menu_garage_iap_buy";
        /// <summary>
        /// The value differs from EVENT_NEW_MENU_GARAGE_IAP_BUY only by the missing menu_ prefix,
        /// so the two are reported as separate events.
        /// </summary>
        public const string EVENT_NEW_MENU_IAP_BUY = "garage_iap_buy";
        public const string EVENT_NEW_MENU_GARAGE_CONSUM_BUY = "garage_consumable_buy";
        public const string EVENT_NEW_MENU_FASTDELIVERY_BUY = "garage_any_fastdelivery";

        //race/skip screen
        public const string EVENT_NEW_MENU_PRERACE_SKIP = "menu_prerace_skip";
        
        /// <summary>
        /// In the store keys on the next lines, the soft currency is labelled Cash and the hard one
        /// Coins. In the gameplay keys after them, Coins is the soft currency and Gems the hard
        /// one. Compare the key text, not the word in the identifier, when reading reports.
        /// </summary>
        public const string EVENT_NEW_MENU_STORE_BUY_ITEMID_PARAM_NAME = "ItemID";
        public const string EVENT_NEW_MENU_STORE_BUY_CURRENCY_PREV_SOFT_PARAM_NAME = "CashBeforeBuy";
        public const string EVENT_NEW_MENU_STORE_BUY_CURRENCY_PREV_HARD_PARAM_NAME = "CoinsBeforeBuy";
        public const string EVENT_NEW_GAMEPLAY_START_CURRENCY_SOFT_PARAM_NAME = "CoinsAtRaceStart";
        public const string EVENT_NEW_GAMEPLAY_START_CURRENCY_HARD_PARAM_NAME = "GemsAtRaceStart";
        public const string EVENT_NEW_GAMEPLAY_LEVELUP_CURRENCY_SOFT_PARAM_NAME = "CoinsBeforeLevelUp";
        public const string EVENT_NEW_GAMEPLAY_LEVELUP_CURRENCY_HARD_PARAM_NAME = "GemsBeforeLevelUp";
        public const string EVENT_NEW_MENU_STORE_BUY_IAP_PARAM_NAME = "IAP_ID";

        //gameplay
        public const string EVENT_NEW_GAMEPLAY_START_CHARACTER = "gameplay_start_character";
        public const string EVENT_NEW_GAMEPLAY_START_CONSUMABLE = "gameplay_start_consumable";
        public const string EVENT_NEW_GAMEPLAY_START_BIKE = "gameplay_start_motorcycle";
        public const string EVENT_NEW_GAMEPLAY_START_SUIT = "gameplay_start_suit";
        public const string EVENT_NEW_GAMEPLAY_START_HELM = "gameplay_start_helmet";
        public const string EVENT_NEW_GAMEPLAY_START_ACCS = "gameplay_start_accsessory";
        /// <summary>
        /// The wallet event takes the currency keys above, and the boost event below takes the
        /// BoostTiming key and its four values.
        /// </summary>
        public const string EVENT_NEW_GAMEPLAY_START_RESOURCES =  "gameplay_start_wallet";
        public const string EVENT_NEW_GAMEPLAY_START_BOOST =  "gameplay_start_boost";
        public const string EVENT_NEW_GAMEPLAY_RACE_PICKUP_ITEM = "gameplay_race_pickup_itembox";
        public const string EVENT_NEW_GAMEPLAY_RACE_PICKUP_BOOST = "gameplay_race_pickup_boost";
        public const string EVENT_NEW_GAMEPLAY_RACE_MANUAL_BOOST = "gameplay_race_manual_boost";
        public const string EVENT_NEW_GAMEPLAY_RACE_ITEM_USE = "gameplay_race_item_use";
        public const string EVENT_NEW_GAMEPLAY_RACE_CRASH = "gameplay_race_crash";
        public const string EVENT_NEW_GAMEPLAY_RACE_KILL = "gameplay_race_kill";
        public const string EVENT_NEW_GAMEPLAY_RACE_TRICK = "gameplay_race_trick";
        public const string EVENT_NEW_GAMEPLAY_END = "gameplay_end";
        public const string EVENT_NEW_GAMEPLAY_TOURNAMENT_END = "gameplay_tournament_end";
        public const string EVENT_NEW_GAMEPLAY_END_RANK = "gameplay_end_rank";
        public const string EVENT_NEW_GAMEPLAY_END_TIME = "gameplay_end_time";
        public const string EVENT_NEW_GAMEPLAY_END_STUNTSCORE = "gameplay_end_stunt_score";
        public const string EVENT_NEW_GAMEPLAY_LEVELUP = "gameplay_levelup";
        public const string EVENT_NEW_GAMEPLAY_UNLOCK = "gameplay_unlock";

        //pausing menu
        public const string EVENT_NEW_MENU_GAMEPLAY_PAUSE = "menu_gameplay_pause";
        public const string EVENT_NEW_MENU_RECAP_REPLAY = "menu_recap_replay";
        public const string EVENT_NEW_MENU_PAUSE_RESTART = "menu_pause_restart";
        public const string EVENT_NEW_MENU_PAUSE_QUIT = "menu_pause_quit";

        //event arguments
        public const string EVENT_NEW_RACE_PLAYER_POSITION_PARAM_NAME = "PlayerPosition";
        public const string EVENT_NEW_MENU_PLAYER_SCORE_PARAM_NAME = "PlayerScore";
        public const string EVENT_NEW_MENU_PLAYER_RACETIME_PARAM_NAME = "RaceTime";
        public const string EVENT_NEW_MENU_PLAYER_LEVEL_PARAM_NAME = "ReachedLevel";
        /// <summary>
        /// Bump and Jump are values, not keys. They share one parameter slot to tell the two kinds
        /// of action apart.
        /// </summary>
        public const string EVENT_NEW_MENU_PLAYER_BUMP_PARAM_VAL = "Bump";
        public const string EVENT_NEW_MENU_PLAYER_JUMP_PARAM_VAL = "Jump";

        public const string EVENT_NEW_GAMEPLAY_BIKEPARAM_SPD_PARAM_NAME = "SpeedLv";
        public const string EVENT_NEW_GAMEPLAY_BIKEPARAM_ACC_PARAM_NAME = "AccelerationLv";
        public const string EVENT_NEW_GAMEPLAY_BIKEPARAM_STEER_PARAM_NAME = "SteeringLv";
        public const string EVENT_NEW_GAMEPLAY_BIKEPARAM_TURBO_PARAM_NAME = "TurboLv";

        /// <summary>
        /// BoostTiming is the key, and the four constants after it are the only values declared for
        /// it: Perfect, Early, Late and "Not Used" (which contains a space).
        /// </summary>
        public const string EVENT_NEW_GAMEPLAY_STARTBOOST_PARAM_NAME = "BoostTiming";
        public const string EVENT_NEW_GAMEPLAY_STARTBOOST_PERFECT_PARAM_VAL = "Perfect";
        public const string EVENT_NEW_GAMEPLAY_STARTBOOST_EARLY_PARAM_VAL = "Early";
        public const string EVENT_NEW_GAMEPLAY_STARTBOOST_LATE_PARAM_VAL = "Late";
        public const string EVENT_NEW_GAMEPLAY_STARTBOOST_NOTUSED_PARAM_VAL = "Not Used";
        public const string EVENT_NEW_FASTDELIVERY_TIMETODELIVER_PARAM_NAME = "TimeToDeliver";

        //gameplay tricks
        public const string EVENT_NEW_GAMEPLAY_TRICKCOMBO_PARAM_NAME = "Combo";
        public const string EVENT_NEW_GAMEPLAY_TRICKCOMBOCOUNT_PARAM_NAME = "TrickCount";

        //enrollment questions
        public const string EVENT_MENTOR_STUDENT_SHOW_UI = "ShowMentorStudentUI";
        public const string EVENT_MENTOR_STUDENT_ENROLLED = "Enrolled";
        public const string EVENT_MENTOR_STUDENT_BECOME_STUDENT = "BecomeStudent";
        public const string EVENT_MENTOR_STUDENT_BECOME_MENTOR = "BecomeMentor";
        public const string EVENT_MENTOR_STUDENT_SEND_GIFT = "SendGift";
        public const string EVENT_MENTOR_STUDENT_SEND_GIFT_PARAM_NAME = "Type";
        public const string EVENT_MENTOR_STUDENT_COLLECT_GIFT = "CollectGift";
        public const string EVENT_MENTOR_STUDENT_DECLINE_USER = "DeclinedUser";
        public const string EVENT_MENTOR_STUDENT_DECLINE_USER_PARAM_NAME = "Role";
        public const string EVENT_MENTOR_STUDENT_USER_GRADUATED = "GraduatedFromStudent";
        public const string EVENT_MENTOR_STUDENT_USERS_STUDENT_GRADUATED = "StudentGraduated";

        //garage achievment
        public const string EVENT_ACHIEVEMENT_COMPLETE = "achievement_completed";
        /// <summary>
        /// Both achievement keys are lowercase single words, "level" and "achievement", unlike the
        /// capitalised keys elsewhere.
        /// </summary>
        public const string EVENT_ACHIEVEMENT_COMPLETE_LV_PARAM_NAME = "level";
        public const string EVENT_ACHIEVEMENT_COMPLETE_ID_PARAM_NAME = "achievement";
        public const string EVENT_ACHIEVEMENT_COLLECTED  = "acheivement_collected";

        //tournaments
        public const string EVENT_TOURNAMENTS_CARD_SELECTED = "tournaments_card_selected";
        public const string EVENT_TOURNAMENTS_RACE_SELECTED = "tournaments_race_selected";
        public const string EVENT_TOURNAMENTS_FINISHED = "tournaments_finish";
        public const string EVENT_TOURNAMENTS_QUIT = "tournaments_quit";
        public const string EVENT_TOURNAMENTS_GATCHA_REWARD = "tournaments_gatcha_reward";

        //ads
        public const string EVENT_ADS_GATCHA_REWARD = "ads_gatcha_reward";
        /// <summary>
        /// Type, ID and Quantity together describe one gacha reward from an ad. Quantity is the
        /// count of the item named by Type and ID.
        /// </summary>
        public const string EVENTS_ADS_GATCHA_TYPE_PARAM_NAME = "Type";
        public const string EVENTS_ADS_GATCHA_ID_PARAM_NAME = "ID";
        public const string EVENTS_ADS_GATCHA_QUANTITY_PARAM_NAME = "Quantity";

        //snapshot
        public const string EVENTS_SNAPSHOT_ENTERED = "snapshot_enter";
        public const string EVENTS_SNAPSHOT_SHOT = "snapshot_take";
        public const string EVENTS_SNAPSHOT_SHARE = "snapshot_share";

        // promo
        public const string EVENTS_PROMO_ENTERED = "promo_enter";
        public const string EVENTS_PROMO_FACEBOOK = "promo_facebook";
        public const string EVENTS_PROMO_TWITTER = "promo_twitter";
        public const string EVENTS_PROMO_RATE = "promo_rate";

        //new powers
        public const string EVENT_NEW_PASSIVE_POWER = "passive_power_activated";
        public const string EVENT_NEW_CONSUMABLE_POWER = "active_power_activated";
        public const string EVENT_NEW_CONSUMABLE_AD = "active_power_ad";
        public const string EVENT_NEW_CONSUMABLE_AD_PARAM_NAME = "Type";

        //bike upgrade men
        public const string EVENT_NEW_BIKEUPGRADE_MENU = "menu_bikeupgrade";

        /// <summary>
        /// This event name sits with the gameplay_end family but is declared after the menu groups.
        /// Its value, not its place in the file, is what reports use.
        /// </summary>
        public const string EVENT_NEW_RACE_END_MANUAL_BOOST_COUNT = "gameplay_end_boost_count";
        //end - NEW EVENT STRINGS

        //DDNA events
        public const string EVENT_DDNA_ADS_FREQ_SET = "adsFreqSet";
        /// <summary>
        /// Has the same value as EVENT_DDNA_AF_ATTRIBUTION further down, so either identifier sends
        /// the identical event name.
        /// </summary>
        public const string EVENT_DDNA_APPSFLYER_ATTRIBUTION = "appsFlyerAttribution";
        public const string EVENT_DDNA_CLIENT_DEVICE = "clientDevice";
        public const string EVENT_DDNA_GAME_STARTED = "gameStarted";
        public const string EVENT_DDNA_INTERSTITIAL_AD_SHOWN = "interstitialAdShown";
        public const string EVENT_DDNA_LEVEL_UP = "levelUp";
        /// <summary>
        /// The race identifiers map to mission-named events: finished sends missionCompleted,
        /// aborted sends missionFailed and started sends missionStarted.
        /// </summary>
        public const string EVENT_DDNA_RACE_FINISHED = "missionCompleted";
        public const string EVENT_DDNA_RACE_ABORTED  = "missionFailed";
        public const string EVENT_DDNA_RACE_STARTED = "missionStarted";
        public const string EVENT_DDNA_NEW_PLAYER = "newPlayer";
        public const string EVENT_DDNA_NOTIFICATION_OPENED = "notificationOpened";
        public const string EVENT_DDNA_ITEM_PREVIEW = "productViewed";
        public const string EVENT_DDNA_RATE_US = "rateUs";
        public const string EVENT_DDNA_SHARE = "share";
        public const string EVENT_DDNA_ITEM_PURCHASE = "transaction";
        public const string EVENT_DDNA_ADS_REWARD = "videoRewardAwarded";
        public const string EVENT_DDNA_AF_ATTRIBUTION = "appsFlyerAttribution";
        public const string EVENT_DDNA_SOCIAL_CONNECT = "socialConnect";
        public const string EVENT_DDNA_SOCIAL_REWARD = "socialReward";

        //mandatory
        public const string PARAM_DDNA_ADS_COOLDOWN = "adsCooldown";
        public const string PARAM_DDNA_ADS_FREQUENCY = "adsFrequency";
        public const string PARAM_DDNA_LIFE_RENEWAL_TIME = "defaultLifeRenewalTime";
        public const string PARAM_DDNA_REWARDED_VIDEO_COOLDOWN = "rewardedVideoCooldown";
        public const string PARAM_DDNA_REWARDED_VIDEO_FREQUENCY = "rewardedVideoFrequency";
        public const string PARAM_DDNA_USER_LEVEL = "userLevel";
        public const string PARAM_DDNA_USER_SCORE = "userScore";
        public const string PARAM_DDNA_USER_EXPERIENCE = "userXP";

        //mandatory client device
        public const string PARAM_DDNA_CLIENT_VERSION = "clientVersion";
        public const string PARAM_DDNA_CLIENT_DEVICE_TYPE = "deviceType";
        public const string PARAM_DDNA_CLIENT_OS = "operatingSystem";
        public const string PARAM_DDNA_CLIENT_OS_VER = "operatingSystemVersion";
        public const string PARAM_DDNA_CLIENT_PLATFORM = "platform";

        //mandatory level up
        public const string PARAM_DDNA_LEVEL_UP_ID = "levelUpID";
        public const string PARAM_DDNA_LEVEL_UP_NAME = "levelUpName";

        //mandatory reward (level up)
        public const string PARAM_DDNA_REWARD = "reward";
        public const string PARAM_DDNA_REWARD_NAME = "rewardName";
        public const string PARAM_DDNA_REWARD_PRODUCTS = "rewardProducts";
        public const string PARAM_DDNA_REWARD_ITEM_COLLECTION = "items";
        public const string PARAM_DDNA_REWARD_ITEM = "item";
        public const string PARAM_DDNA_REWARD_ITEM_AMOUNT = "itemAmount";
        public const string PARAM_DDNA_REWARD_ITEM_NAME = "itemName";
        public const string PARAM_DDNA_REWARD_ITEM_TYPE = "itemType";
        public const string PARAM_DDNA_REAL_CURRENCY = "realCurrency";
        public const string PARAM_DDNA_REAL_CURRENCY_AMNT = "realCurrencyAmount";
        public const string PARAM_DDNA_REAL_CURRENCY_TYPE = "realCurrencyType";
        public const string PARAM_DDNA_VIRTUAL_CURRENCY_COLLECTION = "virtualCurrencies";
        public const string PARAM_DDNA_VIRTUAL_CURRENCY = "virtualCurrency";
        public const string PARAM_DDNA_VIRTUAL_CURRENCY_AMNT = "virtualCurrencyAmount";
        public const string PARAM_DDNA_VIRTUAL_CURRENCY_NAME = "virtualCurrencyName";
        public const string PARAM_DDNA_VIRTUAL_CURRENCY_TYPE = "virtualCurrencyType";

        //mandatory where applicable
        public const string PARAM_DDNA_CUPS_ACHIEVED = "cupsAchieved";
        public const string PARAM_DDNA_IS_TUTORIAL = "isTutorial";

        //mandatory
        public const string PARAM_DDNA_EVENT_ID = "missionID";
        public const string PARAM_DDNA_MISSION_NAME = "missionName";
        public const string PARAM_DDNA_THUMB_MISSION_ID = "thumbMissionID";

        //mandatory notification
        public const string PARAM_DDNA_NOTIFICATION_ID = "notificationID";
        public const string PARAM_DDNA_NOTIFICATION_NAME = "notificationName";
        public const string PARAM_DDNA_NOTIFICATION_LAUNCH = "notificationLaunch";

        //mandatory product view
        public const string PARAM_DDNA_THUMB_IAP_ID = "thumbIAPid";
        public const string PARAM_DDNA_VIEWED_PRODUCT_ID = "viewedProductID";
        public const string PARAM_DDNA_VIEWED_PRODUCT_NAME = "viewedProductName";

        //mandatory IAP/sale
        public const string PARAM_DDNA_PRODUCT_RECEIVED = "productsReceived";
        public const string PARAM_DDNA_PRODUCT_SPENT = "productsSpent";
        /// <summary>
        /// Keys for a store receipt and its signature sit next to a revenue flag, so purchase
        /// events can carry the data the store returns with a purchase.
        /// </summary>
        public const string PARAM_DDNA_REVENUE_VALIDATED = "revenueValidated";
        public const string PARAM_DDNA_TRANSACTION_ID = "transactionID";
        public const string PARAM_DDNA_TRANSACTION_NAME = "transactionName";
        public const string PARAM_DDNA_TRANSACTION_RECEIPT = "transactionReceipt";
        public const string PARAM_DDNA_TRANSACTION_RECEIPT_SIGNATURE = "transactionReceiptSignature";
        public const string PARAM_DDNA_TRANSACTION_SERVER = "transactionServer";
        public const string PARAM_DDNA_TRANSACTION_TYPE = "transactionType";
        public const string PARAM_DDNA_PRODUCT_ID = "productID";
        public const string PARAM_DDNA_SOCIAL_PLATFORM = "socialPlatform";

        //ends
        public const string PARAM_DDNA_MISSION_ABORT_REASON = "terminationReason";
        public const string PARAM_DDNA_ACQUISITION_CHANNEL = "acquisitionChannel";
        public const string PARAM_DDNA_AF_MEDIA_SOURCE = "afAttrMediaSource";
        public const string PARAM_DDNA_AF_STATUS = "afAttrStatus";
        public const string PARAM_DDNA_AF_CAMPAIGN = "afAttrCampaign";
        public const string PARAM_DDNA_AD_NETWORK = "adNetwork";

        //mandatory ad flows
        public const string PARAM_DDNA_UI_LOCATION = "UILocation";
        public const string PARAM_DDNA_AD_COINS_AWARDED = "coinsAwardedAmount";
        public const string PARAM_DDNA_AD_GEMS_AWARDED = "gemsAwardedAmount";

        //optional ad flows
        public const string PARAM_DDNA_AD_TAG = "adTag";

        //optional af
        public const string PARAM_DDNA_AF_IS_FACEBOOK = "afAttrIsFacebook";
        public const string PARAM_DDNA_AF_AD_GROUP_NAME = "afAttrAdgroupName";
        public const string PARAM_DDNA_AF_AD_GROUP_ID = "afAttrAdgroupID";
        public const string PARAM_DDNA_AF_CAMPAIGN_ID = "afAttrCampaignID";
        public const string PARAM_DDNA_AF_ADSET_NAME = "afAttrAdsetName";
        public const string PARAM_DDNA_AF_ADSET_ID = "afAttrAdsetID";
        public const string PARAM_DDNA_AF_AD_ID = "afAttrAdID";

        //optional ad flow
        public const string PARAM_DDNA_THUMB_ADV_ID = "thumbAdvID";

        //optional client device
        public const string PARAM_DDNA_AVG_FPS = "averageFPS";
        public const string PARAM_DDNA_DEVICE_NAME = "deviceName";
        public const string PARAM_DDNA_QUALITY_LEVEL = "qualityLevel";

        //mandatory social connect / rewards
        public const string PARAM_DDNA_CONNECTED_USER_ID = "connectedUserID";
        public const string PARAM_DDNA_SOCIAL_USER_ALIAS = "socialAlias";
        /// <summary>
        /// Push tokens use a separate key on each platform: one for iOS and one for Android
        /// registration IDs.
        /// </summary>
        public const string PARAM_DDNA_PUSH_NOTIFICATION_ID_IOS = "pushNotificationToken";
        public const string PARAM_DDNA_PUSH_NOTIFICATION_ID_ANDROID = "androidRegistrationID";
        public const string PARAM_DDNA_SOCIAL_ACTION = "action";
        public const string PARAM_DDNA_SOCIAL_CHANNEL = "socialChannel";

        /// <summary>
        /// NONE is declared first, so it has the value 0 and is what an uninitialised field of this
        /// enum type holds. The same holds for the first member of each enum below.
        /// </summary>
        public enum DDNASocialActionType
        {
            NONE,
            LIKE,
            FOLLOW,
            REVIEW
        }

        /// <summary>
        /// Names the destination of a share or social action. The OTHER member catches any
        /// destination not listed.
        /// </summary>
        public enum DDNASocialPlatform
        {
            NONE,
            FACEBOOK,
            TWITTER,
            APPSTORE,
            PLAYSTORE,
            MAIL,
            GALLERY,
            OTHER
        }

        /// <summary>
        /// Operating system values for the operatingSystem key. UNKNOWN (0) is the default.
        /// </summary>
        public enum DDNADeviceOS
        {
            UNKNOWN,
            WINDOWS,
            OSX,
            LINUX,
            IOS,
            TVOS,
            ANDROID,
            FIREOS,
            BLACKBERRY
        }

        /// <summary>
        /// Device form-factor values for the deviceType key.
        /// </summary>
        public enum DDNADeviceType
        {
            UNKNOWN,
            MOBILE_PHONE,
            TABLET,
            PC,
            CONSOLE,
            TV,
            HANDHELD
        }

        /// <summary>
        /// GetDDNAPlatformName sends member names from this enum through ToString, so renaming
        /// ANDROID_TABLET or ANDROID_MOBILE changes the text reported for the platform key.
        /// </summary>
        public enum DDNAPlatform
        {
            UNKNOWN,
            IOS_MOBILE,
            IOS_TABLET,
            IOS_TV,
            ANDROID,
            ANDROID_MOBILE,
            ANDROID_TABLET,
            ANDROID_CONSOLE,
            WINNDOWS_MOBILE,
            WINDOWS_TABLET,
            BLACKBERRY_MOBILE,
            BLACKBERRY_TABLET,
            FACEBOOK,
            WEB,
            PC_CLIENT,
            MAC_CLIENT,
            PS3,
            PS4,
            PSVITA,
            XBOX360,
            XBOXONE,
            IOS
        }

        /// <summary>
        /// Kinds of transaction for the transactionType key. NONE (0) is the default.
        /// </summary>
        public enum DDNATransactionType
        {
            NONE,
            SALE,
            PURCHASE,
            TRADE
        }

        /// <summary>
        /// Tells whether a product entry in a transaction is an item, a virtual currency or a real
        /// currency. ITEM is the default because it is first.
        /// </summary>
        public enum DDNATransactionItemType
        {
            ITEM,
            VIRTUAL_CURRENCY,
            REAL_CURRENCY
        }

        /// <summary>
        /// Store server values for the transactionServer key.
        /// </summary>
        public enum DDNATRansactionServer
        {
            NONE,
            APPLE,
            GOOGLE,
            AMAZON,
            VALVE
        }

        /// <summary>
        /// The explicit numbers do not follow declaration order: casting 1 gives PREMIUM, 2 gives
        /// PREMIUM_GRIND, 3 gives GRIND, and NONE gets 0 by default. ToString still yields the
        /// member name, so renaming a member changes reported text, and renumbering changes any
        /// value stored or cast as an int.
        /// </summary>
        public enum DDNAVirtualCurrencyType
        {
            NONE,
            GRIND=3,
            PREMIUM=1,
            PREMIUM_GRIND=2
        }

        //end - DDNA events
        #endregion EventString

        #region Extentions Methods
        public static string RangeIntValue(this int val)
        {
            // Uses 5 as the largest value reported exactly, so 0 to 5 come back as their own
            // digits and 6 upward fall into the fixed ranges.
            return RangeIntValue(val, 5);
        }

        /// <summary>
        /// Returns val as plain digits when it is at or below maxUnrankedValue, and otherwise the
        /// first fixed range whose upper bound it does not exceed. For example, 7 with the default
        /// of 5 gives "6-10", and 42 gives "41-50". Negative numbers pass the first test and come
        /// back as their digits, such as "-3".
        /// </summary>
        public static string RangeIntValue(this int val, int maxUnrankedValue)
        {
            string rangeString = string.Empty;
            // Checked first, so a maxUnrankedValue above 10 reports values exactly up to that
            // point. With 12, a value of 12 returns "12", while 13 falls through to "11-15".
            if (val <= maxUnrankedValue)
            {
                rangeString = val.ToString();
            }
            else if (val <= 10)
            {
                rangeString = "6-10";
            }
            else if (val <= 15) 
            {
                rangeString = "11-15";
            }
            else if (val <= 20) 
            {
                rangeString = "16-20";
            }
            else if (val <= 30) 
            {
                rangeString = "21-30";
            }
            else if (val <= 40) 
            {
                rangeString = "31-40";
            }
            else if (val <= 50) 
            {
                rangeString = "41-50";
            }
            else if (val <= 100) 
            {
                rangeString = "51-100";
            }
            else
            {
                // Anything from 101 up, including int.MaxValue, shares this single label.
                rangeString = "> 100";
            }
            return rangeString;
        }

        /// <summary>
        /// Sorts a percentage into ten-point bands whose upper bounds are inclusive. For example,
        /// 20f gives "11-20" and 20.5f gives "21-30". A value below zero lands in "0-10", and one
        /// above 100 gets "&gt; 100". Non-integer values between bands go up, so 10.3f reports as
        /// "11-20".
        /// </summary>
        public static string RangePercentValue(this float val)
        {
            string rangeString = string.Empty;
            if (val <= 10f)
            {
                rangeString = "0-10";
            }
            else if (val <= 20f)
            {
                rangeString = "11-20";
            }
            else if (val <= 30f)
            {
                rangeString = "21-30";
            }
            else if (val <= 40f)
            {
                rangeString = "31-40";
            }
            else if (val <= 50f)
            {
                rangeString = "41-50";
            }
            else if (val <= 60f)
            {
                rangeString = "51-60";
            }
            else if (val <= 70f)
            {
                rangeString = "61-70";
            }
            else if (val <= 80f)
            {
                rangeString = "71-80";
            }
            else if (val <= 90f)
            {
                rangeString = "81-90";
            }
            else if (val <= 100f)
            {
                rangeString = "91-100";
            }
            else
            {
                rangeString = "> 100";
            }
            return rangeString;
        }

        /// <summary>
        /// Called as an extension on the whole minutes, with the seconds part passed in. Minutes 0
        /// and 1 use ten-second bands, minute 2 uses ten-second bands to 20 s and then five-second
        /// bands, minutes 3 to 5 share one band, and anything longer shares another. For example, 2
        /// minutes 33 seconds returns "2m:31s - 2m:35s", and 1 minute 55 seconds returns "1:50s -
        /// 2:00m".
        /// </summary>
        public static string RangeTimeValue(this int timeMinute, int timeSecond)
        {
            string rangeString = string.Empty;
            // Each seconds test is an inclusive upper bound checked in rising order, so 10 s falls
            // in the first band and 11 s in the second.
            if (timeMinute == 0)
            {
                if (timeSecond <= 10)
                {
                    rangeString = "0m:00s - 0m:10s";
                }
                else if (timeSecond <= 20)
                {
                    rangeString = "0m:11s - 0m:20s";
                }
                else if (timeSecond <= 30)
                {
                    rangeString = "0m:21s - 0m:30s";
                }
                else if (timeSecond <= 40)
                {
                    rangeString = "0m:31s - 0m:40s";
                }
                else if (timeSecond <= 50)
                {
                    rangeString = "0m:40s - 0m:50s";
                }
                else
                {
                    rangeString = "0:50s - 1:00m";
                }
            }
            else if (timeMinute == 1)
            {
                if (timeSecond <= 10)
                {
                    rangeString = "1m:00s - 1m:10s";
                }
                else if (timeSecond <= 20)
                {
                    rangeString = "1m:11s - 1m:20s";
                }
                else if (timeSecond <= 30)
                {
                    rangeString = "1m:21s - 1m:30s";
                }
                else if (timeSecond <= 40)
                {
                    rangeString = "1m:31s - 1m:40s";
                }
                else if (timeSecond <= 50)
                {
                    rangeString = "1m:40s - 1m:50s";
                }
                else
                {
                    rangeString = "1:50s - 2:00m";
                }
            }
            else if (timeMinute == 2)
            {
                // Minute 2 has finer bands than minutes 0 and 1, so race times near the
                // three-minute mark are told apart in five-second steps once past 2m:20s.
                if (timeSecond <= 10)
                {
                    rangeString = "2m:00s - 2m:10s";
                }
                else if (timeSecond <= 20)
                {
                    rangeString = "2:11s - 2m:20s";
                }
                else if (timeSecond <= 25)
                {
                    rangeString = "2m:21s - 2m:25s";
                }
                else if (timeSecond <= 30)
                {
                    rangeString = "2m:26s - 2m:30s";
                }
                else if (timeSecond <= 35)
                {
                    rangeString = "2m:31s - 2m:35s";
                }
                else if (timeSecond <= 40)
                {
                    rangeString = "2m:36s - 2m:40s";
                }
                else if (timeSecond <= 45)
                {
                    rangeString = "2m:41s - 2m:45s";
                }
                else if (timeSecond <= 50)
                {
                    rangeString = "2m:46s - 2m:50s";
                }
                else if (timeSecond <= 60)
                {
                    rangeString = "2m:51s - 3m:00s";
                }
            }
            else if (timeMinute <= 5)
            {
                // Reached for minutes 3, 4 and 5 whatever the seconds are, so 3m:00s and 5m:59s
                // report the same label.
                rangeString = "3m:00s - 5m:00s";
            }
            else
            {
                rangeString = "> 5m:00s";
            }

            return rangeString;

        }
        #endregion Extentions Methods

        /// <summary>
        /// Finds the event whose Id equals eventCode in the loaded event balance data and returns
        /// its UnlockOrder. The result is 0 when no entry matches or the data is not loaded. An
        /// empty or null code logs an error and also returns 0, so callers cannot tell these cases
        /// apart from the result alone.
        /// </summary>
        public static int GetDDNAThumbMissionId(string eventCode)
        {
            int eventId = 0;
            if (!string.IsNullOrEmpty(eventCode))
            {
                // Both the container and its ItemList are checked before the loop, so calling this
                // before the balance data is loaded returns 0 without throwing.
                if (GlobalBalanceDataManager.EventDataContainer != null && GlobalBalanceDataManager.EventDataContainer.ItemList != null)
                {
                    for (int i = 0; i < GlobalBalanceDataManager.EventDataContainer.ItemList.Length; i++)
                    {
                        DeserializableEventData deserializer = GlobalBalanceDataManager.EventDataContainer.ItemList [i];
                        if (deserializer != null && !string.IsNullOrEmpty(deserializer.Id))
                        {
                            // The match is ordinal and case-sensitive, and the loop does not stop
                            // after a match. If two entries share an Id, the UnlockOrder of the
                            // later one in ItemList is returned.
                            if (eventCode.Equals(deserializer.Id))
                            {
                                eventId = deserializer.UnlockOrder;
                            }
                        }
                    }
                }
            }
            else
            {
                // Only the empty-code case logs. A valid code that matches no entry returns 0
                // without any message.
                C2gs.LogError("Can't retrieve event data. Code is invalid");
            }
            // Holds 0 unless a matching entry set it, so 0 doubles as the "not found" value for
            // this lookup.
            return eventId;
        }

        /// <summary>
        /// Reports the platform as ANDROID_TABLET when AndroidUtils.RunningDevice is TABLET, and as
        /// ANDROID_MOBILE for every other device type.
        /// </summary>
        public static string GetDDNAPlatformName()
        {
            AndroidUtils.DeviceType curDev = AndroidUtils.RunningDevice;
            // ToString on the enum produces the member name, so the returned text is exactly
            // "ANDROID_TABLET" or "ANDROID_MOBILE".
            return ((curDev == AndroidUtils.DeviceType.TABLET) ? DDNAPlatform.ANDROID_TABLET : DDNAPlatform.ANDROID_MOBILE).ToString();
        }
    }
}
