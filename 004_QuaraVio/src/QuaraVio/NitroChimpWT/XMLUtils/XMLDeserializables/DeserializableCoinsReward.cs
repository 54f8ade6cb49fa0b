using System.Xml.Serialization;
using QuaraVio.Core.Util.XMLSerialization.XMLSerializables;

namespace QuaraVio.NitroChimpWT.XMLUtils.XMLDeserializables {
  /// <summary>
  /// Object that represents a COIN_REWARD row of the coin rewards file: the coins a player of the
  /// given level earns for the first three places, on the first play of an event and on a repeated
  /// (grind) play.
  /// </summary>
  [XmlType("COIN_REWARD")]
  public class DeserializableCoinsReward : DeserializableBaseObject {
    [XmlElement("LEVEL")]
    public int Level { get; set; }

    [XmlElement("WIN_FIRST_PLAY")]
    public float WinRewardOnFirstPlay { get; set; }

    [XmlElement("WIN_GRIND_PLAY")]
    public float WinRewardOnGrindPlay { get; set; }

    [XmlElement("SECOND_FIRST_PLAY")]
    public float SecondRewardOnFirstPlay { get; set; }

    [XmlElement("SECOND_GRIND_PLAY")]
    public float SecondRewardOnGrindPlay { get; set; }

    [XmlElement("THIRD_FIRST_PLAY")]
    public float ThirdRewardOnFirstPlay { get; set; }

    [XmlElement("THIRD_GRIND_PLAY")]
    public float ThirdRewardOnGrindPlay { get; set; }

    /// <summary>
    /// Returns a <see cref="System.String"/> that represents the current <see cref="DeserializableCoinsReward"/>.
    /// </summary>
    public override string ToString()
    {
      return string.Format("[DeserializableCoinsReward: Level={0}, WinRewardOnFirstPlay={1}, WinRewardOnGrindPlay={2}, SecondRewardOnFirstPlay={3}, SecondRewardOnGrindPlay={4}, ThirdRewardOnFirstPlay={5}, ThirdRewardOnGrindPlay={6}]", Level, WinRewardOnFirstPlay, WinRewardOnGrindPlay, SecondRewardOnFirstPlay, SecondRewardOnGrindPlay, ThirdRewardOnFirstPlay, ThirdRewardOnGrindPlay);
    }
  }
}
