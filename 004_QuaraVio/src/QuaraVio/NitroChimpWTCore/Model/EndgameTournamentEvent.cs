using System;
using UnityEngine;

namespace QuaraVio.NitroChimpWTCore.Model
{
	/// <summary>
	/// A special (endgame) tournament built from the tournament balance data: its stages are the
	/// TournamentEventDefinitions (not RaceEvents), its rivals and their bikes are chosen at run
	/// time, and it rewards from a gatcha table. Every endgame tournament is a special or daily
	/// one; IsSpecial marks the pro tournament and IsDaily the daily one.
	/// </summary>
	[Serializable()]
	public class EndgameTournamentEvent : TournamentEvent
	{
		[SerializeField] private RaceEvent[] tournamentEventDefinitions;
		[SerializeField] private string previewPicUrlPath;
		[SerializeField] private bool isDaily;
		[SerializeField] private bool isRandom;
		[SerializeField] private bool isSpecial;
		[SerializeField] private AIType eventAiDifficulty;
		[SerializeField] private float baseExperienceMultiplier = 1f;
		[SerializeField] private float baseSoftCurrencyMultiplier = 1f;
		/// <summary>
		/// -1 means no special UI element, so the default picture is shown.
		/// </summary>
		[SerializeField] private int uiParticleEffectIndex = -1;
		[SerializeField] private int pointToUnlockIndex;

		private CharacterBaseDefinition[] eventCharacterDefinitions;
		private MotorcyleBaseDefinition[] eventVehicleDefinitions;
		private GatchaTable gatchaTable;

		/// <summary>
		/// The races of the tournament, in the order they are run.
		/// </summary>
		public RaceEvent[] TournamentEventDefinitions
		{
			get { return tournamentEventDefinitions; }
			set { tournamentEventDefinitions = value; }
		}

		/// <summary>
		/// The rivals of the player, one per racer slot after the player's.
		/// </summary>
		public CharacterBaseDefinition[] EventCharacterDefinitions
		{
			get { return eventCharacterDefinitions; }
			set { eventCharacterDefinitions = value; }
		}

		/// <summary>
		/// The bikes of the rivals, in the order of EventCharacterDefinitions.
		/// </summary>
		public MotorcyleBaseDefinition[] EventVehicleDefinitions
		{
			get { return eventVehicleDefinitions; }
			set { eventVehicleDefinitions = value; }
		}

		public GatchaTable GatchaTable
		{
			get { return gatchaTable; }
			set { gatchaTable = value; }
		}

		public string PreviewPicUrlPath
		{
			get { return previewPicUrlPath; }
			set { previewPicUrlPath = value; }
		}

		public bool IsDaily
		{
			get { return isDaily; }
			set { isDaily = value; }
		}

		public bool IsRandom
		{
			get { return isRandom; }
			set { isRandom = value; }
		}

		public bool IsSpecial
		{
			get { return isSpecial; }
			set { isSpecial = value; }
		}

		public AIType EventAiDifficulty
		{
			get { return eventAiDifficulty; }
			set { eventAiDifficulty = value; }
		}

		public float BaseExperienceMultiplier
		{
			get { return baseExperienceMultiplier; }
			set { baseExperienceMultiplier = value; }
		}

		public float BaseSoftCurrencyMultiplier
		{
			get { return baseSoftCurrencyMultiplier; }
			set { baseSoftCurrencyMultiplier = value; }
		}

		public int UIParticleEffectIndex
		{
			get { return uiParticleEffectIndex; }
			set { uiParticleEffectIndex = value; }
		}

		/// <summary>
		/// The map point the player has to pass before the tournament is listed.
		/// </summary>
		public int PointToUnlockIndex
		{
			get { return pointToUnlockIndex; }
			set { pointToUnlockIndex = value; }
		}

		/// <summary>
		/// Always true: every endgame tournament runs its stages from TournamentEventDefinitions.
		/// </summary>
		public override bool IsSpecialOrDailyTournament
		{
			get { return true; }
		}

		/// <summary>
		/// An endgame tournament that is neither the pro (special) nor the daily one.
		/// </summary>
		public override bool IsRegularEndgameTournament
		{
			get { return !isSpecial && !isDaily; }
		}
	}
}
