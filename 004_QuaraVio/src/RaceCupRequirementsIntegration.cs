/*
 * Fills the cup-requirements PlayMaker FSM with the texts and flags for the current race's bronze,
 * silver and gold trophies. Awake caches the FSM variables, sets the special-tournament and
 * portrait flags, and subscribes to orientation changes. UpdateVariables then picks a source: when
 * the race rewards controller is a TutorialResultsController, the three Resolve methods build
 * stage-specific tutorial texts; otherwise LevelManager's timed or scored trophy conditions become
 * localized strings. Both paths finish by copying the trophy-owned flags from LevelManager, and
 * OrientationChanged keeps the portrait flag current and broadcasts OrientationChange.
 */
using QuaraVio.Core;
using QuaraVio.NitroChimpWTCore;
using QuaraVio.NitroChimpWTCore.Controllers;
using QuaraVio.NitroChimpWTCore.Model;
using QuaraVio.NitroChimpWTCore.Interfaces;
using HutongGames.PlayMaker;
using UnityEngine;

public class RaceCupRequirementsIntegration : MonoBehaviour {
    #region Constants

    /// <summary>
    /// Each name must match a variable on mainFSM, since Awake looks them up as written.
    /// </summary>
    static string isScoredEventVariableName 			= "isScoredEvent"; 
	static string isTimedEventVariableName 				= "isTimedEvent"; 

	static string hasSilverTrophyVariableName 			= "hasSilverTrophy";
    static string hasGoldTrophyVariableName 			= "hasGoldTrophy";
    static string hasBronzeTrophyVariableName 			= "hasBronzeTrophy";
	
	static string scoreSilverRequirementVariableName 	= "scoreSilver";
	static string scoreGoldRequirementVariableName 		= "scoreGold";
	static string scoreBronzeRequirementVariableName 	= "scoreBronze";
	
	static string timeSilverRequirementVariableName 	= "timeSilver"; 
	static string timeGoldRequirementVariableName 		= "timeGold"; 
	static string timeBronzeRequirementVariableName 	= "timeBronze"; 

	static string isSpecialTournamentVariableName 		= "isSpecialTournament";

	static string isPortraitVariableName 				= "isPortrait";

	#endregion

	#region Public Members

	public PlayMakerFSM mainFSM;

    #endregion

    #region Private Members

    /// <summary>
    /// Written from LevelManager on every UpdateVariables call and then read back to choose between
    /// the scored and timed branches.
    /// </summary>
    private FsmBool isScoredEventVariable;
    /// <summary>
    /// Only ever set to true here; a scored event leaves whatever value it had.
    /// </summary>
    private FsmBool isTimedEventVariable;
    private FsmBool hasSilverTrophyVariable;
    private FsmBool hasGoldTrophyVariable;
    private FsmBool hasBronzeTrophyVariable;
	private FsmBool isSpecialTournamentVariable;

    private FsmString scoreSilverVariable;
    private FsmString scoreGoldVariable;
    private FsmString scoreBronzeVariable;
    private FsmString timeSilverVariable;
    private FsmString timeGoldVariable;
    private FsmString timeBronzeVariable;

	private FsmBool isPortraitVariable;

	private LevelManager levelManager;
	private TutorialResultsController tutorialResultsController;

	#endregion

	#region Properties

	/// <summary>
	/// Resolved through IRaceRewardsController and cast with as, so it stays null when another
	/// controller type is registered. That null sends UpdateVariables down the non-tutorial path,
	/// and the lookup repeats on each access while it is null.
	/// </summary>
	protected TutorialResultsController TutorialResultsController {
		get {			
			if (!tutorialResultsController && Quavarel.CanResolve<IRaceRewardsController>()) {
				tutorialResultsController = Quavarel.Resolve<IRaceRewardsController>() as TutorialResultsController;
			}
            return tutorialResultsController;
        }
    }

	protected LevelManager LevelManager {
		get {
			// Re-resolved when missing or disposed, so a LevelManager that was replaced is picked
			// up on the next access.
			if (!levelManager || (levelManager && levelManager.IsDisposed)) {
				levelManager = Quavarel.Resolve<LevelManager>();
			}
			return levelManager;
		}
	}

	#endregion

	#region Unity Callbacks

	void Awake() {
		OrientationCheck.OnOrientationChange += OrientationChanged;
		
		isScoredEventVariable 				= mainFSM.FsmVariables.GetFsmBool(isScoredEventVariableName);
		isTimedEventVariable		 		= mainFSM.FsmVariables.GetFsmBool(isTimedEventVariableName);
		hasSilverTrophyVariable 			= mainFSM.FsmVariables.GetFsmBool(hasSilverTrophyVariableName);
		hasGoldTrophyVariable 				= mainFSM.FsmVariables.GetFsmBool(hasGoldTrophyVariableName);
		hasBronzeTrophyVariable 			= mainFSM.FsmVariables.GetFsmBool(hasBronzeTrophyVariableName);
		scoreSilverVariable 				= mainFSM.FsmVariables.GetFsmString(scoreSilverRequirementVariableName);
		scoreGoldVariable 					= mainFSM.FsmVariables.GetFsmString(scoreGoldRequirementVariableName);
		scoreBronzeVariable 				= mainFSM.FsmVariables.GetFsmString(scoreBronzeRequirementVariableName);
		timeSilverVariable 					= mainFSM.FsmVariables.GetFsmString(timeSilverRequirementVariableName);
		timeGoldVariable 					= mainFSM.FsmVariables.GetFsmString(timeGoldRequirementVariableName);
		timeBronzeVariable 					= mainFSM.FsmVariables.GetFsmString(timeBronzeRequirementVariableName);
		isPortraitVariable 					= mainFSM.FsmVariables.GetFsmBool(isPortraitVariableName);
		isSpecialTournamentVariable 		= mainFSM.FsmVariables.GetFsmBool(isSpecialTournamentVariableName);
		
		// The flag is cleared in every other case, including when no level manager or tournament
		// event exists.
		if (LevelManager != null && LevelManager.CurrentTournamentEvent != null && LevelManager.CurrentTournamentEvent.IsSpecialOrDailyTournament) {
			isSpecialTournamentVariable.Value = true;
		} else {
			isSpecialTournamentVariable.Value = false;
		}		
		
		// Runs only when portrait is enabled. Orientations other than Portrait and LandscapeLeft
		// leave the flag unchanged, but the broadcast still happens.
		if (OrientationCheck.IsPortraitEnabled) {
			if (Screen.orientation == ScreenOrientation.Portrait) {
				isPortraitVariable.Value = true;
			}
			
			if (Screen.orientation == ScreenOrientation.LandscapeLeft) {
				isPortraitVariable.Value = false;
			}
			
			PlayMakerFSM.BroadcastEvent("OrientationChange");
		}
	}

	void OnDestroy() {
		OrientationCheck.OnOrientationChange -= OrientationChanged;
	}
    
    #endregion
    
	public void UpdateVariables () {
		// Needs Awake to have cached the variables and a LevelManager to resolve, because both are
		// used directly.
		isScoredEventVariable.Value = LevelManager.IsScoreEvent;
		// A tutorial controller takes priority, and its texts go into the time variables whatever
		// kind the event is.
		if(TutorialResultsController!=null){
			timeSilverVariable.Value = ResolveTutorialEventSilverCupRequirement(LevelManager.CurrentTrack.TutorialStage);
			timeGoldVariable.Value = ResolveTutorialEventGoldCupRequirement(LevelManager.CurrentTrack.TutorialStage);
			timeBronzeVariable.Value = ResolveTutorialEventBronzeCupRequirement(LevelManager.CurrentTrack.TutorialStage);
			hasSilverTrophyVariable.Value = LevelManager.HasSilverTrophy;
			hasGoldTrophyVariable.Value = LevelManager.HasGoldTrophy;
			hasBronzeTrophyVariable.Value = LevelManager.HasBronceTrophy;

		}else{
			if(!isScoredEventVariable.Value){
				isTimedEventVariable.Value = true;				
				
				if (LevelManager.CurrentEvent != null) {
					// The bronze text changes only when a regular event exists; with only a
					// tournament event it keeps its earlier value.
					timeBronzeVariable.Value = LevelManager.GetWinCondition(LevelManager.CurrentEvent);
				}

				// TimeAttack events, regular or tournament, get the timed prefix and postfix;
				// other timed events get only the beat-time prefix. Both wrap the converted time
				// in the same inline markup.
				if ((LevelManager.CurrentEvent != null && LevelManager.CurrentEvent.EventType == TrackEventType.TimeAttack) || 
					(LevelManager.CurrentTournamentEvent != null && LevelManager.CurrentTournamentEvent.EventType == TrackEventType.TimeAttack)) {
					timeSilverVariable.Value = Quavarel.Language.Get("CUP_REQUIREMENTS_TIMED_PREFIX", "HUD") + "<#00FFEB>" + LevelManager.ConvertToRaceTime(LevelManager.SilverTrophyCondition) + "</color> " + Quavarel.Language.Get("CUP_REQUIREMENTS_TIMED_POSTFIX", "HUD");
					timeGoldVariable.Value = Quavarel.Language.Get("CUP_REQUIREMENTS_TIMED_PREFIX", "HUD") + "<#00FFEB>" + LevelManager.ConvertToRaceTime(LevelManager.GoldTrophyCondition) + " </color> " + Quavarel.Language.Get("CUP_REQUIREMENTS_TIMED_POSTFIX", "HUD");
				} else {
					timeSilverVariable.Value = Quavarel.Language.Get("CUP_REQUIREMENTS_BEAT_TIME_PREFIX", "HUD") + " <#00FFEB>" + LevelManager.ConvertToRaceTime(LevelManager.SilverTrophyCondition) + " </color> ";
					timeGoldVariable.Value = Quavarel.Language.Get("CUP_REQUIREMENTS_BEAT_TIME_PREFIX", "HUD") + " <#00FFEB>" + LevelManager.ConvertToRaceTime(LevelManager.GoldTrophyCondition) + " </color> ";
				}
				
			}else{
				// The <X> placeholder becomes the score threshold, so a SilverTrophyConditionScore
				// of 1200 puts "1200" in place of <X>.
				scoreSilverVariable.Value = Quavarel.Language.Get("STYLE_CUP_REQ_2", "InRace").Replace("<X>", LevelManager.SilverTrophyConditionScore.ToString());
				scoreGoldVariable.Value = Quavarel.Language.Get("STYLE_CUP_REQ_2", "InRace").Replace("<X>", LevelManager.GoldTrophyConditionScore.ToString());
				
				if (LevelManager.CurrentEvent != null) {
					// Bronze shows a fixed text with no number, and only when a regular event
					// exists.
					scoreBronzeVariable.Value = Quavarel.Language.Get("STYLE_CUP_REQ_1", "InRace");
				}
			}
			
			hasSilverTrophyVariable.Value = LevelManager.HasSilverTrophy;
			hasGoldTrophyVariable.Value = LevelManager.HasGoldTrophy;
			hasBronzeTrophyVariable.Value = LevelManager.HasBronceTrophy;

		}
	}

	//---- Private Methods ----

	private void OrientationChanged(DeviceOrientation orientation) {
		// Ignored unless portrait is enabled. Face-up, face-down and upside-down leave the flag
		// unchanged but still rebroadcast.
		if (!OrientationCheck.IsPortraitEnabled) return;
		
		if (orientation == DeviceOrientation.Portrait) {
			isPortraitVariable.Value = true;
		} else if (orientation == DeviceOrientation.LandscapeLeft || orientation == DeviceOrientation.LandscapeRight) {
			isPortraitVariable.Value = false;
		}

		PlayMakerFSM.BroadcastEvent("OrientationChange");
	}

	/// <summary>
	/// Silver reads tutorial cap index 1, gold index 2 and bronze index 0, so CurrentTutorialCaps
	/// needs at least three entries for the stages that use them. The result is empty when no
	/// controller resolves or the stage is not listed.
	/// </summary>
	private string ResolveTutorialEventSilverCupRequirement (TutorialStageType tutorialStage){
		string result = string.Empty;
		if (TutorialResultsController != null) {
			switch (tutorialStage) {
			case TutorialStageType.Acceleration:   
				result = Quavarel.Language.Get ("ACCEL_CUP_2", "Tutorial").Replace("<X>", TutorialResultsController.CurrentTutorialCaps[1].PickedCoins.ToString());
				break;
			case TutorialStageType.Stunts:           
				result = Quavarel.Language.Get ("STUNT_CUP_2", "Tutorial").Replace("<X>", TutorialResultsController.CurrentTutorialCaps[1].StuntsDone.ToString());
				break;
			case TutorialStageType.Boost:            
				// For this stage the placeholder takes a fixed count instead of a cap value.
				result = Quavarel.Language.Get ("BOOST_CUP_2", "Tutorial").Replace("<X>", "4");
				break;
			case TutorialStageType.Items:           
				result = Quavarel.Language.Get ("ITEM_CUP_2", "Tutorial").Replace("<X>", TutorialResultsController.CurrentTutorialCaps[1].ItemsUsed.ToString());
				break;
			case TutorialStageType.Final:   
			case TutorialStageType.Overall:  
				// Final and Overall both show the silver race-time condition.
				result =  LevelManager.ConvertToRaceTime (LevelManager.SilverTrophyCondition);
				break;
			}
		}
		return result;
	}

	private string ResolveTutorialEventGoldCupRequirement (TutorialStageType tutorialStage){
		string result = string.Empty;
		if (TutorialResultsController != null) {
			switch (tutorialStage) {
			case TutorialStageType.Acceleration:   
				result = Quavarel.Language.Get ("ACCEL_CUP_3", "Tutorial").Replace("<X>", TutorialResultsController.CurrentTutorialCaps[2].PickedCoins.ToString());
				break;
			case TutorialStageType.Stunts:           
				result = Quavarel.Language.Get ("STUNT_CUP_3", "Tutorial").Replace("<X>", TutorialResultsController.CurrentTutorialCaps[2].StuntsDone.ToString());
				break;
			case TutorialStageType.Boost:            
				// Unlike the other gold texts, no placeholder is replaced here.
				result = Quavarel.Language.Get ("BOOST_CUP_3", "Tutorial");
				break;
			case TutorialStageType.Items:           
				result = Quavarel.Language.Get ("ITEM_CUP_3", "Tutorial").Replace("<X>", TutorialResultsController.CurrentTutorialCaps[2].ItemsUsed.ToString());
				break;
			case TutorialStageType.Final:   
			case TutorialStageType.Overall:  
				// Final and Overall both show the gold race-time condition.
				result =  LevelManager.ConvertToRaceTime (LevelManager.GoldTrophyCondition);
				break;
			}
		}
		return result;
	}

	private string ResolveTutorialEventBronzeCupRequirement (TutorialStageType tutorialStage){
		string result = string.Empty;
		if (TutorialResultsController != null) {
			switch (tutorialStage) {
			case TutorialStageType.Acceleration:  
				// Acceleration bronze uses DefaulLaneChangeCount instead of a tutorial cap.
				result = Quavarel.Language.Get ("ACCEL_CUP_1", "Tutorial").Replace("<X>", TutorialResultsController.DefaulLaneChangeCount.ToString());
				break;
			case TutorialStageType.Stunts:           
				result = Quavarel.Language.Get ("STUNT_CUP_1", "Tutorial").Replace("<X>", TutorialResultsController.CurrentTutorialCaps[0].StuntsDone.ToString());
				break;
			case TutorialStageType.Boost:            
				result = Quavarel.Language.Get ("BOOST_CUP_1", "Tutorial");
				break;
			case TutorialStageType.Items:           
				result = Quavarel.Language.Get ("ITEM_CUP_1", "Tutorial").Replace("<X>", TutorialResultsController.CurrentTutorialCaps[0].ItemsUsed.ToString());
				break;
			case TutorialStageType.Final:  
				// Final uses the current event's win condition, while Overall gets a fixed
				// localized text.
				result =  LevelManager.GetWinCondition(LevelManager.CurrentEvent);
				break;
			case TutorialStageType.Overall: 
				result = Quavarel.Language.Get ("OVERALL_CUP_1", "Tutorial");
				break;
			}
		}
		return result;
	}
}
