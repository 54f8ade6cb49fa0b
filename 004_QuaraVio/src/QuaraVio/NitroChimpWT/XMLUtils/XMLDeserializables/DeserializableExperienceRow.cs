using System.Xml.Serialization;
using QuaraVio.Core.Util.XMLSerialization.XMLSerializables;

namespace QuaraVio.NitroChimpWT.XMLUtils.XMLDeserializables {
  /// <summary>
  /// Object that represents an EXPERIENCE_ROW of the experience table file: a player level and the
  /// experience needed to complete it.
  /// </summary>
  [XmlType("EXPERIENCE_ROW")]
  public class DeserializableExperienceRow : DeserializableBaseObject {
    [XmlElement("LEVEL")]
    public int Level { get; set; }

    [XmlElement("MAX_EXPERIENCE")]
    public float MaxExperienceValue { get; set; }

    /// <summary>
    /// Returns a <see cref="System.String"/> that represents the current <see cref="DeserializableExperienceRow"/>.
    /// </summary>
    public override string ToString()
    {
      return string.Format("[DeserializableExperienceRow: Level={0}, MaxExperienceValue={1}]", Level, MaxExperienceValue);
    }
  }
}
