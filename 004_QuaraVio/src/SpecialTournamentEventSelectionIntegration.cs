using UnityEngine;
using QuaraVio.NitroChimpWTCore.Controllers;

/// <summary>
/// The race list screen of a special tournament. Registered as a singleton while alive, so the
/// tournament list entries can hand it the tournament the player picked.
/// </summary>
public class SpecialTournamentEventSelectionIntegration : MonoBehaviour
{
	/// <summary>
	/// The id of the tournament whose entry was pressed last, written before the screen opens.
	/// </summary>
	public string currenSelectedTournamentID;

	private string tournamentID;
	private ProfileManager profileManager;

	/// <summary>
	/// The id of the tournament shown by this screen.
	/// </summary>
	public string TournamentID
	{
		get { return tournamentID; }
		set { tournamentID = value; }
	}

	public ProfileManager ProfileManager
	{
		get
		{
			if (profileManager == null && QuaraVio.Core.Quavarel.CanResolve<ProfileManager>())
			{
				profileManager = QuaraVio.Core.Quavarel.Resolve<ProfileManager>();
			}
			return profileManager;
		}
	}

	private void Awake()
	{
		// Registered in Awake, so the list entries can resolve it from their Start.
		QuaraVio.Core.Quavarel.RegisterSingleton<SpecialTournamentEventSelectionIntegration>(this);
	}

	private void OnDestroy()
	{
		QuaraVio.Core.Quavarel.UnregisterSingleton<SpecialTournamentEventSelectionIntegration>();
	}
}
