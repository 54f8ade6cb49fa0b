using System.Xml.Serialization;

namespace QuaraVio.NitroChimpWT.XMLUtils.XMLDeserializables {
  /// <summary>
  /// Object that represents an EVENT row of the events data file: the balance values of one race
  /// or tournament event of the map, found by its Id (the event code).
  /// </summary>
  [XmlType("EVENT_DATA")]
  public class DeserializableEventData : NitroWTDeserializableBaseObject {
    /// <summary>
    /// Order in which the event unlocks on the map.
    /// </summary>
    [XmlElement("UNLOCK_ORDER")]
    public int UnlockOrder { get; set; }

    /// <summary>
    /// Cups needed to unlock the event.
    /// </summary>
    [XmlElement("REQUIRED_CUPS")]
    public int RequiredCups { get; set; }

    /// <summary>
    /// Player level needed to unlock the event.
    /// </summary>
    [XmlElement("REQUIRED_LEVEL")]
    public int RequiredLevel { get; set; }

    /// <summary>
    /// Vehicle category (cylinders) needed to enter the event.
    /// </summary>
    [XmlElement("REQUIRED_CATEGORY")]
    public int RequiredCategory { get; set; }

    /// <summary>
    /// Hard currency given when the rewards are not overridden.
    /// </summary>
    [XmlElement("NORMAL_HARD_CURRENCY_REWARD")]
    public int NormalHardCurrencyReward { get; set; }

    /// <summary>
    /// Multiplier of the bike parameters of the racers; 0 or less means unchanged.
    /// </summary>
    [XmlElement("PARAM_MODIFIER")]
    public float ParamModifier { get; set; }

    /// <summary>
    /// Above 0 when the soft and hard currency rewards below replace the event's own.
    /// </summary>
    [XmlElement("OVERRIDE_REWARDS")]
    public int OverrideRewards { get; set; }

    [XmlElement("SOFT_CURRENCY_REWARD")]
    public float SoftCurrencyReward { get; set; }

    [XmlElement("HARD_CURRENCY_REWARD")]
    public float HardCurrencyReward { get; set; }

    /// <summary>
    /// Returns a <see cref="System.String"/> that represents the current <see cref="DeserializableEventData"/>.
    /// </summary>
    public override string ToString()
    {
      return string.Format("[DeserializableEventData: {0}, UnlockOrder={1}, RequiredCups={2}, RequiredLevel={3}, RequiredCategory={4}, NormalHardCurrencyReward={5}, ParamModifier={6}, OverrideRewards={7}, SoftCurrencyReward={8}, HardCurrencyReward={9}]", base.ToString(), UnlockOrder, RequiredCups, RequiredLevel, RequiredCategory, NormalHardCurrencyReward, ParamModifier, OverrideRewards, SoftCurrencyReward, HardCurrencyReward);
    }
  }
}
