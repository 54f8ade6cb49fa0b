/*
 * Binds one entry of the achievements screen to its PlayMaker FSM. Start caches the FSM variables
 * by name. UpdateVariables copies the first not-yet-claimed mission of the achievement at
 * achievementIndex into those variables, so the FSM shows its reward, progress and description.
 * ClaimReward matches the FSM's id and CurrentMissionId against MissionController's achievements,
 * then credits the profile or unlocks a store item. It marks the reward claimed, refreshes the
 * variables so the FSM moves on to the next mission, and plays feedback effects. MissionController
 * and ProfileManager are resolved lazily through Quavarel.
 */
using System;
using UnityEngine;
using HutongGames.PlayMaker;
using QuaraVio.Core;
using QuaraVio.Contracts.Trace;
using QuaraVio.NitroChimpWTCore.Controllers;


public class AchivementsItemIntegration : MonoBehaviour

{
#region VARIABLES_NAMES
    /// <summary>
    /// Names looked up in itemFSM by Start; each must match the FSM's variable name exactly,
    /// spelling included, or the cached handle will not point at the intended variable.
    /// </summary>
    private static string achivementIdVariableName = "id";
	private static string achivementRewardAmountVariableName = "Reward";
	private static string isSoftCurrencyVariableName = "isSoftCurrency";
	private static string isHardCurrencyVariableName = "isHardCurrency";
	private static string isStoreItemVariableName = "isStoreItem";
	private static string progressVariableName = "Progress";
	private static string currentMissionIdVariableName = "CurrentMissionId";
	private static string achievementIndexVariableName = "achievementIndex";
	private static string achievementNameVariableName = "AchivmentName";
	private static string currentLevelVariableName = "CurrentLevel";
	private static string descriptionVariableName = "Description";
	private static string iconVariableName = "Icon";
	private static string achievementRewardPositionVariableName = "AchievementRewardPosition";
	private static string progressPercentageVariableName = "ProgressPercentage";
	private static string progressStringVariableName = "ProgressString";
    private static string isCompleteVariableName = "IsComplete";
	private static string achievementLevelsVariableName = "AchievementLevels";

#endregion /VARIABLES_NAMES
#region ATTRIBUTES
	public PlayMakerFSM itemFSM;
	public UnlockStoreItemOnAchievementComplete unlockStoreItem;

	public ParticleSystem claimRewardEffect;

	/// <summary>
	/// Handles cached in Start; writing their Value updates the FSM directly, and every method that
	/// reads them must run after Start.
	/// </summary>
	private FsmString achivementIdVariable;
	private FsmString achivementRewardAmountVariable;
	private FsmBool isSoftCurrencyVariable;
	private FsmBool isHardCurrencyVariable;
	private FsmBool isStoreItemVariable;
	private FsmInt progressVariable;
	private FsmString currentMissionIdVariable;
	private FsmInt achievementIndexVariable;
	private FsmString achievementNameVariable;
	private FsmInt currentLevelVariable;
	private FsmString descriptionVariable;
    private FsmTexture iconVariable;
	private FsmVector3 achievementRewardPositionVariable;
	private FsmFloat progressPercentageVariable;
	private FsmString progressStringVariable;
    private FsmBool isCompleteVariable;
	private FsmInt achievementLevelVariable;
	
	private string temp = "100";
	/// <summary>
	/// Filled by int.TryParse from the FSM's Reward string; a non-numeric string leaves it at 0, so
	/// the claim then adds nothing.
	/// </summary>
	private int rewardAmount;


	MissionController missionController;
	ProfileManager profileManager;
#endregion /ATTRIBUTES

#region PROPERTIES
		/// <summary>
		/// Resolved once and then cached; while Quavarel cannot resolve it, the getter returns null
		/// and tries again on the next read.
		/// </summary>
		public MissionController MissionController
		{
			get
			{
				if (missionController == null && Quavarel.CanResolve<MissionController>())
				{
					missionController = Quavarel.Resolve<MissionController>();
				}
				return missionController;
			}
		}

		/// <summary>
		/// Same lazy pattern as MissionController: null until the container can resolve it, then
		/// cached.
		/// </summary>
		public ProfileManager ProfileManager
		{
			get
			{
				if (profileManager == null && Quavarel.CanResolve<ProfileManager>())
				{
					profileManager = Quavarel.Resolve<ProfileManager>();
				}
				return profileManager;
			}
		}
#endregion /PROPERTIES
	// Use this for initialization
    void Start()
    {
		// Prepares iTween on this object before PulsateItem calls PunchScale on it.
		iTween.Init(this.gameObject);

		achivementIdVariable = itemFSM.FsmVariables.GetFsmString (achivementIdVariableName);
		achivementRewardAmountVariable = itemFSM.FsmVariables.GetFsmString (achivementRewardAmountVariableName);
		isSoftCurrencyVariable = itemFSM.FsmVariables.GetFsmBool (isSoftCurrencyVariableName);
		isHardCurrencyVariable = itemFSM.FsmVariables.GetFsmBool (isHardCurrencyVariableName);
		isStoreItemVariable = itemFSM.FsmVariables.GetFsmBool (isStoreItemVariableName);
		progressVariable = itemFSM.FsmVariables.GetFsmInt (progressVariableName);
		currentMissionIdVariable = itemFSM.FsmVariables.GetFsmString (currentMissionIdVariableName);
		achievementIndexVariable = itemFSM.FsmVariables.GetFsmInt (achievementIndexVariableName);
		achievementNameVariable = itemFSM.FsmVariables.GetFsmString (achievementNameVariableName);
		currentLevelVariable = itemFSM.FsmVariables.GetFsmInt (currentLevelVariableName);
		descriptionVariable = itemFSM.FsmVariables.GetFsmString (descriptionVariableName);
        iconVariable = itemFSM.FsmVariables.GetFsmTexture(iconVariableName);
		achievementRewardPositionVariable = itemFSM.FsmVariables.GetFsmVector3 (achievementRewardPositionVariableName);
		progressPercentageVariable = itemFSM.FsmVariables.GetFsmFloat (progressPercentageVariableName);
		progressStringVariable = itemFSM.FsmVariables.GetFsmString (progressStringVariableName);
        isCompleteVariable = itemFSM.FsmVariables.GetFsmBool(isCompleteVariableName);
		achievementLevelVariable = itemFSM.FsmVariables.GetFsmInt(achievementLevelsVariableName);
	}
	
	// Update is called once per frame
	void Update()
    {
	
	}

	/// <summary>
	/// Claims the achievement reward.
	/// </summary>
	public void ClaimReward()
	{
        // Does nothing when MissionController cannot be resolved, and does nothing if no mission
        // matches.
        if (this.MissionController != null)
		{
			for(int i = 0; i < this.MissionController.achievementInstances.Count; i++)
			{
				// The outer loop finds the achievement whose id equals the FSM's id. The inner
				// loop looks for a mission that has a reward, is complete, is not yet claimed and
				// matches CurrentMissionId.
				if(string.Equals(achivementIdVariable.Value, this.MissionController.achievementInstances[i].id))
				{
					for(int j = 0; j < this.MissionController.achievementInstances[i].MissionList.Count; j++)
					{
                        Mission missionInstance = this.MissionController.achievementInstances[i].MissionList[j];

						if(missionInstance.reward != null && missionInstance.IsComplete && !missionInstance.reward.RewardClaimed &&  string.Equals(currentMissionIdVariable.Value, missionInstance.ID))
						{

                            TraceContextParameterCollection traceParameters = new TraceContextParameterCollection();
                            traceParameters.Add(new TraceContextParameter("achievement", missionInstance.ID));

							// The reward type is taken from the FSM flags written by
							// UpdateVariables, not from the mission's own reward. Soft currency is
							// tested first, then hard currency, then store item.
							if(ProfileManager != null)
							{
								int.TryParse(achivementRewardAmountVariable.Value, out rewardAmount);
								
								if(isSoftCurrencyVariable.Value)
								{
                                    ProfileManager.CurrentPlayerProfile.Resources.SoftCurrency.Quantity += rewardAmount;
                                    // The reward is marked claimed before UpdateVariables.
                                    // UpdateVariables skips claimed missions, so the FSM then
                                    // shows the next mission in the list.
                                    MissionController.achievementInstances[i].MissionList[j].reward.ClaimReward();
                                    this.itemFSM.SendEvent("CoinsEffect");
                                    UpdateVariables();
                                    PulsateItem();
                                    PlayClaimRewardEffect();
                                    // Notifies parent objects; DontRequireReceiver keeps this from
                                    // logging an error when no parent handles CollectedReward.
                                    SendMessageUpwards("CollectedReward", SendMessageOptions.DontRequireReceiver);
									// The break exits only the mission loop; the outer loop still
									// compares the remaining achievements' ids.
									break;
								}
								else if(isHardCurrencyVariable.Value)
								{
                                    ProfileManager.CurrentPlayerProfile.Resources.HardCurrency.Quantity += rewardAmount;
                                    MissionController.achievementInstances[i].MissionList[j].reward.ClaimReward();
                                    this.itemFSM.SendEvent("GemsEffect");
                                    UpdateVariables();
                                    PulsateItem();
                                    PlayClaimRewardEffect();
                                    SendMessageUpwards("CollectedReward", SendMessageOptions.DontRequireReceiver);
									break;
								}
								else if(isStoreItemVariable.Value && unlockStoreItem != null)
								{
                                    unlockStoreItem.itemKey = MissionController.achievementInstances[i].MissionList[j].reward.rewardStoreID;
                                    unlockStoreItem.storeCategory = MissionController.achievementInstances[i].MissionList[j].reward.storeCategory;
                                    MissionController.achievementInstances[i].MissionList[j].reward.ClaimReward();
									unlockStoreItem.AchievementComplete();
                                    this.itemFSM.SendEvent("ItemClaimed");
                                    UpdateVariables();
                                    PulsateItem();
                                    PlayClaimRewardEffect();
                                    SendMessageUpwards("CollectedReward", SendMessageOptions.DontRequireReceiver);
									break;
								}

							}

						}
					}
				
				}

			}
		}
	}

	/// <summary>
	/// Plays the claim reward effect.
	/// </summary>
	private void PlayClaimRewardEffect()
	{
		// Emits 30 particles in one burst.
		this.claimRewardEffect.Emit(30);
	}

	/// <summary>
	/// Updates the variables.
	/// </summary>
	private void UpdateVariables()
	{
		// Selects the achievement by the FSM's achievementIndex, not by the id that ClaimReward
		// matches on.
		if( MissionController != null && MissionController.achievementInstances[achievementIndexVariable.Value] != null) 
		{

			for( int i = 0; i < MissionController.achievementInstances[achievementIndexVariable.Value].MissionList.Count; i++) 
			{
				if (MissionController.achievementInstances [achievementIndexVariable.Value].MissionList[i].reward != null)
				{
					// Missions that are complete and claimed only set IsComplete to true and are
					// passed over. The first mission with a reward that is not both complete and
					// claimed fills the FSM, and the break ends the loop. Example: with three
					// levels where the first two are claimed, the third level's data is shown.
					if(MissionController.achievementInstances [achievementIndexVariable.Value].MissionList [i].IsComplete
                       && MissionController.achievementInstances [achievementIndexVariable.Value].MissionList [i].reward.RewardClaimed)
					{
                        isCompleteVariable.Value = true;
					}
					else
					{
						// InitReward runs before rewardType and rewardAmount are read below.
						MissionController.achievementInstances [achievementIndexVariable.Value].MissionList [i].reward.InitReward ();

						switch (MissionController.achievementInstances [achievementIndexVariable.Value].MissionList [i].reward.rewardType) 
						{
						case MissionReward.MissionRewardType.SOFT_CURRENCY:	
							isSoftCurrencyVariable.Value = true;
							isHardCurrencyVariable.Value = false;
							isStoreItemVariable.Value = false;
							achivementRewardAmountVariable.Value = MissionController.achievementInstances [achievementIndexVariable.Value].MissionList [i].reward.rewardAmount.ToString();
							break;
							
						case MissionReward.MissionRewardType.HARD_CURRENCY:	
							isHardCurrencyVariable.Value = true;
							isSoftCurrencyVariable.Value = false;
							// Each type resets both other flags.
							isStoreItemVariable.Value = false;
							achivementRewardAmountVariable.Value = MissionController.achievementInstances [achievementIndexVariable.Value].MissionList [i].reward.rewardAmount.ToString();
							break;
							
						// STORE_ITEM leaves the Reward string as it was; the store branch of
						// ClaimReward does not use the amount.
						case MissionReward.MissionRewardType.STORE_ITEM:	
							isStoreItemVariable.Value = true;
							isSoftCurrencyVariable.Value = false;
							isHardCurrencyVariable.Value = false;
							break;
						}

						// Progress and CurrentLevel come from the achievement; description, ID,
						// percentage and progress text come from the chosen mission.
						progressVariable.Value = MissionController.achievementInstances [achievementIndexVariable.Value].Progress;
						currentLevelVariable.Value = MissionController.achievementInstances [achievementIndexVariable.Value].CurrentLevel;
					
						descriptionVariable.Value = MissionController.achievementInstances [achievementIndexVariable.Value].MissionList [i].description;
					
						currentMissionIdVariable.Value = MissionController.achievementInstances [achievementIndexVariable.Value].MissionList [i].ID;
					
						progressPercentageVariable.Value = MissionController.achievementInstances [achievementIndexVariable.Value].MissionList [i].ProgressPercentage;

						progressStringVariable.Value = MissionController.achievementInstances [achievementIndexVariable.Value].MissionList [i].ProgressString;

						// AchievementLevels receives the mission count. IsComplete is then set
						// from the achievement as a whole.
						achievementLevelVariable.Value = MissionController.achievementInstances [achievementIndexVariable.Value].MissionList.Count;
                        isCompleteVariable.Value = MissionController.achievementInstances[achievementIndexVariable.Value].IsComplete;
						break;
					}
				}

			}
		}
	}
		
	/// <summary>
	/// Credits the FSM's amount without checking or marking any mission. The soft and hard flags
	/// are tested independently, so if both are true, both currencies are credited.
	/// </summary>
	public void GetReward()
	{
		if(ProfileManager != null)
		{	
			Quavarel.Log("-->> getReward");

			int.TryParse(achivementRewardAmountVariable.Value, out rewardAmount);
			
			if(isSoftCurrencyVariable.Value)
			{
				Quavarel.Log("-->> softCurrency reward");
				ProfileManager.CurrentPlayerProfile.Resources.SoftCurrency.Quantity += rewardAmount;
			}
			
			if(isHardCurrencyVariable.Value)
			{
				ProfileManager.CurrentPlayerProfile.Resources.HardCurrency.Quantity += rewardAmount;
			}
		}
	}

	/// <summary>
	/// Gets the achievement position.
	/// </summary>
	/// <param name="position">Position.</param>
	public void GetAchievementPosition(Vector3 position)
	{
		// Writes the given position into the FSM's AchievementRewardPosition variable.
		achievementRewardPositionVariable.Value = position;
	}

	/// <summary>
	/// Pulsates the item.
	/// </summary>
	void PulsateItem()
	{
		// Punches the scale by 0.5 on each axis over one second.
		iTween.PunchScale(base.gameObject, new Vector3(0.5f,0.5f,0.5f), 1f);
	}


}
