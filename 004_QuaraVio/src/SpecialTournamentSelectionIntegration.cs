/*
 * Runs the special tournament selection screen and keeps its item list in step with the tournament
 * definitions. Awake registers this instance as a Quavarel singleton. Start caches two mainFSM
 * variables, turns off Update and builds the list. UpdateVariables pulls the definitions from
 * EndgameTournamentManager and brings the profile's badge records into line with them. It then
 * rebuilds the entries with their rewards, images and daily, pro and registered flags, and signals
 * eventsFSm. When there are no tournaments, CkeckTournamentServer polls every 0.5 s until
 * definitions arrive, and CheckTimeOut shows the buttons panel after 5 s. Update, which handles
 * Escape, is enabled only while the softkey state is SuperRaces.
 */
using UnityEngine;
using System;
using System.Collections;
using QuaraVio.NitroChimpWT;
using QuaraVio.NitroChimpWT.Map;
using QuaraVio.NitroChimpWTCore;
using QuaraVio.NitroChimpWTCore.Controllers;
using QuaraVio.NitroChimpWTCore.Model;
using HutongGames.PlayMaker;

public class SpecialTournamentSelectionIntegration : MonoBehaviour
{
	public PlayMakerFSM mainFSM;
	public PlayMakerFSM eventsFSm;
	
	FsmBool superRacesUnlockedVariable;
	FsmString tournamentDataVersionVariable;
	
	public UIPanel timeOutPanel;
	public UIPanel buttonsPanel;
	public UnityEngine.UI.Image loadingImage;

	/// <summary>
	/// Set once the definitions arrive; CheckTimeOut ends when it sees this flag.
	/// </summary>
	private bool stopCheckTimeOut = false;
	/// <summary>
	/// Keeps CheckTimeOut from calling BringInButtons more than once per run.
	/// </summary>
	private bool showButtons = false;
	
	public SpecialTournamentItem specialTournamentItemList;
	public EndgameTournamentEvent[] tournamentList;
    private TournamentServerViewModel serverViewModel;
	private EndgameTournamentManager tournamentManager;
	private ProfileManager profileManager;
	
	[SerializeField]
	private Texture defaultTournamentImg;
	
	[SerializeField]
	private Texture[] specialUiElements;
	
	private FingerGestureController fingerGestureController;

	public FingerGestureController FingerGestureController {
		get {
			if (fingerGestureController == null && QuaraVio.Core.Quavarel.CanResolve<FingerGestureController>()) {
				fingerGestureController = QuaraVio.Core.Quavarel.Resolve<FingerGestureController>();
			}
			return fingerGestureController;
		}
	}
    
    public TournamentServerViewModel ServerViewModel {
		get {
			if (serverViewModel == null && QuaraVio.Core.Quavarel.CanResolve<TournamentServerViewModel>()) {
				serverViewModel = QuaraVio.Core.Quavarel.Resolve<TournamentServerViewModel>();
			}
			return serverViewModel;
		}
    }

    public EndgameTournamentManager TournamentManager {
		get {
			if (tournamentManager == null && QuaraVio.Core.Quavarel.CanResolve<EndgameTournamentManager>()) {
				tournamentManager = QuaraVio.Core.Quavarel.Resolve<EndgameTournamentManager>();
			}
			return tournamentManager;
		}
	}
	
	public ProfileManager ProfileManager {
		get {
			if (profileManager == null && QuaraVio.Core.Quavarel.CanResolve<ProfileManager>())
				profileManager = QuaraVio.Core.Quavarel.Resolve<ProfileManager>();
			return profileManager;
		}
	}
	
	/// <summary>
	/// The FSM variable lookups must come before UpdateVariables, because UpdateVariables writes
	/// tournamentDataVersionVariable. The coroutine started first waits 1 s, so its position before
	/// the lookups does not matter.
	/// </summary>
	private void Start ()
	{
		StartCoroutine (CheckComebackFromRace ());
		superRacesUnlockedVariable = mainFSM.FsmVariables.GetFsmBool ("superRacesUnlocked");
		tournamentDataVersionVariable = mainFSM.FsmVariables.GetFsmString ("tournamentDataVersion");
		
		// Update stays off until OnBackStateChange receives the SuperRaces state.
		this.enabled = false;
		AndroidSoftkeyController.onStateChange += OnBackStateChange;
		UpdateVariables ();
	}

	/// <summary>
	/// After a 1 s wait, looks for a tournament marked complete. It clears both manager flags
	/// before broadcasting LoadSpecialTournament, so the broadcast goes out once for each
	/// completion.
	/// </summary>
	IEnumerator CheckComebackFromRace ()
	{
		yield return new WaitForSeconds (1f);
		if (TournamentManager != null) {
			if (TournamentManager.IsTournamentCompleted) {
				TournamentManager.IsTournamentCompleted = false;
				TournamentManager.IsInMiddleOfTournament = false;
				PlayMakerFSM.BroadcastEvent("LoadSpecialTournament");
			}
		}
	}
	
	private void Awake ()
	{
		QuaraVio.Core.Quavarel.RegisterSingleton<SpecialTournamentSelectionIntegration> (this);
	}
	
	private void OnDestroy()
	{
		AndroidSoftkeyController.onStateChange -= OnBackStateChange;
		QuaraVio.Core.Quavarel.UnregisterSingleton<SpecialTournamentSelectionIntegration> ();
	}

	/// <summary>
	/// Sets the softkey state and resets the manager's completion and in-progress flags, then hides
	/// the map HUD and refreshes the list.
	/// </summary>
	public void BringIn ()
	{
		AndroidSoftkeyController.State = AndroidSoftkeyController.UIState.SuperRaces;

		TournamentManager.IsTournamentCompleted = false;
		TournamentManager.IsInMiddleOfTournament = false;

		PlayMakerFSM.BroadcastEvent ("HideMapHUD");
		
		Refresh ();
	}
	
	/// <summary>
	/// Restores the previous softkey state, clears MapHUDIntegration.loadedStore, asks the map HUD
	/// to load again and tells mainFSM to dismiss.
	/// </summary>
	public void Dismiss ()
	{	
		AndroidSoftkeyController.RevertState ();

		MapHUDIntegration.loadedStore = false;
		if (FingerGestureController != null) {
		}
		PlayMakerFSM.BroadcastEvent ("LoadMapHUD");
		mainFSM.SendEvent ("Dismiss");
	}
	
	public void GoToEveventSelction ()
	{
		if (FingerGestureController != null) {
		}
		mainFSM.SendEvent ("Dismiss");
		PlayMakerFSM.BroadcastEvent ("LoadSpecialEventSelection");
	}
	
	[ContextMenu ("Refresh")]
	public void Refresh ()
	{
		UpdateVariables ();
		mainFSM.SendEvent ("Refresh");
	}
    
    public void UpdateUnlockZone ()
    {
        // This only ever sets the variable to true; it never clears it.
        if (NitroMapController.Instance.SuperRacesUnlocked)
        {
            superRacesUnlockedVariable.Value = true;
        }
    }
    
    private void UpdateVariables ()
    {
        // Without a manager, tournamentList keeps whatever array it held before.
        if (TournamentManager != null)
        {
            tournamentList = TournamentManager.BuiltTournamentDefintions;
            tournamentDataVersionVariable.Value = TournamentManager.CachedTournamentBalanceVersion;
        }
        // A null list is logged and treated as empty, so the refresh continues and polling starts.
        if (tournamentList == null)
        {
            Debug.Log("-->> la lista de torneos esta vacia");
            tournamentList = new EndgameTournamentEvent[0];
        }

        // Profile reconciliation is skipped when TournamentItems is null. The badge loop below
        // then counts every tournament as new.
        if (ProfileManager.CurrentPlayerProfile.TournamentItems != null) {

			// When there are no records, a fresh one is made for each tournament with its badge
			// on.
			if (ProfileManager.CurrentPlayerProfile.TournamentItems.items == null
				|| (ProfileManager.CurrentPlayerProfile.TournamentItems.items != null && ProfileManager.CurrentPlayerProfile.TournamentItems.items.Length == 0)) {

				TournamentItemsProfile newSuperRaces = new TournamentItemsProfile();
				newSuperRaces.items = new TournamentItemsProfile.SuperRacesItem[tournamentList.Length];
				for (int i = 0; i < tournamentList.Length; i++) {
					TournamentItemsProfile.SuperRacesItem nSuperRaces = new TournamentItemsProfile.SuperRacesItem ();
					nSuperRaces.id = tournamentList [i].ProfileId;
					nSuperRaces.badge = true;
					newSuperRaces.items [i] = nSuperRaces;
				}

				ProfileManager.CurrentPlayerProfile.TournamentItems = newSuperRaces;

			} else if (ProfileManager.CurrentPlayerProfile.TournamentItems.items.Length != tournamentList.Length && tournamentList.Length>0) {
                
				TournamentItemsProfile newSuperRaces = new TournamentItemsProfile();
				newSuperRaces.items = new TournamentItemsProfile.SuperRacesItem[tournamentList.Length];

				for (int i = 0; i < tournamentList.Length; i++) {

					bool newOne = true;
					for (int j = 0; j < ProfileManager.CurrentPlayerProfile.TournamentItems.items.Length; j++) {
						if (ProfileManager.CurrentPlayerProfile.TournamentItems.items [j].id == tournamentList[i].ProfileId) {
							TournamentItemsProfile.SuperRacesItem item = new TournamentItemsProfile.SuperRacesItem();
							item.id = ProfileManager.CurrentPlayerProfile.TournamentItems.items [j].id;
							item.badge = ProfileManager.CurrentPlayerProfile.TournamentItems.items [j].badge;
							newSuperRaces.items [i] = item;
							newOne = false;
							break;
						}
					}

					if (newOne) {
						TournamentItemsProfile.SuperRacesItem nSuperRaces = new TournamentItemsProfile.SuperRacesItem ();
						nSuperRaces.id = tournamentList [i].ProfileId;
						nSuperRaces.badge = true;
						newSuperRaces.items [i] = nSuperRaces;
					}
					
				}
				ProfileManager.CurrentPlayerProfile.TournamentItems = newSuperRaces;
			}
        }

		int countNewItems = 0;


        // A new array replaces the old entries, which drops any ItemFSM set on them.
        specialTournamentItemList.specialTournametList = new SpecialTournamentItem.SpecialTournamentItemList[tournamentList.Length];
        for (int i = 0; i < tournamentList.Length; i++)
        {
            float prizeCoins = 0f;
			string coins = tournamentList [i].CashReward.ToString ();
			
            // CashReward is used only when OverrideRewards is true. Otherwise the payout comes
            // from GlobalBalanceDataManager for the player's current level.
            if (!tournamentList [i].OverrideRewards)
            {
                prizeCoins = GlobalBalanceDataManager.GetCoinPayoutRewardForRace(ProfileManager.CurrentPlayerProfile.CurrentLevel, 1, false);
                coins = prizeCoins.ToString();
            }
            
            string tournamentProfileID = tournamentList[i].ProfileId;
            Texture textureImage = null;
			
			
            // UIParticleEffectIndex picks a special texture only when it is inside [0,
            // specialUiElements.Length). For example, index 2 with two textures falls back to
            // defaultTournamentImg, and so does -1.
            if (tournamentList[i].UIParticleEffectIndex > -1 && tournamentList[i].UIParticleEffectIndex < specialUiElements.Length)
            {
                textureImage = specialUiElements[tournamentList[i].UIParticleEffectIndex];
            }
            else
            {
                textureImage = defaultTournamentImg;
            }
            
            bool daily = false;
            // The static string.Equals treats two nulls as equal, so a null ProfileId matches a
            // null server id.
            if (string.Equals(tournamentProfileID, ServerViewModel.CurrentTournamentDaily()))
            {
                daily = true;
            }
			
			bool pro = false;
			if (string.Equals(tournamentProfileID, ServerViewModel.CurrentTournamentPro()))
			{
				pro = true;
			}
			
			bool registered = false;
			if (string.Equals(tournamentProfileID, ServerViewModel.TournanemtIdActive()) || string.Equals(tournamentProfileID, ServerViewModel.TournanemtProIdActive()))
			{
				registered = true;
			}
			
            specialTournamentItemList.specialTournametList[i] = new SpecialTournamentItem.SpecialTournamentItemList();
            specialTournamentItemList.specialTournametList[i].tournamentName = (tournamentList [i].Name);
			specialTournamentItemList.specialTournametList[i].reward = tournamentList [i].HardCurrencyReward.ToString();
			specialTournamentItemList.specialTournametList[i].softReward = coins;
			// The cap gets a " cc" suffix, so 250 becomes "250 cc".
			specialTournamentItemList.specialTournametList[i].ccLimit = tournamentList [i].EventParameterCap.CcCap+" cc";
			specialTournamentItemList.specialTournametList[i].isDaily = daily;
			specialTournamentItemList.specialTournametList[i].isPro = pro;
			specialTournamentItemList.specialTournametList[i].isRegistered = registered;
			specialTournamentItemList.specialTournametList[i].pointToUnlockIndex = tournamentList [i].PointToUnlockIndex;
            specialTournamentItemList.specialTournametList[i].tournamentPicture = textureImage;
            specialTournamentItemList.specialTournametList[i].tournamentID = tournamentProfileID;


			// The badge defaults to true, so a tournament with no matching profile record shows as
			// new.
			bool badge = true;
			if (ProfileManager.CurrentPlayerProfile.TournamentItems != null
				&& ProfileManager.CurrentPlayerProfile.TournamentItems.items != null && ProfileManager.CurrentPlayerProfile.TournamentItems.items.Length > 0) {
				for (int n = 0; n < ProfileManager.CurrentPlayerProfile.TournamentItems.items.Length; n++) {
					if (tournamentProfileID == ProfileManager.CurrentPlayerProfile.TournamentItems.items [n].id) {
						badge = ProfileManager.CurrentPlayerProfile.TournamentItems.items [n].badge;
						break;
					}
				}
				if (badge){
					countNewItems++;
				}
			} else {
				countNewItems++;
			}

			specialTournamentItemList.specialTournametList [i].isNew = badge;
		}

		// The map badge is only shown when there are new items. Nothing here hides it when the
		// count is zero.
		if (countNewItems > 0) {
			MapPointSuperRaces.Instance.ShowBadge (countNewItems);
		}

		// Sent even when the list is empty, before the time-out panel comes up.
		eventsFSm.SendEvent ("SpecialTournamentsLoaded");

		// With no tournaments, the code shows the time-out panel and the loading image, and hides
		// the buttons. It restarts the 5 s timer from the current real time and starts polling
		// every 0.5 s.
		if (tournamentList.Length == 0) {
			timeOutPanel.BringIn ();
			buttonsPanel.DismissImmediate ();
			loadingImage.enabled = true;
			StopCoroutine ("CheckTimeOut");
			StartCoroutine ("CheckTimeOut", Time.realtimeSinceStartup);
			InvokeRepeating ("CkeckTournamentServer", 0.5f, 0.5f);
		}

	}

	/// <summary>
	/// Once definitions exist, it stops the timer and closes the panel. It rebuilds through
	/// UpdateVariables, which now has a list and so does not start polling again. CancelInvoke by
	/// name then stops every pending repeat.
	/// </summary>
	private void CkeckTournamentServer ()
	{
		if (TournamentManager != null && 
			TournamentManager.BuiltTournamentDefintions != null && 
			TournamentManager.BuiltTournamentDefintions.Length > 0) {
			stopCheckTimeOut = true;
			DismissTimeOut ();
			UpdateVariables ();
			CancelInvoke ("CkeckTournamentServer");
		}
	}

	/// <summary>
	/// Stops the polling and the timer, then leaves the screen through Dismiss.
	/// </summary>
	public void CancelCkeckTournamentServer ()
	{
		DismissTimeOut ();
		CancelInvoke ("CkeckTournamentServer");
		Dismiss ();
	}

	private void BringInButtons ()
	{
		buttonsPanel.BringIn ();
		loadingImage.enabled = false;
	}

	/// <summary>
	/// Hides the buttons and restarts the 5 s timer, so the buttons come back after another 5 s if
	/// the list is still empty.
	/// </summary>
	public void DismissButtons ()
	{
		buttonsPanel.Dismiss ();
		loadingImage.enabled = true;
		StopCoroutine ("CheckTimeOut");
		StartCoroutine ("CheckTimeOut", Time.realtimeSinceStartup);
	}

	public void DismissTimeOut ()
	{
		StopCoroutine ("CheckTimeOut");
		timeOutPanel.Dismiss ();
	}

	/// <summary>
	/// Checks every frame against realtimeSinceStartup, which Time.timeScale does not affect.
	/// Example: a run started at 12.0 shows the buttons on the first frame at or after 17.0.
	/// </summary>
	private IEnumerator CheckTimeOut (float azureStart)
	{
		showButtons = false;
		while (true) {
			if (stopCheckTimeOut) {
				yield break;
			}
			if (Time.realtimeSinceStartup - azureStart >= 5f)  {
				if (!showButtons) {
					showButtons = true;
					BringInButtons();
				}
			}
			yield return null;
		}
	}
	
	public void PauseMapTouch()
	{
		if (FingerGestureController != null) {
		}
	}
	
	public void UnPauseMapTouch()
	{
		if (FingerGestureController != null) {
		}
	}
	
	private void OnBackStateChange (AndroidSoftkeyController.UIState state)
	{
		// Runs only while the softkey state is SuperRaces, so Escape closes this screen only when
		// it is the active one.
		this.enabled = state == AndroidSoftkeyController.UIState.SuperRaces;
	}

	private void Update()
	{
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			Dismiss ();
		}
	}
}
