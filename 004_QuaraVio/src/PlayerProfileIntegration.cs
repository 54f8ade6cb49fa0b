/*
 * Keeps the top profile widget, which a PlayMaker FSM drives, in step with the player's profile.
 * It copies level, level progress, level cap, cups and currency amounts into named FSM variables,
 * then sends FSM events such as Refresh or IncrementPlayerExperience. Start must run first,
 * because it looks up every FSM variable that the update methods write to and seeds the currency
 * labels. Reward particles feed back into the widget: each experience particle caught by the
 * widget's particle destroyer calls IncrementExperience, which moves the meter one point at a time
 * and rolls over into the next level. The widget hides while a race runs and comes back when the
 * race finishes.
 */
using QuaraVio.Contracts;
using QuaraVio.Core;
using QuaraVio.Core.PreAllocatedObjects;
using QuaraVio.NitroChimpWTCore.ContractModel;
using QuaraVio.NitroChimpWTCore.Controllers;
using QuaraVio.NitroChimpWTCore.Events;
using QuaraVio.NitroChimpWTCore.Model;
using HutongGames.PlayMaker;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using QuaraVio.ObmeZaWTCore.Controllers;

public class PlayerProfileIntegration : MonoBehaviour
{
	#region Public Member fields
	/// <summary>
	/// Viewport position of the experience widget, set in Start only when both the widget and the
	/// camera are assigned; it is static, so other code can read it without a reference to this
	/// component.
	/// </summary>
	public static Vector3 finalPosition;

	/// <summary>
	/// Start reads this once to decide whether the unlocked-items preview button animates;
	/// ShowNextUnlockedItems clears it after the preview is shown.
	/// </summary>
	public static bool playWidgetAnim;

	public PlayMakerFSM mainFSM;
	#endregion

	#region Private Member fields

	private Vector3 expEffectOrigin;

	/// <summary>
	/// The meter only uses the part of the bar between minProgressBar and maxProgressBar, and level
	/// progress 0..1 is mapped into that span.
	/// </summary>
	[Header("Level Progress Bar Config")]
	[Range(0,1)]
	public float minProgressBar;

	[Range(0,1)]
	public float maxProgressBar = 1f;

	[SerializeField]
	private GameObject experienceWidgetGameObject;

	[SerializeField]
	private Camera camera;

	[SerializeField]
	private Animation previewUnlockedBtnAnim;
	#endregion

	#region PlayMaker fields

	/// <summary>
	/// Names looked up on mainFSM in Start; they must match the FSM's variable names exactly or the
	/// lookups find nothing.
	/// </summary>
	private const string currentlevelVariableName = "CurrentLevel";

	private const string currentLevelValueVariableName = "CurrentLevelValue";

	private const string currentlevelProgressVariableName = "CurrentLevelProgress";

	private const string levelCapVariableName			= "Levelcap";

	private const string cupsWonVariableName = "CupsWon";

	private const string hardCurrentEarnedVariableName = "HardCurrencyEarned";

	private const string softCurrentEarnedVariableName = "SoftCurrencyEarned";

	private FsmString currentlevelVariable;

	private FsmInt currentlevelValueVariable;

	private FsmFloat currentlevelProgressVariable;

	private FsmInt levelCapVariable;

	private FsmString cupsWonVariable;

	private FsmString hardCurrentEarnedVariable;

	private FsmString softCurrentEarnedVariable;
	#endregion


	public NumericLabelValueTween softCurrencyLabelTween;

	public NumericLabelValueTween hardCurrencyLabelTween;

	public CoinsUIParticleController coinsParticleEffect;
	
	public CoinsUIParticleController gemsParticleEffect;

	public CoinsUIParticleController expParticleEffect;

	public GraphicRaycaster graphicRaycaster;//used to enable/disable the clicking on the profile top widgets - used to block the user from opening the store while the main popup is opening

	private PlayerResources currentPlayerResources;

	private ProfileExperienceManager profileExperienceManager;

	private ProfileManager profileManager;

	private UnlockedItemsNotificatorIntegration itemsNotificatorIntegration;

	/// <summary>
	/// Real time of the last shake, which Pulsate compares against profileShakeCooldown.
	/// </summary>
	private float lastProfileShakeTime = 0f;
	private const float profileShakeCooldown = 0.1f;

	private float currentIncrementalExpValue = 0f;

	private int currentExpReward;

	private float startLevelProg;

	/// <summary>
	/// Width of the usable span of the bar, e.g. min 0.1 and max 0.9 give 0.8.
	/// </summary>
	public float ExpBarRange
	{
		get
		{
			return (maxProgressBar - minProgressBar);
		}
	}

	/// <summary>
	/// Resolved lazily through C2gs and cached once found; it stays null while the type can't be
	/// resolved, so callers check for null.
	/// </summary>
	public ProfileManager ProfileManager
	{
		get
		{
			if (profileManager == null && C2gs.CanResolve<ProfileManager>())
			{
				profileManager = C2gs.Resolve<ProfileManager>();
			}
			return profileManager;
		}
	}

	public ProfileExperienceManager ProfileExperienceManager
	{
		get
		{
			if (profileExperienceManager == null && C2gs.CanResolve<ProfileExperienceManager>())
			{
				profileExperienceManager = C2gs.Resolve<ProfileExperienceManager>();
			}
			return profileExperienceManager;
		}
	}

	/// <summary>
	/// Re-read from the current profile on every access while a ProfileManager exists; otherwise
	/// the last value read, or null, is returned.
	/// </summary>
	public PlayerResources CurrentPlayerResources
	{
		get
		{
			if(ProfileManager != null)
			{
				currentPlayerResources = ProfileManager.CurrentPlayerProfile.Resources;
			}
			return currentPlayerResources;
		}
	}

	public UnlockedItemsNotificatorIntegration ItemsNotificatorIntegration
	{
		get
		{
			if (itemsNotificatorIntegration == null && C2gs.CanResolve<UnlockedItemsNotificatorIntegration>())
			{
				itemsNotificatorIntegration = C2gs.Resolve<UnlockedItemsNotificatorIntegration>();
			}
			return itemsNotificatorIntegration;
		}
	}


	/// <summary>
	/// The FSM variables are fetched first because every update method writes through them. Then
	/// the currency labels are seeded from the current quantities, so later tweens start from the
	/// value already shown. The particle destroyer hook and the widget animation are each set up
	/// after a one-frame wait.
	/// </summary>
	IEnumerator Start()
	{
		iTween.Init(gameObject);
        currentlevelVariable = mainFSM.FsmVariables.GetFsmString(currentlevelVariableName);

		currentlevelValueVariable = mainFSM.FsmVariables.GetFsmInt(currentLevelValueVariableName);

		levelCapVariable = mainFSM.FsmVariables.GetFsmInt(levelCapVariableName);

		currentlevelProgressVariable = mainFSM.FsmVariables.GetFsmFloat(currentlevelProgressVariableName);
		
		cupsWonVariable = mainFSM.FsmVariables.GetFsmString(cupsWonVariableName);
		
		hardCurrentEarnedVariable = mainFSM.FsmVariables.GetFsmString(hardCurrentEarnedVariableName);
		
		softCurrentEarnedVariable = mainFSM.FsmVariables.GetFsmString(softCurrentEarnedVariableName);

		// CeilToInt rounds a fractional quantity up, e.g. 12.2 is shown as 13.
		softCurrentEarnedVariable.Value = Mathf.CeilToInt(CurrentPlayerResources.SoftCurrency.Quantity).ToString();

		hardCurrentEarnedVariable.Value = Mathf.CeilToInt(CurrentPlayerResources.HardCurrency.Quantity).ToString();

		C2gs.EventAggregator.GetEvent<RaceStartEvent>().Subscribe(OnRaceStart);

		C2gs.EventAggregator.GetEvent<RaceFinishedEvent>().Subscribe(OnRaceFinished);

		if(experienceWidgetGameObject != null && camera != null)
		{
			finalPosition = camera.WorldToViewportPoint(experienceWidgetGameObject.transform.position);
		}

		yield return null;

		expParticleEffect.ParticleDestroyer.onModifierEntered += OnEXPParticleDeath;

		yield return null;

		ToggleWidgetAnimation(playWidgetAnim);
	}


	/// <summary>
	/// Undoes the subscriptions made in Start, so the aggregator and the particle destroyer keep no
	/// handlers pointing at a destroyed object.
	/// </summary>
	private void OnDestroy()
	{
		expParticleEffect.ParticleDestroyer.onModifierEntered -= OnEXPParticleDeath;
		C2gs.EventAggregator.GetEvent<RaceStartEvent>().Unsubscribe(OnRaceStart);

		C2gs.EventAggregator.GetEvent<RaceFinishedEvent>().Unsubscribe(OnRaceFinished);

		itemsNotificatorIntegration = null;
	}

	#region Race related events listeners
	/// <summary>
	/// Hides the whole widget during a race; OnRaceFinished shows it again.
	/// </summary>
	private void OnRaceStart()
	{
		gameObject.SetActive(false);
	}

	private void OnRaceFinished(RaceFinishedEventArguments args)
	{
		gameObject.SetActive(true);
	}
	#endregion

	public void BringIn()
	{
		mainFSM.SendEvent("BringIn");
		mainFSM.SendEvent("RefreshProfile");
	}

	/// <summary>
	/// Copies profile data into the FSM variables before sending Refresh, so the FSM's refresh
	/// reads current values; it can also be run from the component's context menu.
	/// </summary>
	[ContextMenu("Refresh")]
	public void Refresh()
	{
		UpdateVariables();
		mainFSM.SendEvent("Refresh");
	}

	public void UpdateCupsVariable(int cups)
	{
		cupsWonVariable.Value = cups.ToString();
	}

	/// <summary>
	/// Compares the amount shown in the FSM variable with the profile amount. When they differ and
	/// a tween is assigned, the label counts from the old value to the new one, e.g. 120 to 150. In
	/// every case the variable ends up holding the new amount, so the next call tweens from there.
	/// The variable parses as a number because Start seeds it.
	/// </summary>
	public void UpdateSoftCurrency()
	{
		// Integer value of rewards
		int value = (int)CurrentPlayerResources.SoftCurrency.Quantity;
		
		// Current label value
		int currentValue = System.Convert.ToInt32(softCurrentEarnedVariable.Value);

		int ceilValue = Mathf.CeilToInt(value);
		
		if(softCurrencyLabelTween && currentValue != ceilValue)
		{
			softCurrencyLabelTween.TweenToValue(currentValue, ceilValue);
			
			// Store ending value
			softCurrentEarnedVariable.Value = ceilValue.ToString();
		}
		else
		{
			softCurrentEarnedVariable.Value = Mathf.CeilToInt(value).ToString();
		}
	}

	/// <summary>
	/// Same steps as UpdateSoftCurrency, applied to the hard currency variable and tween.
	/// </summary>
	public void UpdateHardCurrency()
	{
		int value = (int)CurrentPlayerResources.HardCurrency.Quantity;
		
		// Current label value
		int currentValue = System.Convert.ToInt32(hardCurrentEarnedVariable.Value);

		int ceilValue = Mathf.CeilToInt(value);
		
		if(hardCurrencyLabelTween && currentValue != ceilValue)
		{
			hardCurrencyLabelTween.TweenToValue(currentValue, ceilValue);
			
			// Store ending value
			hardCurrentEarnedVariable.Value = ceilValue.ToString();
		}
		else
		{
			hardCurrentEarnedVariable.Value = Mathf.CeilToInt(value).ToString();
		}
	}

	/// <summary>
	/// Does nothing until the experience manager resolves. The level is written both as text and as
	/// an int; IncrementExperience later reads and raises the int. Progress is stored already
	/// mapped onto the bar span.
	/// </summary>
	public void UpdateExperience()
	{
		if(ProfileExperienceManager != null)
		{
			currentlevelVariable.Value = ProfileManager.CurrentPlayerProfile.CurrentLevel.ToString();
			currentlevelValueVariable.Value = ProfileManager.CurrentPlayerProfile.CurrentLevel;
			float levelProgress = ProfileExperienceManager.GetCurrentLevelProgress(CurrentPlayerResources.Experience.Quantity);

			// Update progress values
			UpdateExperienceVariables(levelProgress);
			
			levelCapVariable.Value = ProfileExperienceManager.LevelCap;
		}
	}

	/// <summary>
	/// Returns the manager's level cap, or 100 when the manager can't be resolved; it writes no FSM
	/// variable.
	/// </summary>
	public int UpdateLevelCap()
	{
		int levelCap = 100;

		if(ProfileExperienceManager != null)
		{
			levelCap = ProfileExperienceManager.LevelCap;
		}

		return levelCap;
	}

	/// <summary>
	/// Converts progress 0..1 into a bar value, e.g. 0.25 with a span of 0.1 to 0.9 gives 0.25 ×
	/// 0.8 + 0.1 = 0.3.
	/// </summary>
	public void UpdateExperienceVariables(float levelProgress)
	{
		float startLevelProgress = GetExperienceMeterValue(levelProgress);
		currentlevelProgressVariable.Value = startLevelProgress;
	}

	/// <summary>
	/// Skipped while MapHUDIntegration.loadedStore is set, which ReportIAPLoad does. After the
	/// preview, the button animation stops and playWidgetAnim is cleared, so a later Start won't
	/// restart it.
	/// </summary>
	public void ShowNextUnlockedItems()
	{
		if(ItemsNotificatorIntegration != null && !MapHUDIntegration.loadedStore)
        {
			ItemsNotificatorIntegration.PreviewNextUnlockedItems();

			playWidgetAnim = false;

			ToggleWidgetAnimation(false);
		}
	}

	private void ToggleWidgetAnimation(bool play)
	{
		if(previewUnlockedBtnAnim != null)
		{
			if(play)
			{
				previewUnlockedBtnAnim.Play();
			}
			else
			{
				previewUnlockedBtnAnim.Stop();
			}
		}
	}

	private float GetExperienceMeterValue(float levelProgress)
	{
		return (levelProgress * ExpBarRange) + minProgressBar;
	}

	/// <summary>
	/// Runs once for each experience particle that dies and adds one experience point to the meter
	/// instead of jumping to the profile total. The level comes from the FSM int variable, not from
	/// the profile, so the meter can pass through level-ups on its own.
	/// </summary>
	public void IncrementExperience()
	{
		if (ProfileExperienceManager.CurrentExperienceRow != null)
		{
			
			// The FSM level is one-based, while ExperienceTableCache is indexed from zero.
			int curLevelIndex = currentlevelValueVariable.Value - 1;

			float levelProgress = ProfileExperienceManager.GetCurrentLevelProgress(CurrentPlayerResources.Experience.Quantity);
			
			float curLevelMaxExp = ProfileExperienceManager.ExperienceTableCache[curLevelIndex].MaxExperienceValue;
			
			// Fraction of the current level that one point fills, e.g. 1/200 = 0.005.
			float EXPincr = (1f / curLevelMaxExp);
			
			//Transform the value here for the meter
			float start = GetLevelPercentFromExpBar(currentlevelProgressVariable.Value);
			
			// With a bar span of 0.1 to 0.9 and a bar value of 0.5, start is (0.5 − 0.1)/0.8 = 0.5
			// and final is 0.505.
			float final = start + EXPincr;
			
			// Rolls into the next level only when the table has a next row; at the last row, final
			// is simply clamped to 1 further down.
			if(final > 1f && curLevelIndex + 1 < ProfileExperienceManager.ExperienceTableCache.Count) // check for additional level up level up
			{
				int nextLevel = curLevelIndex + 1;
				
				// Example: start 0.998 at a max of 200 gives final 1.003, rem 0.003 and remExp 0.6
				// points; with a next-level max of 300, the new fill is 0.6/300 = 0.002.
				float rem = final - 1f;
				
				float remExp = rem * curLevelMaxExp;
				
				float nextLevelMaxExp = ProfileExperienceManager.ExperienceTableCache[nextLevel].MaxExperienceValue;
				
				//calculate remaining exp on next level
				
				curLevelMaxExp = nextLevelMaxExp;
				
				EXPincr = (1f / nextLevelMaxExp) * remExp;
				
				start = 0f;
				
				final = start + EXPincr;
				
				// Stored back one-based, so the next call indexes the new level's row.
				currentlevelValueVariable.Value = nextLevel  + 1;
				
				Debug.Log("Level up!, remaining exp = " + rem);
			}
			// The clamp keeps the meter inside the bar span.
			final = Mathf.Min(final, 1f);
			
			UpdateExperienceVariables(final);
			
			Debug.Log("CurLv =" + currentlevelValueVariable.Value
			          + " | curLevelMaxExp = " + curLevelMaxExp	
			          + " | EXPincr =  " + EXPincr
			          + " | start = " + start
			          + " | final = " + final
			          + " | endPos = " + currentlevelProgressVariable.Value
			          + " | realFinalEndPos = " + GetExperienceMeterValue(levelProgress)
			          + " | realTotalExp = " + levelProgress);
			
			// Sent after the variables are written, so the FSM animates toward the new value.
			mainFSM.SendEvent("IncrementPlayerExperience");
		}
	}

	/// <summary>
	/// Called by Refresh; does nothing while no resources are available.
	/// </summary>
	private void UpdateVariables()
	{
		if (CurrentPlayerResources != null)
		{
			UpdateExperience();
			
			UpdateCupsVariable((int)CurrentPlayerResources.EventsCups.Quantity);

			UpdateSoftCurrency();

			UpdateHardCurrency();
		}
	}

	/// <summary>
	/// Sets the shared store flag that ShowNextUnlockedItems checks.
	/// </summary>
	public void ReportIAPLoad()
	{
		MapHUDIntegration.loadedStore = true;
	}

	#region Incremental Slot Logic
	public void PlayCoinsParticleEffect(Vector3 startPos, int referenceAmount)
	{
		coinsParticleEffect.EmitParticles(startPos, referenceAmount);
	}

	public void PlayGemsParticleEffect(Vector3 startPos, int referenceAmount)
	{
		gemsParticleEffect.EmitParticles(startPos, referenceAmount);
	}

	/// <summary>
	/// Records the reward and the level progress before it is applied, then emits particles over
	/// the given time; each particle that reaches the destroyer later triggers IncrementExperience.
	/// </summary>
	public void PlayExpParticleEffect(Vector3 startPos, int referenceAmount, float time)
	{
		currentExpReward = referenceAmount;
		startLevelProg = ProfileExperienceManager.GetCurrentLevelProgress(CurrentPlayerResources.Experience.Quantity);
		expParticleEffect.EmitParticlesAtRate(startPos, referenceAmount, time);
	}

	public void Pulsate()
	{
		//Firing the same event multiple times can cause problems trying to get the animation component from a new instance that is currently animating(shake) and get the original scale (which is now different), so we wait until the cooldown has passed to fire it off, this should be done when a particle with a specific amount is being sent, and not at every iteration
		if(Time.realtimeSinceStartup - lastProfileShakeTime > profileShakeCooldown)
		{	
			// The shake lasts exactly the cooldown and ignores time scale, which matches the
			// real-time check above.
			iTween.ShakeScale(gameObject, iTween.Hash("amount", new Vector3(0.25f, 0.25f, 0f),  "time", profileShakeCooldown, "ignoretimescale", true));
			lastProfileShakeTime = Time.realtimeSinceStartup;
		}
	}

	void OnEXPParticleDeath(ParticleSystem.Particle particle)
    {
		IncrementExperience();
    }
	#endregion 

	/// <summary>
	/// Inverse of GetExperienceMeterValue, e.g. (0.3 − 0.1) / 0.8 = 0.25.
	/// </summary>
	private float GetLevelPercentFromExpBar(float barValue)
	{
		return (barValue - minProgressBar) / (ExpBarRange);
	}

	public void InteractableButtons(bool val)
	{
		graphicRaycaster.enabled = val;
	}

}
