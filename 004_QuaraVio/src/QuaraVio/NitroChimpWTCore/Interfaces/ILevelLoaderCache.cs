namespace QuaraVio.NitroChimpWTCore.Interfaces
{
	using QuaraVio.Core.SubActions;
	using QuaraVio.NitroChimpWTCore.Model;

	using UnityEngine;

	/// <summary>
	/// Race selection data carried from the selection screens into the race scene: the event or
	/// tournament, the track, the player's and the computer racers' vehicles and characters, and
	/// the pickups and power-up chosen for the race.
	/// </summary>
	public interface ILevelLoaderCache
	{
		CharacterBaseDefinition[] ComputerCharacters { get; set; }

		string[] ComputerCharacterFacebookId { get; set; }

		Texture[] ComputerCharacterPicture { get; set; }

		MotorcyleBaseDefinition[] ComputerVehicles { get; set; }

		RaceEvent CurrentEvent { get; set; }

		TournamentEvent CurrentTournamentEvent { get; set; }

		Track CurrentTrack { get; set; }

		bool LoadingTournament { get; set; }

		CharacterBaseDefinition[] PlayerCharacters { get; set; }

		MotorcyleBaseDefinition[] PlayerVehicles { get; set; }

		SubActionFiredArgument[] RacePickups { get; set; }

		BasePowerUp SelectedPowerup { get; set; }

		void ClearCache();
	}
}
