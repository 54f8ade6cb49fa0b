using UnityEngine;
using QuaraVio.NitroChimpWT.SocialScoring;
using QuaraVio.Core.SocialScoring;
using QuaraVio.Core;

public class InitGameServices : MonoBehaviour {

	private LeaderboardsManager leaderboardManager;

	// Use this for initialization
	void Start () {
		// Registers the Android adapter as the singleton first, so the Resolve on the next line
		// returns that instance.
		C2gs.RegisterSingleton<LeaderboardsManager>(new GooglePlayServicesAdapterAndroid());
		leaderboardManager = C2gs.Resolve <LeaderboardsManager>();

		// The service is only started when the player has not cancelled the game services login
		// before; a missing key counts as not cancelled.
		if (PlayerPrefs.GetInt ("CancelledLoginToGS", 0) == 0) {
			leaderboardManager.InitService();	// si l'utilisateur n'a pas annulé lui même une première fois sa connection aux GS
		}
	}
}
