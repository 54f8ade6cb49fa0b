/*
 * Runs the map scene's screen flow through its PlayMaker FSM. EvaluateFirstTransition starts a
 * half-second coroutine that chooses between the tutorial, the bike store and the map HUD. It
 * reads two one-shot flags on PersistentVariables and then restores them to their defaults, store
 * off and HUD on. EnableUnlockedItemsUI makes the same store or HUD choice unless a level-up panel
 * takes precedence. The class also gates the launch interstitial with PlayerPrefs keys and an ad
 * cooldown, and exposes gesture, camera and daily-reward toggles to the FSM.
 */
using QuaraVio.Core;
using QuaraVio.NitroChimpWT;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TapjoyUnity;
using DeltaDNA;
using QuaraVio.NitroChimpWTCore;
using QuaraVio.NitroChimpWTCore.Events;
using QuaraVio.NitroChimpWTCore.Model;
using QuaraVio.NitroChimpWT.Map;
using QuaraVio.Contracts.Trace;
using QuaraVio.NitroChimpWT.Cameras;
using QuaraVio.NitroChimpWTCore.Controllers;

/// <summary>
/// Map-scene flow controller. It picks the first screen after loading (tutorial, store or map HUD)
/// and gates the launch interstitial. Services are resolved lazily and may be null if Quavarel
/// cannot resolve them.
/// </summary>
public class MapFlowIntegration : MonoBehaviour
{
    #region Private variables

    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so Instance is null outside this component's
    /// lifetime.
    /// </summary>
    private static MapFlowIntegration instance;

    public PlayMakerFSM mainFSM;

    private StoreSpotlightCamera spotlightCamera;
    private TJPlacement messageOfTheDay;
    private const string interstitialTag = "nitrochimp_launch";
    private PersistentVariables persistentVariables;
    private FingerGestureController gesturesController;
    private PlayerResources currentPlayerResources;
    private ProfileManager profileManager;

    #endregion

    #region Properties

    public static MapFlowIntegration Instance
    {
        get
        {
            return instance;
        }
    }

    public PersistentVariables PersistentVariablesInstance
    {
        get
        {
            // Each lazy getter caches a service only after it resolves; while resolution fails it
            // returns null and tries again on the next access.
            if (persistentVariables == null)
            {
                if (Quavarel.CanResolve<PersistentVariables>())
                {
                    persistentVariables = Quavarel.Resolve<PersistentVariables>();
                }
            }
            return persistentVariables;
        }
    }

    private FingerGestureController GesturesController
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

	public PlayerResources CurrentPlayerResources
	{
		get
		{
			// Refetched on every access while a ProfileManager exists; otherwise the last cached
			// value, possibly null, is returned.
			if (ProfileManager != null)
			{
				currentPlayerResources = ProfileManager.CurrentPlayerProfile.Resources;
			}
			return currentPlayerResources;
		}
	}

	public ProfileManager ProfileManager
	{
		get
		{
			if (profileManager == null)
			{
				if (Quavarel.CanResolve<ProfileManager>())
				{
					profileManager = Quavarel.Resolve<ProfileManager>();
				}
			}
			return profileManager;
		}
	}

    public StoreSpotlightCamera SpotlightCamera
    {
        get
        {
            if (spotlightCamera == null)
            {
                if (Quavarel.CanResolve<StoreSpotlightCamera>())
                {
                    spotlightCamera = Quavarel.Resolve<StoreSpotlightCamera>();
                }
            }
            return spotlightCamera;
        }
    }

    #endregion

    #region Mono methods

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Fetching at start gives the ad time to load, so IsAvailable in OpenInterstitial can be true
    /// when the gate is checked.
    /// </summary>
    void Start()
    {
        // Ads
        Heyzap.HZInterstitialAd.Fetch(interstitialTag);
    }

    void OnDestroy()
    {
       instance = null;
    }
    #endregion

    #region Public methods

    public void EnableUnlockedItemsUI()
	{
        // A pending level-up broadcasts "BringPanel" to every FSM and leaves both map-load flags
        // untouched for a later call.
        if (UnlockedItemsController.leveledUp)
        {
            PlayMakerFSM.BroadcastEvent("BringPanel");
        }
        else
        {
            if (PersistentVariablesInstance.OpenStoreOnMapLoad)
            {
                LoadBikeStore();
            }
            else if (PersistentVariablesInstance.ShowMapHUDOnMapLoad && !UnlockedItemsNotificatorIntegration.isLevelupPreview)
            {
                Quavarel.Log("-->> load map on unlock ui");
                mainFSM.SendEvent("LoadMapHUD");
            }

            // The flags are one-shot: after being read they go back to store off and HUD on, so
            // the next map load shows the HUD by default.
            PersistentVariablesInstance.OpenStoreOnMapLoad = false;
            PersistentVariablesInstance.ShowMapHUDOnMapLoad = true;
        }
	}

    public void OpenInterstitial()
    {
        // Three PlayerPrefs gates must pass: LoadFromStart is still 0 (a missing key reads as 0),
        // interstitials are not switched off, and the tutorial is complete. For example, a first
        // launch with TutorialComplete unset fails the third test and shows nothing.
        if (PlayerPrefs.GetInt("LoadFromStart") == 0 && PlayerPrefs.GetInt("DontShowInterstitial", 0) != 1 && PlayerPrefs.GetInt("TutorialComplete", 0) > 0)
        {
            if (TapjoyStaticController.Instance.AdCooldownMet())
            {
                Quavarel.Log("-->> Show interstitial");

                Heyzap.HZInterstitialAd.AdDisplayListener adDisplayListener = delegate(string adState, string adTag)
                {
                    if (adState.Equals("hide"))
                    {
                    }
                    if (adState.Equals("failed"))
                    {

                    }
                };

                if (Heyzap.HZInterstitialAd.IsAvailable(interstitialTag))
                {
                    StartCoroutine(ShowInterstitialWithDelay());
                }
            }
            // Set once the gates pass, whether or not an ad was shown, so later calls skip the
            // interstitial until LoadFromStart is set back to 0.
            PlayerPrefs.SetInt("LoadFromStart", 1);
        }
    }

    IEnumerator ShowInterstitialWithDelay()
    {
        // The ad appears one second after the decision and is shown through TapjoyStaticController
        // with the same tag that Start fetched.
        yield return new WaitForSeconds(1f);
        TapjoyStaticController.Instance.ShowInterstitial(interstitialTag);
    }

    public void OpenMessageOfTheDay()
    {
    }

    IEnumerator WaitForContent(TJPlacement placement)
    {
        if (null != placement)
        {
            // Waits one frame, then polls once per second at most five times, giving content about
            // five seconds to load. A null placement, or content that is still not ready, shows
            // nothing.
            yield return null;

            int count = 0;
            while (!placement.IsContentReady() && count < 5)
            {
                count++;
                yield return new WaitForSeconds(1.0f);
            }

            if (placement.IsContentReady())
            {
                Quavarel.Log("-->> content ready");
                placement.ShowContent();
            }
        }
    }

    public void CheckOrientation()
    {
        if (OrientationCheck.Instance != null)
        {
            OrientationCheck.Instance.CheckOrientationChanges();
        }
    }

    public void EvaluateFirstTransition()
    {
        StartCoroutine(EvaluateFirstTransitionCR());
    }

    IEnumerator EvaluateFirstTransitionCR()
    {
        yield return new WaitForSeconds(0.5f);

        Quavarel.Log("-->> evaluate first transition");

		// Reaching past the first map point, or holding more than three event cups (4, say),
		// counts as finishing the tutorial, so such players skip it.
		if (NitroMapController.Instance.MapLevel.CurrentPointIndex > 0 || (CurrentPlayerResources != null && CurrentPlayerResources.EventsCups.Quantity > 3))
		{
			PlayerPrefs.SetInt("TutorialComplete", 1);
		}

        // A missing key reads as 0, so a fresh install is sent to the tutorial.
        if (PlayerPrefs.GetInt("TutorialComplete", 0) == 0)
        {
            // start tutorial
            mainFSM.SendEvent("LoadTutorial");
        }
        else
        {
            if (PersistentVariablesInstance.OpenStoreOnMapLoad)
            {
                LoadBikeStore();
            }
            else if (PersistentVariablesInstance.ShowMapHUDOnMapLoad)
            {
                Quavarel.Log("-->> evaluate first transition loadMap");
                mainFSM.SendEvent("LoadMapHUD");
            }
        }

        // The flags are reset on every path, including the tutorial one, so a pending store
        // request is dropped when the tutorial starts.
        PersistentVariablesInstance.OpenStoreOnMapLoad = false;
        PersistentVariablesInstance.ShowMapHUDOnMapLoad = true;
    }

    public void LoadBikeStore(bool tutorialMode = false)
    {
        // The flag is set before the event so the HUD can tell the store was opened;
        // MapHUDIntegration.BringIn clears it again.
        MapHUDIntegration.loadedStore = true;
        mainFSM.SendEvent("LoadBikeStore");
    }
	
	public void ToogleMapGestures(bool state)
	{
		if (GesturesController != null)
		{
			// true resumes map gestures and false pauses them; nothing happens if the controller
			// cannot be resolved.
			if (state)
			{
                GesturesController.Unpause();
			}
			else
			{
                GesturesController.Pause(true);
			}
		}
	}

	public void ToggleCharacterCamera(bool state)
	{
		if (state == false)
		{
			// Turning the character camera off hands the back key back to the Map state.
			AndroidSoftkeyController.State = AndroidSoftkeyController.UIState.Map;
		}
		if (CameraCharacterMapUI.Instance)
		{
			CameraCharacterMapUI.Instance.MyCamera.enabled = state;
		}
	}

    public void EvaluateAdsOffer()
    {
        // These forwarders call other integrations' Instance without a null check, so those
        // components must already exist in the scene.
        AdsIntegration.Instance.StartAdOfferEvaluation();
    }

    public void EvaluateMessageOfTheDay()
    {
        MessageOfTheDayIntegration.Instance.EvaluateMessageOfTheDay();
    }

    public void EvaluateDailyRewardTutorial()
    {
        DailyRewardIntegration.Instance.EvaluateDailyRewardTutorial();
    }

    public void EvaluateDailyReward()
    {
        DailyRewardIntegration.Instance.EvaluateDailyReward();
    }

    public void StartRotateSpotlightCamera()
    {
        if (SpotlightCamera != null)
        {
            SpotlightCamera.ActivateRotation();
        }
    }

    public void StopRotateSpotlightCamera()
    {
        if (SpotlightCamera != null)
        {
            SpotlightCamera.DeactivateRotation();
        }
    }

    public void ShowDaily()
    {
        DailyRewardIntegration.Instance.BringIn();
    }

    public void PauseMapGestures()
    {
        if (GesturesController != null)
        {
            GesturesController.Pause(true);
        }
    }

    public void UnpauseMapGestures()
    {
        if (GesturesController != null)
        {
            GesturesController.Unpause();
        }
    }
	#endregion
}
