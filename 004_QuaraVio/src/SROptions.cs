/*
 * Holds one static set of debug options, reached through Current. Its properties and parameterless
 * methods carry category, sort, range and increment attributes for a settings panel. Most
 * properties simply wrap backing fields. Others read or write state held elsewhere: the Unity
 * quality level, the game resolution multiplier, the debug HUD, the engine sound toggle and a
 * PlayerPrefs flag. Profile and daily-reward actions forward to singletons in the scene, and
 * OnPropertyChanged tells listeners when a value changed through something other than its own
 * setter, such as a resolution step.
 */
using System;
using QuaraVio.Core;
using UnityEngine;
using QuaraVio.NitroChimpWTCore.Model;
using QuaraVio.NitroChimpWT.DailyReward;
using QuaraVio.NitroChimpWT.Adapters.Components.Commons;
using QuaraVio.NitroChimpWT.Adapters;
using System.ComponentModel;

/// <summary>
/// Handler signature for PropertyChanged: the options object that raised it and the changed
/// property's name.
/// </summary>
public delegate void SROptionsPropertyChanged(SROptions seder, string propertyName);
public class SROptions
{
    #region SortAttribute

    /// <summary>
    /// Attribute used to set the order of variables groups
    /// </summary>
	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Method)]
    public sealed class SortAttribute : Attribute
    {
		public readonly int SortPriority;

        public SortAttribute(int priority)
        {
            SortPriority = priority;            
        }
    }

    #endregion

    #region NumberRangeAttribute

    /// <summary>
    /// Attribute used to set the range of a variable.
    /// The settings will show a slider in this case
    /// </summary>
	[AttributeUsage(AttributeTargets.Property)]
    public sealed class NumberRangeAttribute : Attribute
    {
        public readonly double Max;
        public readonly double Min;

        /// <summary>
        /// Arguments are taken as min then max and stored unchecked, so nothing here requires min
        /// to be at most max.
        /// </summary>
        public NumberRangeAttribute(double min, double max)
        {
            Min = min;
            Max = max;
        }
    }

    #endregion

    #region IncrementAttribute

    /// <summary>
    /// Atribute to set the increment of a variable.
    /// The settings will show -/+ buttons in this case
    /// </summary>
	[AttributeUsage(AttributeTargets.Property)]
    public sealed class IncrementAttribute : Attribute
    {
        public readonly double Increment;

        /// <summary>
        /// Step size for the -/+ buttons; the properties' setters do not round values to it.
        /// </summary>
        public IncrementAttribute(double increment)
        {
            Increment = increment;
        }
    }

    #endregion

    #region DisplayNameAttribute

	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Method)]
	public sealed class DisplayNameAttribute : Attribute
    {
		public readonly string Name;

		public DisplayNameAttribute (string name)
		{
			this.Name = name;
		}
    }
    #endregion


    /// <summary>
    /// Created once, when the class is first used; Current always returns this same object, so
    /// every field below is effectively global.
    /// </summary>
    private static readonly SROptions _current = new SROptions();

    #region Force Variables

    #region Race Left platform

    [Sort(0)]
    [Category("Race")]
    public bool EnableDebugOptions {
    	// In the editor debug options always report as enabled; the stored flag only matters in
    	// player builds.
    	get{ 
    		if (UnityEngine.Application.isEditor) {
    			return true;
    		}
    		return enableDebugOptions;
    	}
    	set{
    		enableDebugOptions = value;
    	}
    }


    /// <summary>
    /// Enable turbo button in race
    /// </summary>
    [Sort(7)]
    [Category("Race")]
    public bool EnableTurboCheat { get; set;}

    /// <summary>
    /// Related to the max speed a bike can reach
    /// </summary>
    [Sort(0)]
    [Increment(100d)]
    [Category("Race Params")]
    public float SpeedLimitForce {
        // Starts at Motorcycle.SPEED_LIMIT_FORCE through the field initializer further down; any
        // value is accepted.
        get { return speedLimitForce; }
        set { speedLimitForce = value; }
    }

    /// <summary>
    /// Try not to use this, use boosting force multiplier
    /// </summary>
    [Sort(1)]
    [Increment(100d)]
    [Category("Race Params")]
    public float BoostingForce {
        get { return boostForce; }
        set { boostForce = value; }
    }

    /// <summary>
    /// This is the multiplier to use when using the boost. add a *2 to boost twice faster
    /// </summary>
    [Sort(1)]
    [Increment(0.1)]
    [NumberRange(0.1, 1.0)]
    [Category("Race Params")]
    public float BoostDrainMultiplier {
        // The 0.1 to 1.0 range is only an attribute hint for the panel; the setter stores any
        // value, including out-of-range ones.
        get { return boostDrainMultiplier; }
        set { boostDrainMultiplier = value; }
    }

    /// <summary>
    /// Multiply every circuit torqueCurve MultiplicationFactor by this value
    /// </summary>
    [Sort(2)]
    [Category("Race Params")]
    public float TorqueMultiplier
    {
        get { return torqueMultiplier; }
        set { torqueMultiplier = value; }
    }

    /// <summary>
    /// Adds downforce in air. Works fine to compensate front or back wheels
    /// </summary>
    [Sort(3)]
    [Category("Race Params")]
    public float AirDownForceMultiplier
    {
        get { return airDownForceMultiplier; }
        set { airDownForceMultiplier = value; }
    }

    /// <summary>
    /// Default pressure thresholds for the second and third 3D Touch levels, with the third level
    /// above the second.
    /// </summary>
    private float pressureTouchLv2 = 1.5f;
    private float pressureTouchLv3 = 2f;

    #endregion

    #region Race 3DTouch

    [Sort(0)]
    [Category("3D Touch")]
    [Increment(0.1)]
    public float PresureTouchLv2 {
        get { return pressureTouchLv2; }
        set { pressureTouchLv2 = value; }  
    }

    [Sort(1)]
    [Category("3D Touch")]
    [Increment(0.1)]
    public float PresureTouchLv3 {
        get { return pressureTouchLv3; }
        set { pressureTouchLv3 = value; }
    }

    #endregion

    #region General

    [Category("General")]
    public bool ShowDebugHUD
    {
        // Reads and writes the DebugHUDController singleton rather than a field, so it needs a
        // live controller; with none, Instance is null and both accessors throw.
        get { return DebugHUDController.Instance.Active; }
        set { DebugHUDController.Instance.ToggleDebugHUD(value); }
    }

    /// <summary>
    /// Captures Unity's current quality index at construction, cast to QualityLevels; the getter
    /// refreshes it on every read.
    /// </summary>
    private QualityLevels qualityLevel = (QualityLevels) QualitySettings.GetQualityLevel();

    /// <summary>
    /// Reward multipliers start at 1, and their setters replace zero or negative input with 1.
    /// </summary>
    private float experienceMultiplier = 1;
    private float softCurrencyMultiplier = 1;
    private float hardCurrencyMultiplier = 1;

    // orbit camera 
    float orbitCameraFactor = 10f;

    private bool pauseGameOnApplicationFocus = true;

    private float adOfferProbability = 30f;

    #endregion

    #region Quality

    [Sort(0)]
    [Category("Quality")]
    public QualityLevels QualityLevel
    {
        get{
            // Re-read from QualitySettings on each access, so changes made outside this class
            // still show up.
            qualityLevel = (QualityLevels) QualitySettings.GetQualityLevel();
            return qualityLevel;
        }
        set
        {
            qualityLevel = value;
            // Applies the level to Unity first, then updates the draw distance for the same level
            // when that component exists.
            QualitySettings.SetQualityLevel((int)qualityLevel);
            if (SetDrawDistanceBasedOnQualityLevel.Instance != null)
            {
                // every time the quality level changes, apply drawDistance
                SetDrawDistanceBasedOnQualityLevel.Instance.SetDrawDistance(qualityLevel);
            }
        }
    }

    [Sort(1)]
    [Category("Quality")]
    public string CurrentResolution
    {
        // Read-only; formats the screen's current resolution as width x height, for example
        // 1920x1080.
        get { return Screen.currentResolution.width + "x" + Screen.currentResolution.height; }
    }
    
    [Sort(2)]
    [Increment(0.25f)]
    [NumberRange(0.25f, 2f)]
    [Category("Quality")]
    public float ResolutionMultiplier
    {
        get { return GameSetup.Instance.ResolutionMultiplier; }
        set
        {
            // Subscribes RefreshResolution before changing the multiplier so it can report the
            // change; RefreshResolution removes itself after each call, so each set adds one
            // subscription and each call removes one.
            GameSetup.Instance.onResolutionChanged += RefreshResolution;
            GameSetup.Instance.ResolutionMultiplier = value;
        }
    }
    [Sort(3)]
    [Category("Quality")]
    public void IncreaseResolution()
    {
        // Goes through the setter, so the 0.25 to 2 NumberRange is not enforced here; for example
        // 1.0 becomes 1.25 and 2.0 becomes 2.25. The explicit notification tells listeners about a
        // change that was not made through the property itself.
        ResolutionMultiplier += 0.25f;
        OnPropertyChanged("ResolutionMultiplier");
    }
    [Sort(4)]
    [Category("Quality")]
    public void DecreaseResolution()
    {
        // Mirrors IncreaseResolution; repeated calls can take the value to 0 or below, since
        // nothing clamps it.
        ResolutionMultiplier -= 0.25f;
        OnPropertyChanged("ResolutionMultiplier");
    }
    #endregion

    #region General  

    [Sort(4)]
    [Category("General")]
    public float ExperienceMultiplier
    {
        get { return experienceMultiplier; }
        set
        {
            var tempValue = value;
            // Zero or negative input falls back to 1, so -2 and 0 both store 1, while a positive
            // value such as 0.5 is kept as given.
            if (tempValue <= 0)
            {
                tempValue = 1;
            }
            experienceMultiplier = tempValue;
        }
    }

    [Sort(5)]
    [Category("General")]
    public float SoftCurrencyMultiplier
    {
        get { return softCurrencyMultiplier; }
        set
        {
            // Same fallback to 1 as ExperienceMultiplier.
            var tempValue = value;
            if (tempValue <= 0)
            {
                tempValue = 1;
            }
            softCurrencyMultiplier = tempValue;
        }
    }

    [Sort(6)]
    [Category("General")]
    public float HardCurrencyMultiplier
    {
        get { return hardCurrencyMultiplier; }
        set
        {
            // Same fallback to 1 as ExperienceMultiplier.
            var tempValue = value;
            if (tempValue <= 0)
            {
                tempValue = 1;
            }
            hardCurrencyMultiplier = tempValue;
        }
    }

    [Sort(7)]
    [NumberRange(1 , 50)]
    [Category("General")]
    public float OrbitCameraFactor
    {
        // The 1 to 50 range is only a panel hint; the setter stores any value.
        get{ return orbitCameraFactor;}
        set{ orbitCameraFactor = value;}
    }

    [Sort(1)]
    [Category("General")]
    public bool PauseGameOnApplicationFocus
    {
    	get { 
    		// In the editor this always reports false; the stored flag only applies outside the
    		// editor.
    		if (UnityEngine.Application.isEditor) {
    			return false;
    		}
    		return pauseGameOnApplicationFocus;
    	}
    	set{
    		pauseGameOnApplicationFocus = value;
    	}
    }

    [Sort(2)]
    [Category("General")]
    public float AdOfferProbability
    {
        get { return adOfferProbability; }
        set { adOfferProbability = value; }
    }

	private bool adsTestMode = false;

	[Sort(3)]
    [Category("General")]
    public bool AdsTestMode
    {
        get { return adsTestMode; }
        set { adsTestMode = value; }
    }

    #endregion

    /// <summary>
    /// One-shot handler: it unsubscribes itself first, then tells listeners that the
    /// CurrentResolution text changed.
    /// </summary>
    private void RefreshResolution()
    {
        GameSetup.Instance.onResolutionChanged -= RefreshResolution;
        OnPropertyChanged("CurrentResolution");
    }

   
    [Category("Audio")]
    public bool EnableEngineSFX
    {
        // Backed by VehicleEngineToggler's static ToggleGlobalEngineSFX rather than a field here,
        // so the value is shared with that class.
        get { return QuaraVio.NitroChimpWTCore.Audio.VehicleEngineToggler.ToggleGlobalEngineSFX; }
        set { QuaraVio.NitroChimpWTCore.Audio.VehicleEngineToggler.ToggleGlobalEngineSFX = value; }
    }

    #endregion
    #region Account Settings

    private bool enableDebugOptions = false;
    private bool makeMapAllMapPointsPurchaseable = false;
    private bool enableMessageOfTheDayDebug = false;
    private bool enableEventUnlockBypass = false;
    /// <summary>
    /// Race tuning values start from the Motorcycle constants; field initializers run when _current
    /// is constructed.
    /// </summary>
    private float speedLimitForce = Motorcycle.SPEED_LIMIT_FORCE;
    private float boostForce = Motorcycle.BOOSTING_FORCE;
    private float boostDrainMultiplier = Motorcycle.TURBO_TIMER_DRAIN_MULTIPLIER;
    private float torqueMultiplier = 1f;
    private float airDownForceMultiplier = 1f;


    [Sort(1)]
    [Category("Profiles")]
    public void ResetProgress()
    {
        // A profile action needs a resolvable SyncProfileIntegration that returns a non-null
        // singleton; otherwise it only logs a hint to run it in the map scene.
        if (Quavarel.CanResolve<SyncProfileIntegration>())
        {
            SyncProfileIntegration s = Quavarel.GetSingleton<SyncProfileIntegration>();
            if (s != null)
            {
                s.ResetProgress();
            }
            else
            {
                Debug.Log("Error: Run on Map Scene");
            }
        }
        else
        {
            Debug.Log("Error: Run on Map Scene");
        }
    }

    [Sort(2)]
    [Category("Profiles")]
    public void Tournament1()
    {
        // Same guard and fallback message as ResetProgress, then the first tournament action.
        if (Quavarel.CanResolve<SyncProfileIntegration>())
        {
            SyncProfileIntegration s = Quavarel.GetSingleton<SyncProfileIntegration>();
            if (s != null)
            {
                s.Tournament1();
            }
            else
            {
                Debug.Log("Error: Run on Map Scene");
            }
        }
        else
        {
            Debug.Log("Error: Run on Map Scene");
        }
    }

    [Sort(3)]
    [Category("Profiles")]
    public void Tournament2()
    {
        // Same guard and fallback message as ResetProgress, then the second tournament action.
        if (Quavarel.CanResolve<SyncProfileIntegration>())
        {
            SyncProfileIntegration s = Quavarel.GetSingleton<SyncProfileIntegration>();
            if (s != null)
            {
                s.Tournament2();
            }
            else
            {
                Debug.Log("Error: Run on Map Scene");
            }
        }
        else
        {
            Debug.Log("Error: Run on Map Scene");
        }
    }

    [Sort(4)]
    [Category("Profiles")]
    public void Tournament3()
    {
        // Same guard and fallback message as ResetProgress, then the third tournament action.
        if (Quavarel.CanResolve<SyncProfileIntegration>())
        {
            SyncProfileIntegration s = Quavarel.GetSingleton<SyncProfileIntegration>();
            if (s != null)
            {
                s.Tournament3();
            }
            else
            {
                Debug.Log("Error: Run on Map Scene");
            }
        }
        else
        {
            Debug.Log("Error: Run on Map Scene");
        }
    }

    [Sort(5)]
    [Category("Profiles")]
    public void UnlockEvents()
    {
        // Same guard and fallback message as ResetProgress, then unlocks the events.
        if (Quavarel.CanResolve<SyncProfileIntegration>())
        {
            SyncProfileIntegration s = Quavarel.GetSingleton<SyncProfileIntegration>();
            if (s != null)
            {
                s.UnlockEvents();
            }
            else
            {
                Debug.Log("Error: Run on Map Scene");
            }
        }
        else
        {
            Debug.Log("Error: Run on Map Scene");
        }
    }


    
    [Category("Map")]
    public bool MakeMapAllMapPointsPurchaseable {
        get { return makeMapAllMapPointsPurchaseable; }
        set { makeMapAllMapPointsPurchaseable = value; }
    }

    [Category("Map")]
    public bool EnableMessageOfTheDayDebug {
        get { return enableMessageOfTheDayDebug; }
        set { enableMessageOfTheDayDebug = value; }
    }


    [Category("Map")]
    public bool EnableEventUnlockBypass
    {
        get { return enableEventUnlockBypass; }
        set { enableEventUnlockBypass = value; }
    }

    [Category("Map")]
    public bool EnableFeedbackButton
    {
        get { return enableFeedbackButton; }
        set { enableFeedbackButton = value; }
    }

    [Category("Map")]
    public bool ByPassTournamentModeUnlock
    {
        get { return byPassTournamentModeUnlock; }
        set { byPassTournamentModeUnlock = value; }
    }

    /// <summary>
    /// The feedback button starts enabled; the other map and store flags start off.
    /// </summary>
    private bool enableFeedbackButton = true;

    private bool byPassTournamentModeUnlock = false;

    [Category("Store")]
    public bool BypassItemLocking {
        get { return bypassItemLocking; }
        set { bypassItemLocking = value; }
    }

    [Category("Store")]
    public bool SimulateOfflineIAPLoad
    {
        get { return simulateOfflineIAPLoad; }
        set { simulateOfflineIAPLoad = value; }
    }

    private bool bypassItemLocking = false;
    private bool simulateOfflineIAPLoad = false;

    #endregion
    #region Daily Rewards

    private bool alwayShowDaily = false;

    [Sort(0)]
    [Category("Daily Reward")]
    public bool AlwaysShowDaily
    {
        get
        {
            // Read from PlayerPrefs under the key c2.AlwaysShowDaily on every access. A missing
            // key reads as 0, which means false, and any non-zero value means true; the field only
            // caches the last read.
            alwayShowDaily = PlayerPrefs.GetInt(string.Format("c2.AlwaysShowDaily"), 0) == 0 ? false : true;
            return alwayShowDaily;
        }
        set
        {
          
            // Stored as 1 for true and 0 for false, so the getter reads back the same value.
            int newValue = value == false ? 0 : 1;
            PlayerPrefs.SetInt(string.Format("c2.AlwaysShowDaily"), newValue);
            alwayShowDaily = value;
        }
    }

    /// <summary>
    /// The daily reward actions forward to the DailyRewardsCanvas singleton and need one to exist.
    /// </summary>
    [Sort(1)]
    [Category("Daily Reward")]
    public void Add1Day()
    {
        DailyRewardsCanvas.Instance.OnAdvanceDayClick();
    }
    
    [Sort(2)]
    [Category("Daily Reward")]
    public void Add1Hour()
    {
        DailyRewardsCanvas.Instance.OnAdvanceHourClick();
    }
    
    [Sort(3)]
    [Category("Daily Reward")]
    public void Reset()
    {
        DailyRewardsCanvas.Instance.OnResetClick();
    }

    #endregion

    [Category("DDNA")]
    public string DDNAUserId
    {
        get
        {
			// Falls back to NONE when the adapter is missing or its user ID is null or empty.
			string ddnaUserId = "NONE";
			
			if(DeltaDNAAdapter.Instance != null 
				&& !string.IsNullOrEmpty(DeltaDNAAdapter.Instance.UserID))
			{
				ddnaUserId = DeltaDNAAdapter.Instance.UserID;
			}

			return ddnaUserId;
        }
    }

    [Category("DDNA")]
	public string DDNARegistrationId
    {
        get
        {
			// Same NONE fallback as DDNAUserId, applied to the notification registration ID.
			string notificationRegisterID = "NONE";

			if(DeltaDNAAdapter.Instance != null 
				&& !string.IsNullOrEmpty(DeltaDNAAdapter.Instance.NotificationRegisterID))
			{
				notificationRegisterID = DeltaDNAAdapter.Instance.NotificationRegisterID;
			}

			return notificationRegisterID;
        }
    }

    public static SROptions Current
    {
        get { return _current; }
    }

    /// <summary>
    /// Raised only through OnPropertyChanged, with the name of the property that changed.
    /// </summary>
    public event SROptionsPropertyChanged PropertyChanged;

    /// <summary>
    /// Does nothing when there are no subscribers; the name is passed on as given and is not
    /// checked against a real property.
    /// </summary>
    public void OnPropertyChanged(string propertyName)
    {
        if (PropertyChanged != null)
        {
            PropertyChanged(this, propertyName);
        }
    }
}
