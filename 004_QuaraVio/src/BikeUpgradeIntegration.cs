/*
 * Connects a bike-upgrade store screen to the game's view models and to a set of PlayMaker state
 * machines. Start caches FSM variables and subscribes to store, orientation, softkey and
 * competitor-load events. Refresh writes the selected bike's name, engine size, event cap,
 * discount, tutorial flag and per-stat rows into those variables and UI controllers over several
 * frames, then the FSMs drive the visuals. Purchase buttons call the store view model, and a
 * successful buy refreshes the screen, plays effects and marks the tutorial done. Continue waits
 * for online competitors when a load is running, then opens the load screen and starts the race.
 */
using UnityEngine;
using System.Collections;
using HutongGames.PlayMaker;
using QuaraVio.Core;
using QuaraVio.NitroChimpWT;
using QuaraVio.NitroChimpWT.UI;
using QuaraVio.NitroChimpWTCore.Model;
using QuaraVio.NitroChimpWTCore;
using QuaraVio.Contracts.UI;
using QuaraVio.NitroChimpWT.UI.Store.ViewModels; 
using QuaraVio.NitroChimpWTCore.Controllers;
using System;
using TMPro;
using QuaraVio.NitroChimpWTCore.Events;
 
public class BikeUpgradeIntegration : MonoBehaviour
{
	public PlayMakerFSM mainFSM;

	public NitroStoreMainView storeView;

	public GameObject upgradeStatsPanelObject;
	/// <summary>
	/// Used on every axis of the iTween punch in StartBikeParamsPulsate, so 0.5 gives a punch of
	/// (0.5, 0.5, 0.5).
	/// </summary>
	public float startsPanelShakeScaleAmount = .5f;

	// speed
	public PlayMakerFSM speedParamFSM;
	// acceleration
	public PlayMakerFSM accelParamFSM;
	// handling
	public PlayMakerFSM steerParamFSM;
	// boost
	public PlayMakerFSM turboParamFSM;

	/// <summary>
	/// Row controllers that RefreshParameter(BikeUpgradeParameterUI, VehicleParameter) fills with
	/// level, maximum and next cost.
	/// </summary>
	public BikeUpgradeParameterUI speedParamController;
	public BikeUpgradeParameterUI accelerationParamController;
	public BikeUpgradeParameterUI handlingParamController;
	public BikeUpgradeParameterUI turboParamController;

	public GameObject chimpWareBadge;
	public TextMeshProUGUI chimpWareBadgeLabel;

	public GameObject bikeWareBadge;
	public TextMeshProUGUI bikeWareBadgeLabel;

	public ParticleSystem upgradeEffect;

	/// <summary>
	/// Backing field for StoreViewModel, filled on the first access where the container can resolve
	/// it.
	/// </summary>
	StoreViewModel storeViewModel;

	VehicleParameter speedParam;
	VehicleParameter accelParam;
	VehicleParameter steerParam;
	VehicleParameter turboParam;

	FsmString vehicleNameVar;

	/// <summary>
	/// These names must match variables defined on mainFSM, because PlayMaker looks variables up by
	/// name.
	/// </summary>
	const string tutorialModeVariableName = "TutorialMode";

	private static string currentMotoCCVariableName = "currentCC";
	private static string eventMotoCCcapVariableName = "eventCCcap";
	private static string isMotoNerfVariableName = "isMotoNerf";

	private static string discountTextVariableName = "discount";
	private static string hasDiscountVariableName = "hasDiscount";

	private static string isPortraitVariableName = "isPortrait";

	FsmBool hasDiscountVariable;
	FsmString discountTextVariable;

	FsmString currentMotoCCVariable;
	FsmString eventMotoCCcapVariable;
	FsmBool isMotoNerfVariable;

	FsmBool isPortraitVariable;

	/// <summary>
	/// Handles into each stat FSM's variables, cached in Start; writing .Value changes the FSM's
	/// own variable.
	/// </summary>
	FsmInt maxLevelVariableSpeed;
	FsmInt currentLevelVariableSpeed;
	FsmInt specialPositionVariableSpeed;
	FsmBool selectedVariableSpeed;
	FsmString upgradePriceSpeed;

	FsmInt maxLevelVariableAcceleration;
	FsmInt currentLevelVariableAcceleration;
	FsmInt specialPositionVariableAcceleration;
	FsmBool selectedVariableAcceleration;
	FsmString upgradePriceAcceleration;

	FsmInt maxLevelVariableSteer;
	FsmInt currentLevelVariableSteer;
	FsmInt specialPositionVariableSteer;
	FsmBool selectedVariableSteer;
	FsmString upgradePriceSteer;

	FsmInt maxLevelVariableTurbo;
	FsmInt currentLevelVariableTurbo;
	FsmInt specialPositionVariableTurbo;
	FsmBool selectedVariableTurbo;
	FsmString upgradePriceTurbo;

	FsmBool tutorialMode;

	EventViewModel viewModel;

	public QuaraVio.Core.Audio.AudioManager audioManager;

	/// <summary>
	/// Re-resolves whenever the cached model is missing or disposed, and returns null if it cannot
	/// resolve or the resolved instance is already disposed, so callers must check for null.
	/// </summary>
	public EventViewModel ViewModel
	{
		get
		{
			if (this.viewModel == null || (this.viewModel != null && this.viewModel.IsDisposed))
			{
				if (Quavarel.CanResolve<EventViewModel>())
				{
					this.viewModel = Quavarel.Resolve<EventViewModel>();
					if (this.viewModel != null && this.viewModel.IsDisposed)
						this.viewModel = null;
				}
				else
					this.viewModel = null;
			}

			return this.viewModel;
		}
	}

	IDialogBox dialogBox;
	/// <summary>
	/// Cached after the first successful resolve; until then each access tries the container again
	/// and may return null.
	/// </summary>
	public IDialogBox DialogBox
	{
		get 
		{
			if (dialogBox == null)
			{
				if (Quavarel.CanResolve<IDialogBox>())
					dialogBox = Quavarel.Resolve<IDialogBox>();
			}
			return dialogBox;
		}
	}

	/// <summary>
	/// The bike the player picked in the store view model, or null if the store model or its
	/// selection is missing; virtual, so a subclass can supply another bike.
	/// </summary>
	public virtual MotorcyleBaseDefinition MotorcycleToUse
	{
		get
		{
			MotorcyleBaseDefinition motoDef = null;
			if (StoreViewModel != null && StoreViewModel.PlayerSelectedVehicle != null)
			{
				motoDef = StoreViewModel.PlayerSelectedVehicle;
			}
			return motoDef;
		}
	}


	MapAvatarController mapAvatarControllerInstance;

	public MapAvatarController MapAvatarControllerInstance
	{
		get 
		{
			if (mapAvatarControllerInstance == null)
			{
				if (Quavarel.CanResolve<MapAvatarController>())
					mapAvatarControllerInstance = Quavarel.Resolve<MapAvatarController>();
			}
			return mapAvatarControllerInstance;
		}
	}

	StoreNotificationManager storeNotificationManager;
	public StoreNotificationManager StoreNotificationManagerInstance
	{
		get 
		{
			if (storeNotificationManager == null)
			{
				if (Quavarel.CanResolve<StoreNotificationManager>())
					storeNotificationManager = Quavarel.Resolve<StoreNotificationManager>();
			}
			return storeNotificationManager;
		}
	}

	
	#region Vehicle Parameters

	/// <summary>
	/// Maps a stat type to the current bike's parameter; returns null when there is no bike, no
	/// VehicleParameters, or a type outside the four handled (such as None).
	/// </summary>
	VehicleParameter GetParameter(VehicleParameterType parameterType)
	{
		VehicleParameter outputParam = null;
		if (MotorcycleToUse != null && MotorcycleToUse.VehicleParameters != null)
		{
			switch(parameterType)
			{
				case VehicleParameterType.Speed:
					outputParam = MotorcycleToUse.SpeedParameter;
					break;
				
				case VehicleParameterType.Acceleration:
					outputParam = MotorcycleToUse.AccelerationParameter;
					break;
				
				case VehicleParameterType.Turbo:
					outputParam = MotorcycleToUse.TurboParameter;
					break;
				
				case VehicleParameterType.Handling:
					outputParam = MotorcycleToUse.HandlingParameter;
					break;
			}
		}
		return outputParam;
	}

	/// <summary>
	/// These read through to the current bike on every access, so they follow a change of selected
	/// bike without caching.
	/// </summary>
	public VehicleParameter SpeedParam
	{
		get
		{
			return GetParameter(VehicleParameterType.Speed);
		}
	}
	public VehicleParameter AccelParam
	{
		get
		{
			return GetParameter(VehicleParameterType.Acceleration);
		}
	}
	public VehicleParameter SteerParam
	{
		get
		{
			return GetParameter(VehicleParameterType.Handling);
		}
	}
	public VehicleParameter TurboParam
	{
		get
		{
			return GetParameter(VehicleParameterType.Turbo);
		}
	}

	#endregion Vehicle Parameters
	
	
	public StoreViewModel StoreViewModel
	{
		get
		{
			if (storeViewModel == null)
			{
				if (Quavarel.CanResolve<StoreViewModel>())
					storeViewModel = Quavarel.Resolve<StoreViewModel>();
			}
			return storeViewModel;
		}
	}

	/// <summary>
	/// Falls back to None when the store view model cannot be resolved.
	/// </summary>
	public VehicleParameterType SelectedParameterToUpgrade
	{
		get
		{
			VehicleParameterType selectedParameter = VehicleParameterType.None;
			if (StoreViewModel != null)
			{
				selectedParameter = StoreViewModel.SelectedParameterToUpgrade;
			}
			return selectedParameter;
		}
	}

	FingerGestureController gesturesController;
	FingerGestureController GesturesController
	{
		get
		{
			if (gesturesController == null)
			{
				if (Quavarel.CanResolve<FingerGestureController>())
				{
					gesturesController = Quavarel.GetSingleton<FingerGestureController>();
				}
			}
			return gesturesController;
		}
	}

	#region Empty functions

	public void ReporteBikeLoad()
	{
		// Empty
	}

	public void ReportCharacterLoad()
	{
		// Empty
	}

	/// <summary>
	/// Forwards the loaded flag to MapHUDIntegration's static setter.
	/// </summary>
	public void SetLoadedStore(bool val)
	{
		MapHUDIntegration.SetLoadedStore(val);
	}

	#endregion Empty functions

	void Awake()
	{
		// Subscribed here and removed in OnDestroy.
		OrientationCheck.OnOrientationChange += CheckScreenOrientation;
	}

	/// <summary>
	/// Does nothing unless portrait mode is enabled. Portrait from either the device or the screen
	/// sets the flag, but the landscape check runs after it, so a device reporting LandscapeLeft
	/// while the screen is Portrait ends with false. In tutorial mode, unless mainFSM is in its
	/// DisableCanvas state, the FSM is asked to recheck the tutorial layout.
	/// </summary>
	void CheckScreenOrientation(DeviceOrientation orientation)
	{
		if ( !OrientationCheck.IsPortraitEnabled )
			return;

		if (orientation == DeviceOrientation.Portrait || Screen.orientation == ScreenOrientation.Portrait)
			isPortraitVariable.Value = true;

		if (orientation == DeviceOrientation.LandscapeLeft || orientation == DeviceOrientation.LandscapeRight || Screen.orientation == ScreenOrientation.LandscapeLeft)
			isPortraitVariable.Value = false;

		if (tutorialMode.Value && mainFSM.ActiveStateName != "DisableCanvas")
			mainFSM.SendEvent("CheckTutorialOrientation");
	}

	// Use this for initialization
	void Start ()
	{
		// Saved before any tween runs so StopBikeParamsPulsate can put the panel back to this
		// scale.
		startingUpgradePanelScale = upgradeStatsPanelObject.transform.localScale;
		#region Tween Transition
		iTween.Init(upgradeStatsPanelObject);
		#endregion Tween Transition

		vehicleNameVar = mainFSM.FsmVariables.GetFsmString("vehicleName");

		maxLevelVariableSpeed = speedParamFSM.FsmVariables.GetFsmInt("MaxStatLevel");
		currentLevelVariableSpeed = speedParamFSM.FsmVariables.GetFsmInt("CurrentStatLevel");
		specialPositionVariableSpeed = speedParamFSM.FsmVariables.GetFsmInt("SpecialPosition");
		selectedVariableSpeed = speedParamFSM.FsmVariables.GetFsmBool("Selected");
		upgradePriceSpeed = speedParamFSM.FsmVariables.GetFsmString("UpgradeCost");
		
		maxLevelVariableAcceleration = accelParamFSM.FsmVariables.GetFsmInt("MaxStatLevel");
		currentLevelVariableAcceleration = accelParamFSM.FsmVariables.GetFsmInt("CurrentStatLevel");
		specialPositionVariableAcceleration = accelParamFSM.FsmVariables.GetFsmInt("SpecialPosition");
		selectedVariableAcceleration = accelParamFSM.FsmVariables.GetFsmBool("Selected");
		upgradePriceAcceleration = accelParamFSM.FsmVariables.GetFsmString("UpgradeCost");
		
		maxLevelVariableSteer = steerParamFSM.FsmVariables.GetFsmInt("MaxStatLevel");
		currentLevelVariableSteer = steerParamFSM.FsmVariables.GetFsmInt("CurrentStatLevel");
		specialPositionVariableSteer = steerParamFSM.FsmVariables.GetFsmInt("SpecialPosition");
		selectedVariableSteer = steerParamFSM.FsmVariables.GetFsmBool("Selected");
		upgradePriceSteer = steerParamFSM.FsmVariables.GetFsmString("UpgradeCost");

		maxLevelVariableTurbo = turboParamFSM.FsmVariables.GetFsmInt("MaxStatLevel");
		currentLevelVariableTurbo = turboParamFSM.FsmVariables.GetFsmInt("CurrentStatLevel");
		specialPositionVariableTurbo = turboParamFSM.FsmVariables.GetFsmInt("SpecialPosition");
		selectedVariableTurbo = turboParamFSM.FsmVariables.GetFsmBool("Selected");
		upgradePriceTurbo = turboParamFSM.FsmVariables.GetFsmString("UpgradeCost");

		hasDiscountVariable = mainFSM.FsmVariables.GetFsmBool(hasDiscountVariableName);
		discountTextVariable = mainFSM.FsmVariables.GetFsmString(discountTextVariableName);

		// Removed again in OnDestroy along with the other subscriptions.
		StoreViewModel.onGoToIAPConfirmationClosed += this.GoToAIPConfirmationResult;

		currentMotoCCVariable = mainFSM.FsmVariables.GetFsmString(currentMotoCCVariableName);
		eventMotoCCcapVariable = mainFSM.FsmVariables.GetFsmString(eventMotoCCcapVariableName);
		isMotoNerfVariable = mainFSM.FsmVariables.GetFsmBool(isMotoNerfVariableName);

		isPortraitVariable = mainFSM.FsmVariables.GetFsmBool(isPortraitVariableName);

        Quavarel.EventAggregator.GetEvent<EventCompetitorsLoadBegin>().Subscribe(LoadCompetitorsBegin);

        Quavarel.EventAggregator.GetEvent<EventCompetitorsLoadComplete>().Subscribe(LoadCompetitorsComplete);

		tutorialMode = this.mainFSM.FsmVariables.GetFsmBool(tutorialModeVariableName);

		// The component starts disabled so Update handles Escape only after OnBackStateChange
		// enables it for the BikeUpgrade softkey state.
		this.enabled = false;
		AndroidSoftkeyController.onStateChange += OnBackStateChange;
	}

	void OnDestroy()
	{
		OrientationCheck.OnOrientationChange -= CheckScreenOrientation;
		AndroidSoftkeyController.onStateChange -= OnBackStateChange;
		StoreViewModel.onGoToIAPConfirmationClosed -= this.GoToAIPConfirmationResult;
		
        Quavarel.EventAggregator.GetEvent<EventCompetitorsLoadBegin>().Unsubscribe(LoadCompetitorsBegin);
        Quavarel.EventAggregator.GetEvent<EventCompetitorsLoadComplete>().Unsubscribe(LoadCompetitorsComplete);
	}

	#region If not using Playmaker....?
	[ContextMenu("ShowUI")]
	public void ShowUI()
	{
		// The coroutine started by Refresh runs its header synchronously up to its first yield, so
		// name, cc, discount and tutorial values are set before BringIn; the stat rows follow over
		// the next frames.
		this.Refresh();
		AndroidSoftkeyController.State = AndroidSoftkeyController.UIState.BikeUpgrade;
		this.mainFSM.SendEvent("BringIn");
	}
	
	[ContextMenu("HideUI")]
	public void HideUI()
	{
		// Restores whichever softkey state was active before this screen set BikeUpgrade.
		AndroidSoftkeyController.RevertState();
		this.mainFSM.SendEvent("Dismiss");
	}
	#endregion

	[ContextMenu("Refresh")]
	public void Refresh()
	{
		this.RefreshParameters();
		AndroidSoftkeyController.State = AndroidSoftkeyController.UIState.BikeUpgrade;
		this.mainFSM.SendEvent("Refresh");
	}

    /// <summary>
    /// Set by the competitor load events; GoForward reads them to decide whether it must wait
    /// before racing.
    /// </summary>
    bool loadingOnlineCompetitors = false;
    bool competitorsLoaded = false;

    void LoadCompetitorsBegin()
    {
        loadingOnlineCompetitors = true;
        competitorsLoaded = false;
    }

    void LoadCompetitorsComplete()
    {
        competitorsLoaded = true;
        loadingOnlineCompetitors = false;
        // If GoForward showed the loading overlay while waiting, the finished load continues to
        // the race on its own; the flag is cleared first so this happens once.
        if (loadOverlayOpened)
        {
            loadOverlayOpened = false;
            GoToRace();
        }
    }

    public void PlayEffect()
	{
        if (this.upgradeEffect != null)
		{
			// Stopping first restarts the effect from its beginning if it was still playing; the
			// sound plays only when an effect is assigned.
			this.upgradeEffect.Stop();
			this.upgradeEffect.Play();
			PlayAudio("UpgradePurchased");
		}
	}

	#region "Continue" and "Cancel" buttons

	// Cancel/back button on the top left
    public void GoBack()
    {
    }

    /// <summary>
    /// ValidateBikeCCs gets the dialog callback and must return true to continue. With no load
    /// running, or a load already complete, the race starts now; with a load still running, the
    /// loading overlay is shown and LoadCompetitorsComplete starts the race later.
    /// </summary>
    public void GoForward()
    {
		if (ViewModel != null && ViewModel.ValidateBikeCCs(BikeCCsRequirementsNotMetDialogResult))
		{
            if (loadingOnlineCompetitors)
            {
                if (competitorsLoaded)
                {
                    loadOverlayOpened = false;
					GoToRace();
                }
                else
                {
                    loadOverlayOpened = true;
                    mainFSM.SendEvent("ShowLoadingOverlay");
                }
            }
            else
            {
                loadOverlayOpened = false;
                GoToRace();
            }
        }
    }

    bool loadOverlayOpened = false;

    /// <summary>
    /// Ignored while a load screen is already loading, which keeps LoadRace from being subscribed
    /// twice; the race itself starts only once the fade-in finishes.
    /// </summary>
    void GoToRace()
    {
        if (!LoadScreenController.Instance.IsLoading)
        {
            LoadScreenController.onLoadscreenFadeInComplete += LoadRace;
            LoadScreenController.Instance.OpenLoadscreen(null);
        }
    }

    void LoadRace()
    {
        // Unsubscribes itself first so one fade-in triggers exactly one race load.
        LoadScreenController.onLoadscreenFadeInComplete -= LoadRace;
        StoreViewModel.GoToRace();
    }

    /// <summary>
    /// A true result broadcasts LoadBikeStore to every FSM and closes this screen; false leaves it
    /// open.
    /// </summary>
    void BikeCCsRequirementsNotMetDialogResult(bool result)
    {
		if(result)
		{
            PlayMakerFSM.BroadcastEvent("LoadBikeStore");
			HideUI();
		}
    }

    #endregion

    #region Refresh

    Vector3 startingUpgradePanelScale;

    /// <summary>
    /// Reset at the start of RefreshParamsCR, set true by each refreshed stat below its maximum,
    /// and read afterwards to decide tutorial mode.
    /// </summary>
    bool currentBikeCanUpgrade = false;
	
	/// <summary>
	/// paramID picks the cached variable set to write: 0 speed, 1 acceleration, 2 steering, 3
	/// turbo. The FSM receives max and current level, the next upgrade index, the selected flag and
	/// a price string.
	/// </summary>
	void RefreshParameter(PlayMakerFSM statFSM, VehicleParameter statParam, int paramID)
	{
        if (statParam == null)
        {
            Quavarel.LogWarning("Omega: Received null parameter");
            return;
        }

		FsmInt maxLevelVariable = null;
		FsmInt currentLevelVariable = null;
		FsmInt specialPositionVariable = null;
		FsmBool selectedVariable = null;
		FsmString upgradePriceVariable = null;

		switch (paramID)
		{
			case 0:
				maxLevelVariable = maxLevelVariableSpeed;
				currentLevelVariable = currentLevelVariableSpeed;
				specialPositionVariable = specialPositionVariableSpeed;
				selectedVariable = selectedVariableSpeed;
				upgradePriceVariable = upgradePriceSpeed;
				break;
			case 1:
				maxLevelVariable = maxLevelVariableAcceleration;
				currentLevelVariable = currentLevelVariableAcceleration;
				specialPositionVariable = specialPositionVariableAcceleration;
				selectedVariable = selectedVariableAcceleration;
				upgradePriceVariable = upgradePriceAcceleration;
				break;
			case 2:
				maxLevelVariable = maxLevelVariableSteer;
				currentLevelVariable = currentLevelVariableSteer;
				specialPositionVariable = specialPositionVariableSteer;
				selectedVariable = selectedVariableSteer;
				upgradePriceVariable = upgradePriceSteer;
				break;
			case 3:
				maxLevelVariable = maxLevelVariableTurbo;
				currentLevelVariable = currentLevelVariableTurbo;
				specialPositionVariable = specialPositionVariableTurbo;
				selectedVariable = selectedVariableTurbo;
				upgradePriceVariable = upgradePriceTurbo;
				break;
		}
	
		maxLevelVariable.Value = statParam.MaxLevel;
		currentLevelVariable.Value = statParam.ParameterLevel;
		// -1 tells the FSM that the stat has no upgrade levels.
		if(statParam.UpgradeLevels != null && statParam.UpgradeLevels.Length >= 1)
			specialPositionVariable.Value = statParam.GetNextUpgradeLevelValueIndex();
		else
			specialPositionVariable.Value = -1;
		selectedVariable.Value = true;
		// A zero cost shows the localized FREE text rather than "0".
		if(statParam.NextUpgradeCost == 0)
			upgradePriceVariable.Value = Language.Get("FREE", "General");
		else
			upgradePriceVariable.Value = statParam.NextUpgradeCost.ToString();
	}

    /// <summary>
    /// Any stat below its maximum marks the bike as upgradable, e.g. level 3 of 5 sets
    /// currentBikeCanUpgrade, while 5 of 5 leaves it as it was. After the row updates, mainFSM
    /// receives NewUpgradeRefreshFinished, once per refreshed stat.
    /// </summary>
    void RefreshParameter(BikeUpgradeParameterUI paramUI,VehicleParameter statParam)
    {
        if (statParam == null)
        {
            Quavarel.LogWarning("Omega: Received null parameter");
            return;
        }
		
		if(statParam.ParameterLevel < statParam.MaxLevel)
			currentBikeCanUpgrade = true;

        // The cost is cast to int for the row controller.
        paramUI.Refresh(statParam.ParameterLevel, statParam.MaxLevel, (int)statParam.NextUpgradeCost);

        mainFSM.SendEvent("NewUpgradeRefreshFinished");
    }
	
	void RefreshParameters()
	{
		StartCoroutine(RefreshParamsCR());
    }
	
	/// <summary>
	/// The header values are written in the calling frame, then one frame passes before each stat
	/// row. currentBikeCanUpgrade is reset before the rows and read after them, so the tutorial
	/// decision at the end depends on this order.
	/// </summary>
	public IEnumerator RefreshParamsCR()
	{
       vehicleNameVar.Value = MotorcycleToUse.Name;

		if (ViewModel != null && ViewModel.PlayerSelectedVehicle != null)
		{
			// e.g. a bike with 125 cylinders shows "125cc".
			currentMotoCCVariable.Value = ViewModel.PlayerSelectedVehicle.Cylinders.ToString() + "cc";
		    Debug.Log("currentMotoCCVariable = " + currentMotoCCVariable.Value); 
		}
		
		if (ViewModel != null && ViewModel.RaceEvent != null)
		{
			eventMotoCCcapVariable.Value = ViewModel.RaceEvent.EventParameterCap.CcCap.ToString() + "cc";
		    Debug.Log("eventMotoCCcapVariable = " + eventMotoCCcapVariable.Value); 
		
			// The bike counts as nerfed when the event cap is below its cc, e.g. cap 250 with a
			// 450cc bike gives true; an equal cap gives false.
			if (ViewModel.RaceEvent.EventParameterCap.CcCap < ViewModel.PlayerSelectedVehicle.Cylinders)
			{
				isMotoNerfVariable.Value = true;
			}
			else
			{
				isMotoNerfVariable.Value = false;
			}
			Debug.Log("isMotoNerfVariable = " + isMotoNerfVariable.Value);
		}
		
		currentBikeCanUpgrade = false;

		// Fetched again from mainFSM on every refresh.
		tutorialMode = this.mainFSM.FsmVariables.GetFsmBool(tutorialModeVariableName);
		// Provisional value from PlayerPrefs; it is replaced after the stat rows are refreshed.
		if(PlayerPrefs.GetInt("BikeUpgradeTutorialComplete", 0) == 0)
			tutorialMode.Value = true;
		else
			tutorialMode.Value = false;

		if(DiscountManager.Instance != null)
		{
			if(DiscountManager.Instance.bikeUpgradeDiscountPercentage > 0.0f)
			{
				Quavarel.Log("-->> has discount");
				// The percentage is a fraction, e.g. 0.25 becomes 25 and the label "-25%". If
				// DiscountManager has no instance, both discount variables keep their previous
				// values.
				float discountInt = DiscountManager.Instance.bikeUpgradeDiscountPercentage * 100.0f;
				hasDiscountVariable.Value = true;
				discountTextVariable.Value = "-" + discountInt.ToString() + "%";
			}
			else
			{
				Quavarel.Log("-->> dont has discount");
				hasDiscountVariable.Value = false;
			}
		}

		// Each yield waits one frame, spreading the row refreshes across frames.
		yield return null; 
        RefreshParameter(speedParamController,      SpeedParam);

		yield return null;
		RefreshParameter(accelerationParamController, AccelParam);
		
		yield return null;
		RefreshParameter(turboParamController,        TurboParam);
		
		

		// Tutorial mode stays on only if the tutorial was never completed and at least one
		// refreshed stat can still be upgraded; e.g. a new player whose refreshed stats are all
		// maxed gets no tutorial.
		if(PlayerPrefs.GetInt("BikeUpgradeTutorialComplete", 0) == 0)
		{
			if(currentBikeCanUpgrade)
			{
				tutorialMode.Value = true;
			}
			else
			{
				tutorialMode.Value = false;
			}
		}
		else
		{
			tutorialMode.Value = false;
		}

		// Recounted before the New counts are read, so the badges match the current unlocks.
		StoreNotificationManagerInstance.CountAllUnlockedItems();
		// Each badge hides at zero and otherwise shows the count as its label.
		if(StoreViewModel.NewChimpWareCount > 0)
		{
			chimpWareBadge.SetActive(true);
			chimpWareBadgeLabel.text = StoreViewModel.NewChimpWareCount.ToString();
		}
		else
		{
			chimpWareBadge.SetActive(false);
		}

		if(StoreViewModel.NewBikeWareCount > 0)
		{
            bikeWareBadge.SetActive(true);
			bikeWareBadgeLabel.text = StoreViewModel.NewBikeWareCount.ToString();
        }
		else
		{
            bikeWareBadge.SetActive(false);
		}
	}
	#endregion

	#region Button Events

    /// <summary>
    /// statID is cast straight to VehicleParameterType, so button IDs must use that enum's numeric
    /// values.
    /// </summary>
    public void SelectStat(int statID)
    {
        StoreViewModel.SelectedParameterToUpgrade = (VehicleParameterType)statID;
        Refresh();
    }

	/// <summary>
	/// Uses 1-based IDs: 1 speed, 2 acceleration, 3 steering, 4 turbo; any other value does
	/// nothing.
	/// </summary>
	public void PurchaseUpgradeByID(int ID)
	{
		switch (ID)
		{
		case 1:
			PurchaseUpgrade(this.SpeedParam);
			break;
		case 2:
			PurchaseUpgrade(this.AccelParam);
			break;
		case 3:
			PurchaseUpgrade(this.SteerParam);
			break;
		case 4:
			PurchaseUpgrade(this.TurboParam);
			break;
		}
	}

    /// <summary>
    /// Does nothing if the store model or parameter is null; everything after the purchase runs
    /// only inside the callback and only on success.
    /// </summary>
    public void PurchaseUpgrade(VehicleParameter parameter)
    {
		if (StoreViewModel != null && parameter != null)
        {
			StoreViewModel.BuyParameterUpgrade(parameter, MotorcycleToUse.Name, actionResult =>{ 
       		    if (actionResult)
				{
					// The vehicle is rebuilt only when the check reports that a part's mesh
					// changed.
					StoreViewModel.CheckPartMeshUpgrade(partUpgraded => {
            	        if (partUpgraded)
                	    {
                    	    StoreViewModel.ForceReinstanceVehicle();
                    	}
        			});

					Refresh();
					PlayEffect();
					MapAvatarControllerInstance.PlayCheerAnimation();
					mainFSM.SendEvent("UpgradePurchased");
					// Marks the tutorial complete after the first successful purchase, so later
					// refreshes switch tutorial mode off.
					PlayerPrefs.SetInt("BikeUpgradeTutorialComplete", 1);
				}
    	    });
        }
    }

    /// <summary>
    /// Only a confirmed result sends the FSM to the IAP store; a cancel leaves the screen as it is.
    /// </summary>
    void GoToAIPConfirmationResult(bool ok)
    {
        if (ok)
        {
            mainFSM.SendEvent("GoToIAPStore");
        }
    }
    #endregion Button Events

    #region Information Overlay

    public void ToogleMapGestures(bool state)
    {
        if (state)
        {
        }
    }

	/// <summary>
	/// Titles and messages are fixed English strings; None or any unlisted type shows an empty
	/// title and message. Only the button labels are localized.
	/// </summary>
	public void ShowStatExplanation(VehicleParameterType parameterType)
	{
		string title = string.Empty;
		string message = string.Empty;
		switch (parameterType)
		{
			case VehicleParameterType.Acceleration:
				title = "Acceleration";
				message = "Increases your bike's acceleration";
				break;
			case VehicleParameterType.Turbo:
				title = "Boost";
				message = "Increases your bike's boost capacity";
				break;
			case VehicleParameterType.Handling:
				title = "Steering";
				message = "Improves your bike's steering and lane change speed";
				break;
			case VehicleParameterType.Speed:
				title = "Speed";
				message = "Increases your bike's top speed";
				break;
		}

		DialogBox.ShowDialog(title,
		                     message,
		                     true,
		                     true,
		                     Quavarel.Language.Get("OK"),
		                     false,
		                     Quavarel.Language.Get("CANCEL", "General"),
		                     true,
		                     null);
	}

	/// <summary>
	/// The id is cast straight to the enum, so it follows the enum's numbering rather than the
	/// 1-based IDs of PurchaseUpgradeByID.
	/// </summary>
	public void ShowStatExplanationByStatID(int id)
	{
		VehicleParameterType param = (VehicleParameterType)id;
		ShowStatExplanation(param);
	}

	#endregion Information Overlay

	/// <summary>
	/// Plays the clip by name through the assigned audio manager.
	/// </summary>
	public void PlayAudio(string clipName)
    {
		audioManager.Play(clipName);
	}

	#region Animation	
	/// <summary>
	/// A punch named "pulsate" of startsPanelShakeScaleAmount on each axis, lasting one second
	/// after a one-second delay and looping until StopBikeParamsPulsate.
	/// </summary>
	public void StartBikeParamsPulsate()
	{
		Vector3 amount = new Vector3(startsPanelShakeScaleAmount, startsPanelShakeScaleAmount, startsPanelShakeScaleAmount);
		iTween.PunchScale(upgradeStatsPanelObject, iTween.Hash("name",
		                                                       "pulsate",
		                                                       "amount",
		                                                       amount,
		                                                       "time",
		                                                       1,
		                                                       "delay",
		                                                       1,
		                                                       "looptype",
		                                                       "loop"));
	}
	
	public void StopBikeParamsPulsate()
	{
		// Stopping can leave the panel at a mid-punch scale, so the scale saved in Start is
		// restored.
		iTween.Stop(upgradeStatsPanelObject);
		upgradeStatsPanelObject.transform.localScale = startingUpgradePanelScale;
	}
	#endregion
	
	void OnBackStateChange(AndroidSoftkeyController.UIState state)
	{
		// Enabled only while BikeUpgrade is the current softkey state, so Update does not handle
		// Escape for other screens.
		this.enabled = state == AndroidSoftkeyController.UIState.BikeUpgrade;
	}
	
	private void Update ()
    {      
        if(Input.GetKeyDown(KeyCode.Escape))
        {
            // The back key closes the screen only when mainFSM is active and tutorial mode is off,
            // so the tutorial cannot be skipped this way.
            if(mainFSM != null && mainFSM.isActiveAndEnabled && !tutorialMode.Value)
            {
				mainFSM.SendEvent("CloseBikeUpgradePressed");
            }
        }
		
		// Polls the screen orientation each frame as well as the event; orientations other than
		// Portrait and LandscapeLeft leave the flag unchanged.
		if ( OrientationCheck.IsPortraitEnabled )
		{
			if (Screen.orientation == ScreenOrientation.Portrait)
				isPortraitVariable.Value = true;
			if (Screen.orientation == ScreenOrientation.LandscapeLeft)
				isPortraitVariable.Value = false;
		}
    }
}
