/*
 * Bridges the achievements panel's PlayMaker state machine to the game's mission data. BringIn and
 * Refresh rebuild the rows held by achivmentItem from MissionController's achievement instances,
 * then broadcast AchivementsLoaded. For each achievement, the row uses the first rewarded mission
 * that is unfinished, or finished but unclaimed, and the rows are reordered before the broadcast.
 * Start caches three FSM variables that the Get... setters later write into. The component stays
 * disabled except while the Android back-key state is Achievements, so Update turns Escape into
 * Dismiss only while the panel is up. Dismiss restores the map HUD and can trigger a cloud save
 * after a reward was collected.
 */
using QuaraVio.Core;
using QuaraVio.NitroChimpWTCore;
using HutongGames.PlayMaker;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AchivmentsPanelIntegration : MonoBehaviour {

    /// <summary>
    /// State machine behind the panel: Start reads its variables and Refresh and Dismiss send
    /// events to it, so it must be assigned before Start runs.
    /// </summary>
    public PlayMakerFSM mainFSM;

    /// <summary>
    /// Names used to look up variables on mainFSM; a lookup only finds a variable whose name
    /// matches exactly.
    /// </summary>
    private static string achievementRewardPositionVariableName = "AchievementRewardPosition";
    private static string rewardAmountVariableName = "RewardAmount";
    private static string isSoftCurrencyVariableName = "isSoftCurrency";
    private static string isHardCurrencyVariableName = "isHardCurrecny";
    private static string isStoreItemVariableName = "isStoreItem";
    private static string rewardTypeVariableName = "RewardType";

    /// <summary>
    /// Filled in Start; the Get... setters write straight into these, so calling them before Start
    /// hits null references.
    /// </summary>
    private FsmVector3 achievementRewardPositionVariable;
    private FsmInt rewardAmountVariable;
    private FsmBool isSoftCurrencyVariable;
	private FsmBool isHardCurrencyVariable;
    private FsmBool isStoreItemVariable;
    private FsmString rewardTypeVariable;

    /// <summary>
    /// Cleared by BringIn and set by CollectedReward; Dismiss reads it to decide whether to save to
    /// the cloud.
    /// </summary>
    private bool collectedReward = false;

    /// <summary>
    /// Scratch values filled while UpdateVariables picks a mission and then copied into each row it
    /// builds.
    /// </summary>
    private bool rewardIsSoftCurrency = false;
    private bool rewardIsHardCurrency = false;
    private bool rewardIsStoreItem = false;
    /// <summary>
    /// Holds the last value parsed by GetAchievementRewardAmount.
    /// </summary>
    private int rewardAsInt = 0;
    private string reward = string.Empty;


    /// <summary>
    /// Receives the built and reordered rows in its achivmentsList array.
    /// </summary>
    public AchivmentItem achivmentItem;

	public ItemListUI itemListUI;

	public List<Achievement> achivmentsList;

	#region Services
	
	private FingerGestureController fingerGestureController;
	/// <summary>
	/// Resolved lazily: the field stays null until Quavarel.CanResolve succeeds, and each get
	/// retries until then; the getters below follow the same pattern.
	/// </summary>
	public FingerGestureController FingerGestureController
	{
		get
		{
			if(fingerGestureController == null && Quavarel.CanResolve<FingerGestureController>())
			{
				fingerGestureController = Quavarel.Resolve<FingerGestureController>();
			}
			return fingerGestureController;
		}
	}

	private MissionController missionController;
	public MissionController MissionController
	{
		get
		{
			if(missionController == null && Quavarel.CanResolve<MissionController>())
			{
				missionController = Quavarel.Resolve<MissionController>();
			}
			return missionController;
		}
	}

	private QuaraVio.NitroChimpWT.UI.Store.ViewModels.StoreViewModel storeViewModel;
	public QuaraVio.NitroChimpWT.UI.Store.ViewModels.StoreViewModel StoreViewModelInstance  
    {
        get
        {
			if (storeViewModel == null && Quavarel.CanResolve<QuaraVio.NitroChimpWT.UI.Store.ViewModels.StoreViewModel>())
			{
				storeViewModel = Quavarel.Resolve<QuaraVio.NitroChimpWT.UI.Store.ViewModels.StoreViewModel>();
			}
			return storeViewModel;
		}
	}

	private QuaraVio.NitroChimpWT.MapViewModel mapViewModel;
	/// <summary>
	/// Unlike the other service getters, nothing is cached here; the static Instance is read on
	/// every access and may be null.
	/// </summary>
	public QuaraVio.NitroChimpWT.MapViewModel MapViewModel
	{
		get
		{
			return QuaraVio.NitroChimpWT.MapViewModel.Instance;
		}
	}
    
	private QuaraVio.Core.SocialScoring.LeaderboardsManager leaderboardsManager;
    public QuaraVio.Core.SocialScoring.LeaderboardsManager LeaderboardsManager
    {
        get
        {
            if (leaderboardsManager == null) {
                if (Quavarel.CanResolve<QuaraVio.Core.SocialScoring.LeaderboardsManager>()) {
                    leaderboardsManager = Quavarel.Resolve<QuaraVio.Core.SocialScoring.LeaderboardsManager>();
                }
            }
            return leaderboardsManager;
        }
    }
    #endregion

    /// <summary>
    /// Caches the FSM variables, then disables the component so Update ignores Escape until
    /// OnBackStateChange enables it; the handler subscribed here is removed in OnDestroy.
    /// </summary>
    void Start(){
        achievementRewardPositionVariable = mainFSM.FsmVariables.GetFsmVector3(achievementRewardPositionVariableName);
        rewardAmountVariable = mainFSM.FsmVariables.GetFsmInt(rewardAmountVariableName);
        rewardTypeVariable = mainFSM.FsmVariables.GetFsmString(rewardTypeVariableName);

        enabled = false;
        AndroidSoftkeyController.onStateChange += OnBackStateChange;
    }

    /// <summary>
    /// Registers this object under its own type so other code can resolve it; OnDestroy unregisters
    /// it.
    /// </summary>
    void Awake()
    {
        Quavarel.RegisterSingleton<AchivmentsPanelIntegration>(this);
    }

    void OnDestroy()
    {
        AndroidSoftkeyController.onStateChange -= OnBackStateChange;
        Quavarel.UnregisterSingleton<AchivmentsPanelIntegration>();
    }

    public void SetLoadedStore(bool val)
    {
        MapHUDIntegration.SetLoadedStore(val);
    }

    /// <summary>
    /// OnBackStateChange enables this component when the state becomes Achievements. Rows are
    /// rebuilt before the panel shows, and collectedReward is reset so only a reward taken during
    /// this opening leads to a save on Dismiss.
    /// </summary>
    public void BringIn()
    {
        AndroidSoftkeyController.State = AndroidSoftkeyController.UIState.Achievements;

        PauseMapTouch();

        PlayMakerFSM.BroadcastEvent("HideMapHUD");
        Refresh();
        collectedReward = false;
    }
    
	/// <summary>
	/// Reverses BringIn: map touch and HUD come back, the FSM gets Dismiss and the store is marked
	/// not loaded.
	/// </summary>
	public void Dismiss()
    {
        UnPauseMapTouch();
        PlayMakerFSM.BroadcastEvent("LoadMapHUD");

        mainFSM.SendEvent("Dismiss");

        SetLoadedStore(false);

        //if doesnt have sync animation, sync the cloud
        if( collectedReward && !SyncProfileIntegration.CheckSyncTimer && MapViewModel != null ){
             MapViewModel.SaveDataCloud();
        }
    }

    /// <summary>
    /// Rows are rebuilt before the Refresh event so the FSM sees current data; the attribute also
    /// exposes this in the inspector's context menu.
    /// </summary>
    [UnityEngine.ContextMenu("Refresh")]
    public void Refresh()
    {
        UpdateVariables();
        mainFSM.SendEvent("Refresh");
    }

    public void UpdateRewards(){
		StoreViewModelInstance.LoadStoreInventory();
    }

    /// <summary>
    /// Does nothing when MissionController cannot be resolved. Otherwise it builds one row per
    /// achievement instance, in the same order, and then reorders the rows: those whose chosen
    /// mission is at full progress move toward the front, and complete achievements move to the
    /// end.
    /// </summary>
    void UpdateVariables()
    {
        if (MissionController != null) {

            if (MissionController.achievements == null) {
                Quavarel.Log("-->> la lista de achivments es null");
            }

            achivmentsList = MissionController.achievementInstances;

            // Sized from achievementInstances, which must be non-null; the check above is on a
            // different member and only logs.
            achivmentItem.achivmentsList = new AchivmentItem.AchivmentsItemList[achivmentsList.Count];


            for (int i = 0; i < achivmentsList.Count; i++) {

                string achivmentName = achivmentsList[i].name;
                string achivmentID = achivmentsList[i].id;
                Texture achivmentIcon = achivmentsList[i].Icon;
                int progress = achivmentsList[i].Progress;

                int currentLevel = achivmentsList[i].CurrentLevel;

                string description = string.Empty;
                string currentMissionID = string.Empty;

                // Kept on the row so it still carries the achievement's position in the source
                // list after reordering.
                int achievementIndex = i;

                float achievementProgressPercentage = 0f;

                string progressString = string.Empty;

                bool isComplete = achivmentsList[i].IsComplete;

                bool isHide = achivmentsList[i].hide;

                    // Every mission reward is initialised before the selection loop below reads
                    // rewardType and RewardClaimed.
                    for (int j = 0; j < achivmentsList[i].MissionList.Count; j++) {
                        if ( achivmentsList[i].MissionList[j].reward != null)
                        {
                            // reinitialize achivment mission rewards
                            achivmentsList[i].MissionList[j].reward.InitReward();
                        }
                    }



                    // Finds the first mission with a reward that is unfinished, or finished but
                    // unclaimed; the break after the switch stops at that mission. Example:
                    // missions [complete and claimed, complete and unclaimed, open] pick the
                    // second.
                    for (int j = 0; j < achivmentsList[i].MissionList.Count; j++) {
					
						if( achivmentsList[i].MissionList[j].reward != null)
						{
							// Amounts to: not complete, or reward not yet claimed.
							if (!achivmentsList[i].MissionList[j].IsComplete ||
                                (achivmentsList[i].MissionList[j].IsComplete && !achivmentsList[i].MissionList[j].reward.RewardClaimed) ) { 


								description = achivmentsList[i].MissionList[j].description;

								achievementProgressPercentage = achivmentsList[i].MissionList[j].ProgressPercentage;

								progressString = achivmentsList[i].MissionList[j].ProgressString;


								if(i == 0 && j == 0){
									QuaraVio.Core.Quavarel.Log("-->> description " + description);
								}


								currentMissionID = achivmentsList[i].MissionList[j].ID;

								// Leaves exactly one of the three flags true for the chosen
								// mission's reward type; the two currency types also store the
								// reward amount as text.
								switch(achivmentsList[i].MissionList[j].reward.rewardType)
								{
								case MissionReward.MissionRewardType.HARD_CURRENCY:
									rewardIsHardCurrency = true;
									rewardIsSoftCurrency = false;
									rewardIsStoreItem = false;

									reward = achivmentsList[i].MissionList[j].reward.rewardAmount.ToString();
									break;

								// The store-item flag is cleared here, so it does not carry over
								// from an earlier row.
								case MissionReward.MissionRewardType.SOFT_CURRENCY:
									rewardIsSoftCurrency = true;
									rewardIsHardCurrency = false;
									rewardIsStoreItem = false;

									reward = achivmentsList[i].MissionList[j].reward.rewardAmount.ToString();
									break;

								case MissionReward.MissionRewardType.STORE_ITEM:
									rewardIsStoreItem = true;
									rewardIsSoftCurrency = false;
									rewardIsHardCurrency = false;

									break;
								}
								break;
							}
						}

						if(i == 5){
							QuaraVio.Core.Quavarel.Log("-->> achievement state HC" + rewardIsHardCurrency + " SC " + rewardIsSoftCurrency + " SI " + rewardIsStoreItem + " reward Amount " + reward);
						}
					}

                achivmentItem.achivmentsList[i] = new AchivmentItem.AchivmentsItemList();
                achivmentItem.achivmentsList[i].achivmentName = achivmentName;
                achivmentItem.achivmentsList[i].id = achivmentID;
                achivmentItem.achivmentsList[i].icon = achivmentIcon;
                achivmentItem.achivmentsList[i].progress = progress;
                achivmentItem.achivmentsList[i].currentLevel = currentLevel;
                // A complete achievement shows its last mission's description, whichever mission
                // the loop chose.
                if ( isComplete ) {
                    achivmentItem.achivmentsList[i].description = achivmentsList[i].MissionList[ achivmentsList[i].MissionList.Count - 1 ].description;
                } else {
                    achivmentItem.achivmentsList[i].description = description;
                }
                achivmentItem.achivmentsList[i].reward = reward;
                achivmentItem.achivmentsList[i].isSoftCurrency = rewardIsSoftCurrency;
                achivmentItem.achivmentsList[i].isHardCurrency = rewardIsHardCurrency;
                achivmentItem.achivmentsList[i].isStoreItem = rewardIsStoreItem;

                achivmentItem.achivmentsList[i].currentMissionId = currentMissionID;

                achivmentItem.achivmentsList[i].achievementIndex = achievementIndex;

                achivmentItem.achivmentsList[i].progressPercentage = achievementProgressPercentage;

                achivmentItem.achivmentsList[i].progressString = progressString;

                achivmentItem.achivmentsList[i].isComplete = isComplete;

                // The level count is the number of missions in the achievement.
                achivmentItem.achivmentsList[i].achievementLevels = achivmentsList[i].MissionList.Count;

                achivmentItem.achivmentsList[i].isHide = isHide;

            }

            // Copied into a list so rows can be removed and reinserted.
            List<AchivmentItem.AchivmentsItemList> achivmentItemList = new List<AchivmentItem.AchivmentsItemList>(achivmentItem.achivmentsList);

            achivmentItemList.OrderBy(o => o.achievementIndex).ToList();

			for (int i = 0; i < achivmentItemList.Count; i++) {

				// move to the top the achievements whose current mission is fully progressed
				if (achivmentItemList [i].progressPercentage >= 1f) {
					AchivmentItem.AchivmentsItemList cachedItem = new AchivmentItem.AchivmentsItemList ();
					cachedItem = achivmentItemList [i];
					achivmentItemList.Remove (achivmentItemList [i]);
					achivmentItemList.Insert (0, cachedItem);
				}
			}


			// The bound shrinks each time a complete row moves to the end, and i steps back to
			// recheck the row that slid into its slot. Each row is examined once, and moved rows
			// keep their relative order. Example: [A complete, B, C complete] becomes [B, A, C].
			int itemsToCheck = achivmentItemList.Count;
			for (int i = 0; i < itemsToCheck; i++) {
				
				if(achivmentItemList[i].isComplete){
					AchivmentItem.AchivmentsItemList cachedItem = new AchivmentItem.AchivmentsItemList();

					cachedItem = achivmentItemList[i];
					achivmentItemList.Remove(achivmentItemList[i]);
					achivmentItemList.Add(cachedItem);
					i--;
					itemsToCheck--;

				}
			}

            // Replaces the array with the reordered rows before the AchivementsLoaded broadcast.
            achivmentItem.achivmentsList = achivmentItemList.ToArray();

			PlayMakerFSM.BroadcastEvent("AchivementsLoaded");

        }
    }

	public void PauseMapTouch(){
		if(FingerGestureController != null){
		}
	}

    public void UnPauseMapTouch()
    {
		if(FingerGestureController != null){
		}
    }

    /// <summary>
    /// Stores the position in the FSM vector variable cached in Start.
    /// </summary>
    public void GetAchievementPosition( Vector3 position)
    {
        achievementRewardPositionVariable.Value = position;
    }

    /// <summary>
    /// TryParse sets its out value to 0 on failure, so "150" writes 150 and "abc" writes 0.
    /// </summary>
    public void GetAchievementRewardAmount( string amount )
    {
        int.TryParse(amount, out rewardAsInt);

        rewardAmountVariable.Value = rewardAsInt;
    }

    /// <summary>
    /// Stores the type text in the FSM string variable cached in Start.
    /// </summary>
    public void GetRewardType( string type )
    {
        rewardTypeVariable.Value = type;
    }

	#region GameCenter

	/// <summary>
	/// Opens the achievements view only when LeaderboardsManager resolves; otherwise does nothing.
	/// </summary>
	public void AchievementGameCenter()
	{
		if (LeaderboardsManager != null) {
			LeaderboardsManager.ShowAchievements();
		}
	}
	#endregion

    /// <summary>
    /// Marks that Dismiss should consider a cloud save.
    /// </summary>
    private void CollectedReward(){
        collectedReward = true;
    }

    /// <summary>
    /// Enables the component only while the Achievements state is active, which gates Update.
    /// </summary>
    private void OnBackStateChange(AndroidSoftkeyController.UIState state)
    {
        enabled = (state == AndroidSoftkeyController.UIState.Achievements);
    }

    /// <summary>
    /// Runs only while the component is enabled, that is, while the panel is the current back-key
    /// state.
    /// </summary>
    void Update(){
        if(Input.GetKeyDown(KeyCode.Escape)){ 
            Dismiss();
        }
    }
}
