/*
 * Connects one tournament list item's PlayMaker variables to the tournament server view model.
 * Start caches the FSM variable handles by name, so SelectTournament, UpdateVariables and
 * UpdateTimer depend on it having run first. SelectTournament copies the item's TournamentID into
 * the event-selection integration and switches panels. UpdateVariables turns reward label strings
 * into has-reward flags, and UpdateTimer writes a countdown label for daily or pro tournaments.
 * EventSelection and TournamentSelection are resolved again on every access, while the other
 * services are cached after their first successful resolve.
 */
using QuaraVio.Contracts.UI;
using QuaraVio.Core;
using QuaraVio.Core.Interfaces;
using QuaraVio.NitroChimpWT;
using QuaraVio.NitroChimpWTCore.Controllers;
using HutongGames.PlayMaker;
using UnityEngine;

public class SpecialEventItemItegration : MonoBehaviour
{
	protected ISocial Social
	{
		get
		{
			if (social == null && C2gs.CanResolve<ISocial>()) 
			{
				social = C2gs.Resolve<ISocial>();
			}
			return social;
		}
	}
	public TournamentServerViewModel ServerViewModel
	{
		get
		{
			if (serverViewModel == null && C2gs.CanResolve<TournamentServerViewModel>()) 
			{
				serverViewModel = C2gs.Resolve<TournamentServerViewModel>();
			}
			return serverViewModel;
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
	public SpecialTournamentEventSelectionIntegration EventSelection
	{
		get
		{

            // Each read replaces the field, so it holds only the result of the latest lookup, or
            // null when the type is not registered.
            if (C2gs.CanResolve<SpecialTournamentEventSelectionIntegration>())
            {
                eventSelection = C2gs.Resolve<SpecialTournamentEventSelectionIntegration>();
            }
            else
            {
                eventSelection = null;
            }
			return eventSelection;
		}
	}
	public SpecialTournamentSelectionIntegration TournamentSelection
	{
		get
		{
            if (C2gs.CanResolve<SpecialTournamentSelectionIntegration>())
            {
                tournamentSelection = C2gs.Resolve<SpecialTournamentSelectionIntegration>();
            }
            else
            {
                tournamentSelection = null;
            }
			return tournamentSelection;
		}
	}
	public PlayMakerFSM itemFSM;
	/// <summary>
	/// These strings must match variable names defined on itemFSM, because Start looks the
	/// variables up by these names.
	/// </summary>
	public const string currentSelectedTournamentVariableName = "TournamentID";
	private const string remainingTimeVariableName  = "remainingTime";
	private const string isDailyVariableName  = "isDaily";
	private const string isProVariableName = "IsPro";
	private const string isNewName = "IsNew";
	private const string softCurrencyLabelVariableName = "softReward";
	private const string hardCurrencyLabelVariableName = "Reward";
	private const string hasHardCurrencyVariableName = "hasHardCurrency";
	private const string hasSoftCurrencyVariableName = "hasSoftCurrency";
	
	FsmString currentSelectedTournamentVariable;
	FsmString  remainingTimeVariable;
	FsmBool  isDailyVariable;
	FsmBool isProVariable;
	FsmBool isNewVariable;
	FsmString softCurrencyLabelVariable;
	FsmString hardCurrencyLabelVariable;
	FsmBool hasSoftCurrencyVariable;
	FsmBool hasHardCurrencyVariable;
	public string tournamentID;
	private int softCurrencyRewardInt;
	private int hardCurrencyRewardInt;
	SpecialTournamentEventSelectionIntegration eventSelection;
	TournamentServerViewModel serverViewModel;
	SpecialTournamentSelectionIntegration tournamentSelection;
	private IDialogBox dialogBox;
	private ISocial social;
	
	void Start ()
	{
		// The handles are kept so that later writes to their Value go straight into the FSM that
		// drives the item's display.
		currentSelectedTournamentVariable = itemFSM.FsmVariables.GetFsmString(currentSelectedTournamentVariableName);
		remainingTimeVariable =itemFSM.FsmVariables.GetFsmString(remainingTimeVariableName);
		isDailyVariable = itemFSM.FsmVariables.GetFsmBool(isDailyVariableName);
		isProVariable = itemFSM.FsmVariables.GetFsmBool(isProVariableName);
		isNewVariable = itemFSM.FsmVariables.GetFsmBool(isNewName);
		softCurrencyLabelVariable = itemFSM.FsmVariables.GetFsmString(softCurrencyLabelVariableName);
		hardCurrencyLabelVariable = itemFSM.FsmVariables.GetFsmString(hardCurrencyLabelVariableName);
		hasHardCurrencyVariable = itemFSM.FsmVariables.GetFsmBool(hasHardCurrencyVariableName);
		hasSoftCurrencyVariable = itemFSM.FsmVariables.GetFsmBool(hasSoftCurrencyVariableName);
	}

	public void SelectTournament()
	{
		// Both selections must resolve before the id is read, and the panel changes only when
		// ServerViewModel also resolves; tournamentID is stored even when it does not.
		if (EventSelection != null && TournamentSelection != null)
		{
			tournamentID = currentSelectedTournamentVariable.Value;

			if(ServerViewModel != null)
			{
				if (EventSelection != null)
				{
					EventSelection.TournamentID = tournamentID;
				}
				ChangePanel();
			}
		}
	}
	private void ChangePanel()
	{
		// The selected id is set on the event selection before GoToEveventSelction runs, so the
		// new panel sees it.
		EventSelection.currenSelectedTournamentID = currentSelectedTournamentVariable.Value;
		TournamentSelection.GoToEveventSelction();
	}
	private void ShowConfirmationCompleted(bool confirmed)
	{
		if(confirmed)
		{
			if(ServerViewModel != null)
			{
				// The id is saved as active before the event profiles are reset, and the reset
				// reads that active id back from the server view model.
				ServerViewModel.SaveTournIdActive(currentSelectedTournamentVariable.Value);
				ChangePanel();
			}
			if (EventSelection.ProfileManager != null)
			{
				EventSelection.ProfileManager.ResetEventProfiles(ServerViewModel.TournanemtIdActive(), true);
			}
		}
	}
	public void UpdateVariables()
	{
		if(!string.IsNullOrEmpty(softCurrencyLabelVariable.Value))
		{
			// An empty label leaves its flag unchanged. Non-numeric text parses to 0, which clears
			// the flag. "150" sets the flag; "0" or "-5" clears it.
			int.TryParse(softCurrencyLabelVariable.Value, out softCurrencyRewardInt);
			
			if(softCurrencyRewardInt > 0)
			{
				hasSoftCurrencyVariable.Value = true;
			}
			else
			{
				hasSoftCurrencyVariable.Value = false;
			}
		}
		if(!string.IsNullOrEmpty(hardCurrencyLabelVariable.Value))
		{
			int.TryParse(hardCurrencyLabelVariable.Value, out hardCurrencyRewardInt);
			
			if(hardCurrencyRewardInt > 0)
			{
				hasHardCurrencyVariable.Value = true;
			}
			else
			{
				hasHardCurrencyVariable.Value = false;
			}
		}
	}
	public void UpdateTimer()
	{
		if(ServerViewModel != null)
		{
			if(isDailyVariable != null)
			{
				if(isDailyVariable.Value == true)
				{
					// CounterDaily refreshes the counts first, then the largest non-zero unit is
					// shown: 2 h 10 min gives "2 Hours remaining", and 0 h 1 min gives "1 Minute
					// remaining". When every count is zero the previous text stays.
					ServerViewModel.CounterDaily();
					if(ServerViewModel.DailyHoursInt > 0)
					{
						if(ServerViewModel.DailyHoursInt == 1)
						{
							remainingTimeVariable.Value = ServerViewModel.DailyHours + " Hour remaining";
						}
						else
						{
							remainingTimeVariable.Value = ServerViewModel.DailyHours + " Hours remaining";
						}
					}
					else if(ServerViewModel.DailyMinutesInt > 0)
					{
						if(ServerViewModel.DailyMinutesInt == 1)
						{
							remainingTimeVariable.Value = ServerViewModel.DailyMinutes + " Minute remaining";
						}
						else
						{
							remainingTimeVariable.Value = ServerViewModel.DailyMinutes + " Minutes remaining";
						}
					}
					else if(ServerViewModel.DailySecondsInt > 0)
					{
						if(ServerViewModel.DailySecondsInt == 1)
						{
							remainingTimeVariable.Value = ServerViewModel.DailySeconds + " Second remaining";
						}
						else
						{
							remainingTimeVariable.Value = ServerViewModel.DailySeconds + " Seconds remaining";
						}
					}
				}
			}
		}
		// The pro block runs after the daily one, so if both flags are true the pro countdown
		// overwrites the daily text.
		if(ServerViewModel != null)
		{
			if(isProVariable != null)
			{
				if(isProVariable.Value == true)
				{
					ServerViewModel.CounterPro();
					// Pro countdowns start at days: 1 day 5 h gives "1 Day remaining", and 0 days
					// 3 h gives "3 Hours remaining".
					if(ServerViewModel.ProDaysInt > 0)
					{
						if(ServerViewModel.ProDaysInt == 1)
						{
							remainingTimeVariable.Value = ServerViewModel.ProDays + " Day remaining";
						}
						else
						{
							remainingTimeVariable.Value = ServerViewModel.ProDays + " Days remaining";
						}
					}
					else if(ServerViewModel.ProHoursInt > 0)
					{
						if(ServerViewModel.ProHoursInt == 1)
						{
							remainingTimeVariable.Value = ServerViewModel.ProHours + " Hour remaining";
						}
						else
						{
							remainingTimeVariable.Value = ServerViewModel.ProHours + " Hours remaining";
						}
					}
					else if(ServerViewModel.ProMinutesInt > 0)
					{
						if(ServerViewModel.ProMinutesInt == 1)
						{
							remainingTimeVariable.Value = ServerViewModel.ProMinutes + " Minute remaining";
						}
						else
						{
							remainingTimeVariable.Value = ServerViewModel.ProMinutes + " Minutes remaining";
						}
					}
					else if(ServerViewModel.ProSecondsInt > 0)
					{
						if(ServerViewModel.ProSecondsInt == 1)
						{
							remainingTimeVariable.Value = ServerViewModel.ProSeconds + " Second remaining";
						}
						else
						{
							remainingTimeVariable.Value = ServerViewModel.ProSeconds + " Seconds remaining";
						}
					}
				}
			}
		}
	}
}
