/*
 * Decides when the daily reward panel appears and drives it through a PlayMaker FSM, using
 * first-launch and last-shown timestamps kept in PlayerPrefs. EvaluateDailyReward and
 * EvaluateDailyOnFocus apply the same one-day rules. The first broadcasts LoadDailyReward or falls
 * through to the map HUD, and the second opens the panel directly but is armed only after
 * LoadMapUI has run. Dismiss claims any further pending reward, records the time, and continues to
 * the map unless the panel was opened on focus. PlayGemsEffect raises the widget camera for a gems
 * or coins effect, and CameraWidgetReset restores the depth saved by BringIn.
 */
using UnityEngine;
using System.Collections;
using QuaraVio.NitroChimpWT.DailyReward;
using QuaraVio.Core;
using QuaraVio.NitroChimpWTCore.Interfaces.Repository;
using System;

public class DailyRewardIntegration : BaseBehaviour
{
	public PlayMakerFSM mainFSM;
	public Camera camera;
	public Camera cameraEffect;
	public Camera cameraWidget;
	public const string SERVER_DATE = "c2.ServerDate";
	
	private const string LAST_DAILY = "c2.LastMessageDaily";
	private const string FIRST_LAUNCH = "c2.FirstLaunch";
	
	/// <summary>
	/// Set once the panel is opened on focus, which makes Dismiss skip LoadMapUI.
	/// </summary>
	private bool fromFocus = false;
	/// <summary>
	/// Widget camera depth saved by BringIn and restored by CameraWidgetReset after PlayGemsEffect
	/// has raised it.
	/// </summary>
	private float cameraWidgetDepth;
	
	/// <summary>
	/// True only while the back-key state is DailyReward; it gates Escape in Update.
	/// </summary>
	private bool activeBackKey;
	
	/// <summary>
	/// Set by LoadMapUI; until then EvaluateDailyOnFocus does nothing.
	/// </summary>
	public bool CanEvaluateOnFocus { get; set; }
	
	public PlayerProfileIntegration profileIntegration;
	private static DailyRewardIntegration instance;
	
	public static DailyRewardIntegration Instance { get { return instance;}}

	private ITournament tournament;
	protected ITournament AgentTournament {
		get {
			if (tournament == null && C2gs.CanResolve<ITournament>()) {
				tournament = C2gs.Resolve<ITournament>();
			}
			return tournament;
		}
	}
	
	
	
	/// <summary>
	/// Instance is set here, ahead of any Start, and cleared on destroy.
	/// </summary>
	private void Awake()
	{
		AndroidSoftkeyController.onStateChange += OnBackStateChange;
		instance = this;
	}
	
	private void Start () 
	{
	}
	
	private void OnDestroy()
	{
		AndroidSoftkeyController.onStateChange -= OnBackStateChange;
		instance = null;
	}
		
	public void BringIn()
	{
		//Enable playmaker fsm
		mainFSM.enabled = true;
		// Switches the back-key state to DailyReward, the state that OnBackStateChange checks to
		// let Escape dismiss the panel.
		AndroidSoftkeyController.State = AndroidSoftkeyController.UIState.DailyReward;
		mainFSM.SendEvent("BringIn");
		this.enabled = true;
		
		if(cameraWidget != null)
		{
			cameraWidgetDepth = cameraWidget.depth;
		}
	}
	
	public void Dismiss()
	{
		int claimDay = DailyRewards.Instance.availableReward;
		// A later claimable day means another claim: ClaimNext runs it and then dismisses.
		// Otherwise the panel closes at once.
		if(claimDay > DailyRewards.Instance.lastReward)
		{
			// Started by name, so this string must match the ClaimNext method name.
			StartCoroutine("ClaimNext", claimDay);
		}
		else{
			mainFSM.SendEvent("Dismiss");
			if(!fromFocus)
			{
				//fsm to NitroChimpUI map for continue to HUD
				LoadMapUI();
			}
		}
		// Set to now in both branches, before the 1.5-second claim delay has finished; the one-day
		// checks measure from this value.
		PlayerPrefs.SetString(LAST_DAILY,DateTime.Now.ToString());
		profileIntegration.InteractableButtons(true);
	}

	public void CameraWidgetReset()
	{
		if(cameraWidget != null)
		{
			cameraWidget.depth = cameraWidgetDepth;
		}
	}
	
	private IEnumerator ClaimNext(int day)
	{
		BroadcastMessage("NextClaimReward",SendMessageOptions.DontRequireReceiver);
		// Waits 1.5 seconds after the NextClaimReward broadcast before dismissing and loading the
		// map.
		yield return new WaitForSeconds(1.5f);
		mainFSM.SendEvent("Dismiss");
		LoadMapUI();
	}
	
	/// <summary>
	/// Stores the server date of the first tournament info in PlayerPrefs, then calls actionResult.
	/// If ITournament cannot be resolved, or the object is disposed when the answer arrives, the
	/// callback is never invoked.
	/// </summary>
	public void GetServerInfo(Action actionResult) {
		//information with the server date
		if (AgentTournament != null) {
			AgentTournament.GetTournamentInfoAsync( (info) => {
				if (!IsDisposed) {
					if (info != null && info.Count > 0) {
						var defaultInfoItem = info[0];
						C2gs.Log(string.Format("--> Server - DateServer: {0}",
						                       defaultInfoItem.DateServer.ToString()));
						PlayerPrefs.SetString(SERVER_DATE, defaultInfoItem.DateServer.ToString());
					}
					if(actionResult!= null)
						actionResult();
				}
			});
		}
	}
	
	/// <summary>
	/// Checks run in order. The debug option forces the panel. With no first-launch key, it records
	/// now, schedules the notification and goes to the map. Otherwise the panel shows once a full
	/// day has passed since first launch and since the last daily. For example, a first launch 30
	/// hours ago and a last daily 10 hours ago gives 0.42 days, so the map loads.
	/// </summary>
	public void EvaluateDailyReward()
	{
		if(SROptions.Current.AlwaysShowDaily)
		{
			PlayMakerFSM.BroadcastEvent("LoadDailyReward");
		}
		else if( PlayerPrefs.HasKey(FIRST_LAUNCH))
		{
			// An empty stored value is reset to now, so it counts as under a day old.
			if(string.IsNullOrEmpty(PlayerPrefs.GetString(FIRST_LAUNCH)))
			{
				PlayerPrefs.SetString(FIRST_LAUNCH,DateTime.Now.ToString());
			}
			
			// Dates round-trip through DateTime.ToString and Convert.ToDateTime, both of which use
			// the current culture.
			DateTime firstLaunch = Convert.ToDateTime( PlayerPrefs.GetString(FIRST_LAUNCH,DateTime.Now.ToString()));
			TimeSpan differenceFirst = DateTime.Now - firstLaunch; 
			
			if(differenceFirst.TotalDays >= 1)
			{
				if(PlayerPrefs.HasKey (LAST_DAILY))
				{
					DateTime dailyLAst = Convert.ToDateTime(PlayerPrefs.GetString(LAST_DAILY,DateTime.Now.ToString()));
					TimeSpan differenceLast = DateTime.Now - dailyLAst; 
					
					if(differenceLast.TotalDays >= 1)
					{
						PlayMakerFSM.BroadcastEvent("LoadDailyReward");
					}
					else{
						LoadMapUI();
					}
				}
				else
				{
					PlayMakerFSM.BroadcastEvent("LoadDailyReward");
				}
			}
			else{
				LoadMapUI();
			}
		}
		else
		{
			PlayerPrefs.SetString(FIRST_LAUNCH,DateTime.Now.ToString());
			DailyRewards.Instance.ScheduleLocalNotification();
			LoadMapUI();		
		}
	}
	
	
	public void LoadMapUI()
	{
		CanEvaluateOnFocus = true;
		PlayMakerFSM.BroadcastEvent("LoadMapHUD");
	}
	
	/// <summary>
	/// Uses the same one-day rules as EvaluateDailyReward, but opens the panel directly with
	/// BringIn and does nothing when no rule matches.
	/// </summary>
	public void EvaluateDailyOnFocus()
	{
		if(CanEvaluateOnFocus)
		{
			fromFocus = true;
			if(SROptions.Current.AlwaysShowDaily)
			{
				BringIn();
			}
			else if( PlayerPrefs.HasKey(FIRST_LAUNCH))
			{
				DateTime firstLaunch = Convert.ToDateTime( PlayerPrefs.GetString(FIRST_LAUNCH,DateTime.Now.ToString()));
				TimeSpan differenceFirst = DateTime.Now - firstLaunch; 
				
				if(differenceFirst.TotalDays >= 1)
				{
					if(PlayerPrefs.HasKey (LAST_DAILY))
					{
						DateTime dailyLAst = Convert.ToDateTime(PlayerPrefs.GetString(LAST_DAILY,DateTime.Now.ToString()));
						TimeSpan differenceLast = DateTime.Now - dailyLAst; 
						
						if(differenceLast.TotalDays >= 1)
						{
							BringIn();
						}
					}
					else
					{
						BringIn();
					}
				}
			}
		}
	}
	
	 public void EvaluateDailyRewardTutorial() {
                // Once the tutorial is finished, and only if no first launch was recorded, this
                // seeds both timestamps to now and sets the last reward time 10 seconds back in
                // round-trip format. It then checks rewards, refreshes the reward UI and schedules
                // the notification.
                if(SROptions.Current.AlwaysShowDaily)
                {
                    PlayMakerFSM.BroadcastEvent("LoadDailyReward");
                }
                else if (PlayerPrefs.GetInt("c2.TutorialFinished",0)==1 && !PlayerPrefs.HasKey(FIRST_LAUNCH)) 
                { 
                    PlayerPrefs.SetString(FIRST_LAUNCH,DateTime.Now.ToString());
                    PlayerPrefs.SetString(LAST_DAILY,DateTime.Now.ToString());
                    PlayerPrefs.SetString("c2.LastRewardTime",DateTime.Now.AddSeconds(-10).ToString("O"));
                    DailyRewards.Instance.CheckRewards();
                    DailyRewardsCanvas.Instance.UpdateUI();
                    DailyRewards.Instance.ScheduleLocalNotification();                
                }
            }
	
	/// <summary>
	/// Raises the widget camera one above camera so the effect draws on top, then maps trans
	/// through the NGUI camera's viewport into the effect camera's world space. It plays gems for
	/// rewardType 0 and coins for any other value.
	/// </summary>
	public void PlayGemsEffect(Transform trans, int reward, int rewardType)
	{
		if(cameraWidget != null)
		{
			cameraWidget.depth = camera.depth+1f;
		}
		
		profileIntegration.BringIn();
		profileIntegration.InteractableButtons(false);
		Vector3 posNGUI = camera.GetComponent<UICamera>().GetObjectViewportPosition(trans.position);
		Vector3 posEffect = cameraEffect.GetComponent<UICamera>().GetObjectViewportToWorldPosition(posNGUI);
		if(rewardType == 0)
			profileIntegration.PlayGemsParticleEffect(posEffect,reward);
		else
			profileIntegration.PlayCoinsParticleEffect(posEffect,reward);
		
		profileIntegration.Refresh();
	}
	
	private void OnBackStateChange(AndroidSoftkeyController.UIState state)
	{
		activeBackKey = state == AndroidSoftkeyController.UIState.DailyReward;
	}
	
	/// <summary>
	/// Escape dismisses only while activeBackKey is set; otherwise it just logs the current
	/// back-key state.
	/// </summary>
	private void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			if(activeBackKey)
			{
				Dismiss();
			}
			else
			{
				C2gs.Log(string.Format("Omega: Current state: [{0}]", AndroidSoftkeyController.State.ToString()));
			}
		}
	}
}
