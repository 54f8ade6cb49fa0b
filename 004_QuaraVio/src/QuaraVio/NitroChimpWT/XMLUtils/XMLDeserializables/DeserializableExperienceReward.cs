using System.Xml.Serialization;
using QuaraVio.Core.Util.XMLSerialization.XMLSerializables;

namespace QuaraVio.NitroChimpWT.XMLUtils.XMLDeserializables {
  /// <summary>
  /// Object that represents a REWARD row of the experience rewards file: the experience a player
  /// of the given level earns for a race by finishing position.
  /// </summary>
  [XmlType("REWARD")]
  public class DeserializableExperienceReward : DeserializableBaseObject {
    [XmlElement("LEVEL")]
    public int Level { get; set; }

    [XmlElement("FIRST_PLACE")]
    public float RewardAtFirstPlace { get; set; }

    [XmlElement("SECOND_PLACE")]
    public float RewardAtSecondPlace { get; set; }

    [XmlElement("THIRD_PLACE")]
    public float RewardAtThirdPlace { get; set; }

    /// <summary>
    /// Experience for any other position.
    /// </summary>
    [XmlElement("LOSS")]
    public float DefaultLossReward { get; set; }

    /// <summary>
    /// Returns a <see cref="System.String"/> that represents the current <see cref="DeserializableExperienceReward"/>.
    /// </summary>
    public override string ToString()
    {
      return string.Format("[DeserializableExperienceReward: Level={0}, RewardAtFirstPlace={1}, RewardAtSecondPlace={2}, RewardAtThirdPlace={3}, DefaultLossReward={4}]", Level, RewardAtFirstPlace, RewardAtSecondPlace, RewardAtThirdPlace, DefaultLossReward);
    }
  }
}
