using System.Xml.Serialization;

namespace QuaraVio.NitroChimpWT.XMLUtils.XMLDeserializables {
  /// <summary>
  /// Object that represents a TOURNAMENT_DATA XML node.
  /// </summary>
  [XmlType("TOURNAMENT_DATA")]
  public class DeserializableTournamentData : NitroWTDeserializableBaseObject {
    /// <summary>
    /// Minimun ammount of cups to enter a particular tournament.
    /// WARNING: Cups were previously called Trophies, so a trophy might refer to a cup.
    /// Each Tournament logic should use this as a multiplyer. For example for Daily/Classic tournaments
    /// would mark the complete tournament ladder 25 x 6 = 150.
    /// </summary>
    /// <value>The trophies.</value>
    [XmlElement("UNLOCK_CUPS")]
    public int RequiredCups { get; set; }

    /// <summary>
    /// Total racers in the race. This amount will be constant and tournaments that required to specify just a few
    /// racers should be done as custom logic, where race above x amount of racers can use a callback to filter out only those nitro watch
    /// racers that can enter a particular tournament.
    /// </summary>
    /// <value>The total racers.</value>
    [XmlElement("TOTAL_RACERS")]
    public int TotalRacers { get; set; }

    /// <summary>
    /// Category required to unlock this tournament. This should be used by the game 
    /// code to check if the player can enter this tournament.
    /// </summary>
    [XmlElement("REQUIRED_CATEGORY")]
    public int RequiredCategory { get; set; }

    /// <summary>
    /// Gets or sets the ai dificulty.
    /// </summary>
    /// <value>The ai dificulty.</value>
    [XmlElement("AI_DIFICULTY")]
    public int AiDificulty { get; set; }

    /// <summary>
    /// Whether this tournament is a Random tournament or not. A Random tournament mens that 
    /// each of the racers will be randomly picked.
    /// </summary>
    /// <value><c>true</c> if this instance is random; otherwise, <c>false</c>.</value>
    [XmlElement("IS_RANDOM")]
    public bool IsRandom { get; set; }

    /// <summary>
    /// Whether this tournament is a Daily tournament or not. A Daily tournament means
    /// that the tournament will refresh each 24 hours. The tournament will have a fixed set of 
    /// characters, track and vehicle to use.
    /// </summary>
    /// <value><c>true</c> if this instance is daily; otherwise, <c>false</c>.</value>
    [XmlElement("IS_DAILY")]
    public bool IsDaily { get; set; }

    /// <summary>
    /// Whether this tournament is special or not. A Special tournament migt have
    /// a custom UI, callbacks or logic. This is used by RPS or Life Or Glory tournaments. 
    /// Special tournaments migth not need to have a section in the TOURNAMENT_DATA and might 
    /// have special handlers/callbacks.
    /// </summary>
    /// <value><c>true</c> if this instance is special; otherwise, <c>false</c>.</value>
    [XmlElement("IS_SPECIAL")]
    public bool IsSpecial { get; set; }

    /// <summary>
    /// Gets or sets the preview pic URL path.
    /// </summary>
    /// <value>The preview pic URL path.</value>
    [XmlElement("PREVIEW_PIC_URL")]
    public string PreviewPicUrlPath { get; set; }

    /// <summary>
    /// Gets or sets the iOS leaderboard identifier.
    /// </summary>
    /// <value>The iOS leaderboard identifier.</value>
    [XmlElement("LEADERBOARD_IOS")]
    public string iOSLeaderboardId { get; set; }

    /// <summary>
    /// Gets or sets the android leaderboard identifier.
    /// </summary>
    /// <value>The android leaderboard identifier.</value>
    [XmlElement("LEADERBOARD_ANDROID")]
    public string AndroidLeaderboardId { get; set; }

    /// <summary>
    /// Gets or sets the reward cap scores.
    /// </summary>
    /// <value>The reward cap scores.</value>
    [XmlArray("SCORE_CAPS")]
    [XmlArrayItem("SCORE_CAP")]
    public int[] RewardCapScores { get; set; }

    /// <summary>
    /// Gets or sets the soft currency reward.
    /// </summary>
    /// <value>The soft currency reward.</value>
    [XmlElement("SOFT_REWARD")]
    public float SoftCurrencyReward { get; set; }

    /// <summary>
    /// Gets or sets the hard currency reward.
    /// </summary>
    /// <value>The hard currency reward.</value>
    [XmlElement("HARD_REWARD")]
    public float HardCurrencyReward { get; set; }

    /// <summary>
    /// Gets or sets the experience reward.
    /// </summary>
    /// <value>The experience reward.</value>
    [XmlElement("EXP_REWARD")]
    public float ExperienceReward { get; set; }

    /// <summary>
    /// Gets or sets the gatcha table.
    /// </summary>
    /// <value>The gatcha table.</value>
    [XmlElement("GATCHA_TABLE")]
    public DeserializableGatchaTableData GatchaTable { get; set; }

    /// <summary>
    /// Gets or sets the name of the tournament.
    /// </summary>
    /// <value>The name of the tournament.</value>
    [XmlElement("TOURNAMENT_NAME")]
    public string TournamentName { get; set; }

    /// <summary>
    /// Gets or sets the base experience multiplier.
    /// </summary>
    /// <value>The base experience multiplier.</value>
    [XmlElement("EXP_BASE_MULTIPLIER")]
    public float BaseExperienceMultiplier { get; set; }

    /// <summary>
    /// Gets or sets the base soft currency multiplier.
    /// </summary>
    /// <value>The base soft currency multiplier.</value>
    [XmlElement("SOFT_BASE_MULTIPLIER")]
    public float BaseSoftCurrencyMultiplier { get; set; }

    /// <summary>
    /// No other code in this class reads this flag; it is only carried through from the XML.
    /// </summary>
    [XmlElement("OVERRIDE_REWARDS")]
    public bool OverrideRewards { get; set; }

    /// <summary>
    /// A plain index with no range check here, so the code that consumes it must validate it.
    /// </summary>
    [XmlElement("UI_EFFECT_INDEX")]
    public int UiEffectIndex { get; set; }

	  /// <summary>
	  /// If the EVENTS element is absent, this array is left null rather than empty, so callers
	  /// must check for null before iterating.
	  /// </summary>
	  [XmlArray("EVENTS")]
    [XmlArrayItem("EVENT")]
		public DeserializableTournamentEventData[] TournamentEvents { get; set; }
		
    /// <summary>
    /// "UNLOCK_INDEX" is a separate field from the UnlockLevel and UNLOCK_ZONE values in the base
    /// class.
    /// </summary>
    [XmlElement("UNLOCK_INDEX")]
    public int UnlockIndex { get; set; }

    /// <summary>
    /// Starts empty and changes only through SetPreviewPath. It is not serialized because it is a
    /// private field.
    /// </summary>
    private string localPreviewPath = string.Empty;
    /// <summary>
    /// Updates the local preview path to one where the data has been downloaded
    /// </summary>
    /// <param name="newPath">New path.</param>
    public virtual void SetPreviewPath(string newPath)
    {
      // No check is made on the path here, so null or empty values are stored as given.
      localPreviewPath = newPath;
    }

    /// <summary>
    /// Returns a <see cref="System.String"/> that represents the current <see cref="DeserializableTournamentData"/>.
    /// </summary>
    /// <returns>A <see cref="System.String"/> that represents the current <see cref="DeserializableTournamentData"/>.</returns>
    public override string ToString()
    {
      // Array fields such as RewardCapScores and TournamentEvents print their type name, not their
      // contents, because string.Format does not expand arrays.
      return string.Format("[DeserializableTournamentData: RequiredCups={0}, TotalRacers={1}, RequiredCategory={2}, AiDificulty={3}, IsRandom={4}, IsDaily={5}, IsSpecial={6}, PreviewPicUrlPath={7}, iOSLeaderboardId={8}, AndroidLeaderboardId={9}, RewardCapScores={10}, SoftCurrencyReward={11}, HardCurrencyReward={12}, ExperienceReward={13}, GatchaTable={14}, TournamentName={15}, BaseExperienceMultiplier={16}, BaseSoftCurrencyMultiplier={17}, OverrideRewards={18}, UiEffectIndex={19}, TournamentEvents={20}, UnlockIndex={21}]", RequiredCups, TotalRacers, RequiredCategory, AiDificulty, IsRandom, IsDaily, IsSpecial, PreviewPicUrlPath, iOSLeaderboardId, AndroidLeaderboardId, RewardCapScores, SoftCurrencyReward, HardCurrencyReward, ExperienceReward, GatchaTable, TournamentName, BaseExperienceMultiplier, BaseSoftCurrencyMultiplier, OverrideRewards, UiEffectIndex, TournamentEvents, UnlockIndex);
    }
  }
}
