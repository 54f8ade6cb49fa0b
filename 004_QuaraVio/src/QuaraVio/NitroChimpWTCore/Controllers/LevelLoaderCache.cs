/*
 * A plain holder for race setup data with no logic but a reset. It keeps the current event,
 * tournament and track, the player and computer vehicles and characters, the computer characters'
 * ids and pictures, the race pickups and the selected power-up.
 */
namespace QuaraVio.NitroChimpWTCore.Controllers
{
	using QuaraVio.Core.SubActions;
	using QuaraVio.NitroChimpWTCore.Interfaces;
	using QuaraVio.NitroChimpWTCore.Model;

	using UnityEngine;

	public class LevelLoaderCache : ILevelLoaderCache
	{
		public CharacterBaseDefinition[] ComputerCharacters { get; set; }

		public string[] ComputerCharacterFacebookId { get; set; }

		public Texture[] ComputerCharacterPicture { get; set; }

		public MotorcyleBaseDefinition[] ComputerVehicles { get; set; }
		
		public RaceEvent CurrentEvent { get; set; }

		public TournamentEvent CurrentTournamentEvent { get; set; }

		public Track CurrentTrack { get; set; }

		public bool LoadingTournament { get; set; }

		public CharacterBaseDefinition[] PlayerCharacters { get; set; }

		public MotorcyleBaseDefinition[] PlayerVehicles { get; set; }

		public SubActionFiredArgument[] RacePickups { get; set; }

		public BasePowerUp SelectedPowerup { get; set; }

		/// <summary>
		/// Sets the event, track and participant properties to null; LoadingTournament, RacePickups
		/// and SelectedPowerup keep their values.
		/// </summary>
		public void ClearCache()
		{
            this.CurrentEvent = null;
            this.CurrentTournamentEvent = null;
            this.CurrentTrack = null;
            this.PlayerVehicles = null;
            this.PlayerCharacters = null;
            this.ComputerVehicles = null;
            this.ComputerCharacters = null;
            this.ComputerCharacterFacebookId = null;
            this.ComputerCharacterPicture = null;
		}
	}
}
