namespace QuaraVio.NitroChimpWTCore.Interfaces
{
	using System;

	using QuaraVio.NitroChimpWTCore.Model;
	using QuaraVio.ObmeZaWTCore.Controllers;

	/// <summary>
	/// The results and rewards of the race in progress, registered as a singleton by the results
	/// controller of the event type (speed, style, time attack, head to head, tutorial): victory
	/// and cups, best scores, cash and experience, and the profile updates at the end of the race.
	/// </summary>
	public interface IRaceRewardsController
	{
		ProfileExperienceManager ProfileExperienceManager { get; }

		ITricksController TricksController { get; }

		Track TrackInfo { get; }

		ICharacterDefinition PlayerCharacterDefinition { get; }

		string LevelName { get; }

		DateTime PlayerRaceTime { get; }

		string PlayerBestTotalStuntScore { get; }

		string PlayerBestRaceTime { get; }

		string PlayerBestCountdownTime { get; }

		bool IsVictory { get; }

		bool IsNewRecord { get; }

		bool HasBronceMedal { get; }

		bool HasSilverMedal { get; }

		bool HasGoldMedal { get; }

		bool AlreadyHadBronceMedal { get; }

		bool AlreadyHadSilverMedal { get; }

		bool AlreadyHadGoldMedal { get; }

		bool IsDebugCups { get; set; }

		int DebugCupsQuantity { get; set; }

		float FinalCashAdd { get; }

		float FinalExperienceAdd { get; }

		bool ValidateRewardCap(int index);

		float ExtrapolateScore(TrackVehicle trackVehicle, TrackVehicle playerTrackVehicle, float totalStuntScore);

		void UpdatePlayerLevel(int playerLevel);

		void CalculateRewardAdds(bool alreadyWonEvent);

		void CalculateCupsAdds();

		void CalculateFinalTimeResults();

		void SaveEventProfile(string eventId);

		void SetPlayerAutomaticWinScore();
	}
}
