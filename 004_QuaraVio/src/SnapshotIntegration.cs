/*
 * Runs the in-race snapshot screen: it pauses and mutes the game when the screen opens, shows the
 * captured picture, and shares it either through ShareManager or by posting a PNG to Facebook's
 * me/photos endpoint. Control moves mostly through PlayMaker events sent to mainFSM, plus static
 * hooks: TakeSnapshot.onPictureTaken fills the RawImage, FacebookLoginEvent starts a snapshot, and
 * AndroidSoftkeyController state switches Update on and off. Services are resolved lazily from
 * C2gs and cached in private fields. A Facebook post ends in HandleResult, which shows either a
 * success dialog that closes the screen or a failure dialog whose confirm button retries the post.
 */
using System;
using System.Collections;
using QuaraVio.Core;
using QuaraVio.Core.Audio;
using QuaraVio.Core.Audio.Events;
using QuaraVio.Core.EventAggregator;
using QuaraVio.Core.Interfaces;
using QuaraVio.Contracts.Trace;
using QuaraVio.Core.Facebook.Events;
using QuaraVio.Contracts.UI;
using QuaraVio.NitroChimpWT;
using QuaraVio.NitroChimpWT.UI.Settings.ViewModels;
using QuaraVio.NitroChimpWTCore.Controllers;
using HutongGames.PlayMaker;
using UnityEngine;
using UnityEngine.UI;
using Facebook.Unity;
using QuaraVio.ObmeZaWTCore.Controllers;

public class SnapshotIntegration : MonoBehaviour
{
	protected ISocial Social
	{
		get
		{
			// While ISocial is not registered this returns null and tries the lookup again on
			// every access; after one successful resolve the cached instance is reused.
			if (social == null && C2gs.CanResolve<ISocial>()) 
			{
				social = C2gs.Resolve<ISocial>();
			}
			return social;
		}
	}
	public IDialogBox DialogBox
	{
		get
		{
			if (dialogBox == null && C2gs.CanResolve<IDialogBox>()) 
			{
				dialogBox = C2gs.Resolve<IDialogBox>();
			}
			return dialogBox;
		}
	}
	public AudioMaster AudioMaster
	{
		get
		{
			// Unlike the other getters this never returns null: when no AudioMaster is registered
			// it creates one and registers it as the singleton, so later resolves share that same
			// instance.
			if (audioMaster == null) 
			{
				if (C2gs.CanResolve<AudioMaster>()) 
				{
					audioMaster = C2gs.Resolve<AudioMaster>();
				} 
				else 
				{
					audioMaster = new AudioMaster();
					C2gs.RegisterSingleton(audioMaster);
				}
			}
			return audioMaster;
		}
	}
	private TrackController TrackController
	{
		get
		{
			// A disposed controller is replaced by a fresh resolve when C2gs can supply one;
			// otherwise the cached instance is returned as is.
			if (trackController == null || (trackController != null && trackController.IsDisposed)) 
			{
				if (C2gs.CanResolve<TrackController>()) 
				{
					trackController = C2gs.Resolve<TrackController>();
				}
			}
			return trackController;
		}
	}
	public SettingsViewModel ViewModel
	{
		get
		{
			if (viewModel == null || (viewModel != null && viewModel.IsDisposed)) 
			{
				if (C2gs.CanResolve<SettingsViewModel>()) 
				{
					viewModel = C2gs.Resolve<SettingsViewModel>();
					// Unlike TrackController, this returns null rather than a disposed view model,
					// both when nothing can be resolved and when the resolved instance is already
					// disposed.
					if ((viewModel != null) && (viewModel.IsDisposed)) viewModel = null;
				}
				else
				{
					viewModel = null;
				}
			}
			return viewModel;
		}
	}
	public PlayMakerFSM mainFSM;
	public RawImage image;
	public AspectRatioFitter ratio;
	public InputField inputField;
	public Image flash;
	public AudioManager audioFlash;
	public Text[] text;
	
	private Sprite newSprite;

	private ISocial social;
	private IDialogBox dialogBox;
	private AudioMaster audioMaster;
	private TrackController trackController;
	private SettingsViewModel viewModel;

	private ProfileExperienceManager profileExperienceManager;
	public ProfileExperienceManager ProfileExperienceManager
	{
		get
		{
			if (profileExperienceManager == null) 
			{
				// Taken from the HUD singleton the first time it exposes one; OnDestroy clears the
				// cache.
				if (GameHudViewModel.Instance != null && GameHudViewModel.Instance.ProfileExperienceManager != null)
				{
					profileExperienceManager = GameHudViewModel.Instance.ProfileExperienceManager;
				}
			}
			return profileExperienceManager;
		}
	}

	private ProfileManager profileManager;
	public ProfileManager ProfileManager
	{
		get
		{
			if (profileManager == null) 
			{
				if (GameHudViewModel.Instance != null && GameHudViewModel.Instance.ProfileManager != null)
				{
					profileManager = GameHudViewModel.Instance.ProfileManager;
				}
			}
			return profileManager;
		}
	}

	void Awake () 
	{
		// Both subscriptions are removed in OnDestroy so the static event and the aggregator stop
		// calling this object once it is destroyed.
		TakeSnapshot.onPictureTaken += OnPictureTaken;

		C2gs.EventAggregator.GetEvent< FacebookLoginEvent >().Subscribe(OnFacebookLogin);
	}

	void Start () 
	{
		// Update stays off until OnBackStateChange reports one of the two snapshot states, so
		// Escape is ignored elsewhere.
		enabled = false;

		AndroidSoftkeyController.onStateChange += OnBackStateChange;
	}

	void OnDestroy()
	{
		AndroidSoftkeyController.onStateChange -= OnBackStateChange;
		
		profileExperienceManager = null;
		profileManager = null;

		TakeSnapshot.onPictureTaken -= OnPictureTaken;

		C2gs.EventAggregator.GetEvent< FacebookLoginEvent >().Unsubscribe(OnFacebookLogin);
	}

	public void BringIn()
	{
		mainFSM.SendEvent("BringIn");
	}
	public void SnapshotInit()
	{
		PauseGame.Pause();
		C2gs.EventAggregator.GetEvent< MasterMuteSFXEvent >().Publish(true);
		
		// The lookup runs when the 0.2 s timer fires, not now, so it uses whatever controller
		// exists at that moment.
		C2gs.Timer.ScheduleTimeEvent(() =>
		{
			if (TrackController != null)
			{
				TrackController.PlayerVehicle.MyTransform.
				BroadcastMessage("FollowImmediate");
			}
		}, 0.2f);
	}
	public void Dismiss()
	{
		// Undoes SnapshotInit's pause and SFX mute, discards the captured image and the shared
		// copy, and restores the race HUD.
		PauseGame.Unpause();
		C2gs.EventAggregator.GetEvent< MasterMuteSFXEvent >().Publish(false);
		TakeSnapshot.Instance.CleanSnapshot();
		ShareManager.DeleteSnapshot();
		mainFSM.SendEvent("Dismiss");
		PlayMakerFSM.BroadcastEvent("ShowRaceHud");
		BulletTimeSnapshot.Instance.StopBulletTimeSnapshot();
	}
	public void Snapshot()
	{
		mainFSM.SendEvent("Dismiss");
		// The coroutine only reaches ShareSnapshot after a one-frame yield, so
		// BulletTimeSnapshot.TakeSnapshot on the next line runs first.
		StartCoroutine("ShowShareCor");
		BulletTimeSnapshot.Instance.TakeSnapshot();
	}
	private void OnFacebookLogin()
	{
		StartCoroutine("SnapshotCor");
	}

	IEnumerator SnapshotCor()
	{
		yield return null;
		Snapshot();
	}
	private void ConnectFbResult(bool confirm)
	{
		if (confirm && ViewModel != null)
		{
			ViewModel.FacebookOffToOn();
		}
	}
	public void Flash()
	{
		flash.gameObject.SetActive(true);
		// The third argument makes the fade ignore time scale, so the overlay still fades out over
		// 0.6 s while the game is paused.
		flash.CrossFadeAlpha(0f, 0.6f, true);
		audioFlash.PlayAllClips();
	}
	IEnumerator ShowShareCor()
	{
		yield return null;
		// ReportShareAnalytic gets whatever string ShareManager supplies; when sharing completes,
		// unused assets are unloaded and a collection is forced before returning to the snapshot
		// panel.
		ShareManager.ShareSnapshot(ReportShareAnalytic, () =>
		{
			Resources.UnloadUnusedAssets();
			System.GC.Collect();
			BackToSnapshot();            
		});
	}
	public void BackToSnapshot()
	{
		// The share panel is dismissed before the snapshot panel is brought back in.
		mainFSM.SendEvent("DismissShare");
		mainFSM.SendEvent("BringIn");
	}
	public void PostFacebook()
	{
		if(Social.PublishPermission)
		{
			StartCoroutine("PostFacebookCor");
		}
		else
		{
			// The post is started in the callback whatever operationComplete reports.
			Social.LoginPublishAsync((bool operationComplete) => 
               {
				StartCoroutine("PostFacebookCor");
			});
		}
	}
	void OnPictureTaken()
	{
		if(TakeSnapshot.Instance.Snapshot != null)
		{
			newSprite = Sprite.Create(TakeSnapshot.Instance.Snapshot, new Rect(0f, 0f, TakeSnapshot.Instance.Snapshot.width,TakeSnapshot.Instance.Snapshot.height), new Vector2(0.5f, 0.5f));
			image.texture = TakeSnapshot.Instance.Snapshot;
			// The aspect ratio comes from the screen, not the texture: a 1920x1080 screen gives
			// 1.777.
			ratio.aspectRatio = (float)Screen.width / (float)Screen.height;
		}
	}
	IEnumerator PostFacebookCor()
	{
		yield return new WaitForEndOfFrame();
		
		if(TakeSnapshot.Instance.Snapshot != null)
		{
			// An empty name falls through to the OTHER platform in ReportShareAnalytic, not
			// FACEBOOK.
			ReportShareAnalytic(string.Empty);
			mainFSM.SendEvent("ShowConnecting");
			byte[] screenshotbytes = TakeSnapshot.Instance.Snapshot.EncodeToPNG();
			WWWForm form = new WWWForm();
			form.AddBinaryData("image", screenshotbytes,"Super Nitro Chimp.png");
			form.AddField("message", inputField.text);
			FB.API( "me/photos", HttpMethod.POST, HandleResult, form);
		}
	}
	private void ReportShareAnalytic(string sharingActivityName)
	{
		// The first substring match in the lower-cased name wins: "com.facebook.katana" gives
		// FACEBOOK; a name containing both "twitter" and "mail" gives TWITTER; an empty or
		// unmatched name gives OTHER.
		ReportAnalytics.DDNASocialPlatform socialPlatfom = ReportAnalytics.DDNASocialPlatform.OTHER;
		string str = string.Empty;

		if (!string.IsNullOrEmpty(sharingActivityName))
		{
			str = sharingActivityName.ToLowerInvariant();
		}

		if (str.Contains("facebook"))
		{
			socialPlatfom = ReportAnalytics.DDNASocialPlatform.FACEBOOK;
		}
		else if (str.Contains("twitter"))
		{
			socialPlatfom = ReportAnalytics.DDNASocialPlatform.TWITTER;
		}
		else if (str.Contains("camera") || str.Contains("gallery")) 
		{
			socialPlatfom = ReportAnalytics.DDNASocialPlatform.GALLERY;
		}
		else if (str.Contains("mail")) 
		{
			socialPlatfom = ReportAnalytics.DDNASocialPlatform.MAIL;
		}
		var traceParameters = new TraceContextParameterCollection();
		traceParameters.Add(new TraceContextParameter("platform", ReportAnalytics.GetDDNAPlatformName()));
		traceParameters.Add(new TraceContextParameter("socialPlatform", socialPlatfom.ToString()));
		
		if (ProfileExperienceManager != null) 
		{
			// userXP is progress through the current level as a percentage rounded up: a progress
			// of 0.423 becomes 42.3 and then 43.
			int expLevelProgress = Mathf.CeilToInt (ProfileExperienceManager.GetCurrentLevelProgress (ProfileManager.CurrentPlayerProfile.Resources.Experience.Quantity) * 100f);
			traceParameters.Add (new TraceContextParameter ("userLevel", ProfileExperienceManager.CurrentPlayerLevel));
			traceParameters.Add (new TraceContextParameter ("userXP", expLevelProgress));
		}
		
		C2gs.LogAnalytic("share", traceParameters);
	}
	protected void HandleResult(IResult result)
	{
		// Success requires a non-null result with no error, not cancelled, and a non-empty
		// RawResult; every other case shows the failure dialog, and HideConnecting is sent either
		// way.
		bool isSuccess = true;
		if (result == null)
		{
			isSuccess = false;
		}
		else if (!String.IsNullOrEmpty(result.Error))
		{
			isSuccess = false;
		}
		else if (result.Cancelled)
		{
			isSuccess = false;
		} 
		else if (!String.IsNullOrEmpty(result.RawResult))
		{
			isSuccess = true;
		}
		else
		{
			isSuccess = false;
		}
		
		if(isSuccess == true)
		{
			DialogSuccess();
		}
		else
		{
			DialogFailed();
		}
		
		mainFSM.SendEvent("HideConnecting");
	}
	private void DialogFailed()
	{
		if(DialogBox != null)
		{
			DialogBox.ShowDialog(
				C2gs.Language.Get("EGM1_ALERT_TITLE", "EndgameM1"), 
				C2gs.Language.Get("POST_FAILED", "General"), 
				false, 
				true, 
				C2gs.Language.Get("OK", "General"), 
				true, 
				C2gs.Language.Get("CANCEL", "General"), 
				false, 
				true, 
				DialogFailedResult);
		}
	}
	private void DialogFailedResult(bool confirm)
	{
		if(confirm == true)
		{
			// Confirming the failure dialog retries the whole post, including the permission check
			// in PostFacebook.
			PostFacebook();
		}
	}
	private void DialogSuccess()
	{
		DialogBox.ShowDialog(
				C2gs.Language.Get("EGM1_ALERT_TITLE", "EndgameM1"), 
				C2gs.Language.Get("POST_SUCCESS", "General"), 
				true, 
				true, 
				C2gs.Language.Get("OK", "General"), 
				false, 
				string.Empty, 
				true, 
				DialogSuccessResult);
	}
	private void DialogSuccessResult(bool confirm)
	{
		// The confirm flag is ignored: closing the success dialog always hides the share panel and
		// runs Dismiss.
		mainFSM.SendEvent("DismissShare");
		Dismiss();
	}
	void OnBackStateChange( AndroidSoftkeyController.UIState state )
	{       
		enabled = ( state == AndroidSoftkeyController.UIState.Snapshot || 
		           state == AndroidSoftkeyController.UIState.SnapShotShare);
	}

	void Update()
	{
		if ( Input.GetKeyDown( KeyCode.Escape ) )
		{
			var currentState = AndroidSoftkeyController.State;
			// On the share panel Escape reverts the softkey state and returns to the snapshot; in
			// the only other state that enables Update (Snapshot) it closes the whole screen.
			switch( currentState )
			{
			case AndroidSoftkeyController.UIState.SnapShotShare:
				AndroidSoftkeyController.RevertState();
				BackToSnapshot();
				
				break;
			default:
				Dismiss();
				break;
			}
		}
	}
}
