using System.Xml.Serialization;

namespace QuaraVio.NitroChimpWT.XMLUtils.XMLDeserializables {
  /// <summary>
  /// Object that represents a row in the Ai_profiles.xml file. The factors are percentages
  /// (0 to 100) of each behaviour of an AI racer of the given type.
  /// </summary>
  [XmlType("AI_PROFILE")]
  public class DeserializableAiProfileData : NitroWTDeserializableBaseObject {
    /// <summary>
    /// The AIType value this profile is for.
    /// </summary>
    [XmlElement("AI_TYPE")]
    public int AiTypeCode { get; set; }

    [XmlElement("FLIP_MASTER")]
    public float FlipMasterFactor { get; set; }

    [XmlElement("ITEM_USER")]
    public float ItemUserFactor { get; set; }

    [XmlElement("DODGER")]
    public float DodgerFactor { get; set; }

    [XmlElement("OFFROADER")]
    public float OffroaderFactor { get; set; }

    [XmlElement("OVERTAKER")]
    public float OvertakerFactor { get; set; }

    [XmlElement("PICKUP_STEALER")]
    public float PickupStealerFactor { get; set; }

    [XmlElement("START_BOOST")]
    public float StartBoostFactor { get; set; }

    [XmlElement("STUNT_MASTER")]
    public float StuntMasterFactor { get; set; }

    [XmlElement("CRASHER")]
    public float CrasherFactor { get; set; }

    /// <summary>
    /// Returns a <see cref="System.String"/> that represents the current <see cref="DeserializableAiProfileData"/>.
    /// </summary>
    public override string ToString()
    {
      return string.Format("[DeserializableAiProfileData: {0}, AiTypeCode={1}, FlipMasterFactor={2}, ItemUserFactor={3}, DodgerFactor={4}, OffroaderFactor={5}, OvertakerFactor={6}, PickupStealerFactor={7}, StartBoostFactor={8}, StuntMasterFactor={9}, CrasherFactor={10}]", base.ToString(), AiTypeCode, FlipMasterFactor, ItemUserFactor, DodgerFactor, OffroaderFactor, OvertakerFactor, PickupStealerFactor, StartBoostFactor, StuntMasterFactor, CrasherFactor);
    }
  }
}
