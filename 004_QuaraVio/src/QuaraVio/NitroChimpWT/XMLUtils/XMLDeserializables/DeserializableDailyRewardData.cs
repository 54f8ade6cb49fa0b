using System.Xml.Serialization;
using QuaraVio.Core.Util.XMLSerialization.XMLSerializables;

namespace QuaraVio.NitroChimpWT.XMLUtils.XMLDeserializables {
  /// <summary>
  /// Object that represents a DAILY_REWARD row of the daily rewards table: what the player gets on
  /// one day of the daily reward run.
  /// </summary>
  [XmlType("DAILY_REWARD")]
  public class DeserializableDailyRewardData : DeserializableBaseObject {
    /// <summary>
    /// Day of the run, from 1.
    /// </summary>
    [XmlElement("DAY")]
    public int Day { get; set; }

    /// <summary>
    /// Amount given.
    /// </summary>
    [XmlElement("REWARD")]
    public int Reward { get; set; }

    /// <summary>
    /// What is given: 0 gems (hard currency), otherwise coins.
    /// </summary>
    [XmlElement("REWARD_TYPE")]
    public int RewardType { get; set; }

    /// <summary>
    /// Index of the icon shown for the day.
    /// </summary>
    [XmlElement("IMAGE_TYPE")]
    public int ImageType { get; set; }

    /// <summary>
    /// Returns a <see cref="System.String"/> that represents the current <see cref="DeserializableDailyRewardData"/>.
    /// </summary>
    public override string ToString()
    {
      return string.Format("[DeserializableDailyRewardData: Day={0}, Reward={1}, RewardType={2}, ImageType={3}]", Day, Reward, RewardType, ImageType);
    }
  }
}
