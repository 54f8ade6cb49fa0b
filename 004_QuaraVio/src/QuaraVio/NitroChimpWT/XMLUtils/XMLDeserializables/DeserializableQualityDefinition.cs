using System.Xml.Serialization;
using QuaraVio.Core.Util.XMLSerialization.XMLSerializables;

namespace QuaraVio.NitroChimpWT.XMLUtils.XMLDeserializables {
  /// <summary>
  /// Object that represents a row in the Quality definitions.xml file.
  /// </summary>
  [XmlType("QUALITY_DEFINITION")]
  public class DeserializableQualityDefinition : DeserializableBaseObject {
    /// <summary>
    /// Device model name
    /// </summary>
    [XmlElement("DEVICE")]
    public string DeviceModel { get; set; }

    /// <summary>
    /// Resolution factor for that device
    /// </summary>
    [XmlElement("RESOLUTION_FACTOR")]
    public float ResolutionFactor { get; set; }

    /// <summary>
    /// Target FPS allowed for that quality.
    /// </summary>
    [XmlElement("TARGET_FPS")]
    public int TargetFps { get; set; }

    /// <summary>
    /// Quality level to apply
    /// </summary>
    [XmlElement("QUALITY_LEVEL")]
    public string Quality { get; set; }

    /// <summary>
    /// Anti aliasing amount
    /// </summary>
    [XmlElement("ANTIALIASING")]
    public int AntiAliasing { get; set; }

    /// <summary>
    /// Shadow cascades
    /// </summary>
    [XmlElement("SHADOW_CASCADE")]
    public int ShadowCascade { get; set; }

    /// <summary>
    /// Shadow distance
    /// </summary>
    [XmlElement("SHADOW_DISTANCE")]
    public int ShadowDistance { get; set; }

    /// <summary>
    /// Defines a quality definition that can be used when no device quality definition is located.
    /// </summary>
    public static DeserializableQualityDefinition DefaultQualityDefinition()
    {
      // Define default quality
      DeserializableQualityDefinition defaultDefinition = new DeserializableQualityDefinition();
      // Fallback values used when no row matches the device; the "Default" model name is only a
      // label.
      defaultDefinition.DeviceModel = "Default";
      // Renders at half resolution, the most conservative choice among these settings.
      defaultDefinition.ResolutionFactor = 0.5f;
      defaultDefinition.TargetFps = 24;
      // Stored as the enum name so it passes through the same string switch as values read from
      // XML.
      defaultDefinition.Quality = QualityLevels.FASTEST.ToString();
      // Zero turns anti aliasing off.
      defaultDefinition.AntiAliasing = 0;
      defaultDefinition.ShadowCascade = 2;
      defaultDefinition.ShadowDistance = 70;
      return defaultDefinition;
    }

    /// <summary>
    /// Converts the string type returned by the Quality field into an integer value representint the QualityLevels enum.
    /// </summary>
    /// <returns>
    /// The quality level.
    /// </returns>
    public int GetQualityLevelCode()
    {
      //QualityLevel: 0 - FASTEST, 1 - FAST, 2 - SIMPLE, 3 - GOOD, 4 - BEAUTIFULL, 5 - FANTASTIC
      int qualityLevel = 0;
      // The comparison is exact and case sensitive, so "Fast" or a misspelling falls through to 0,
      // the same as FASTEST. A null Quality also yields 0.
      switch (Quality) {
      case "FAST":
        qualityLevel = 1;
        break;
      case "SIMPLE":
        qualityLevel = 2;
        break;
      case "GOOD":
        qualityLevel = 3;
        break;
      // The spelling "BEAUTIFULL" must match the XML text exactly; correcting it here alone would
      // send those rows to level 0.
      case "BEAUTIFULL":
        qualityLevel = 4;
        break;
      case "FANTASTIC":
        qualityLevel = 5;
        break;
      }
      // The result ranges from 0 to 5; 0 covers both FASTEST and any value that is not recognised.
      return qualityLevel;
    }

    /// <summary>
    /// Returns a <see cref="System.String"/> that represents the current <see cref="DeserializableQualityDefinition"/>.
    /// </summary>
    /// <returns>A <see cref="System.String"/> that represents the current <see cref="DeserializableQualityDefinition"/>.</returns>
    public override string ToString()
    {
      return string.Format("[DeserializableQualityDefinition: DeviceModel={0}, ResolutionFactor={1}, TargetFps={2}, QualityLevel={3}, AntiAliasing={4}, ShadowCascade={5}, ShadowDistance={6}]", DeviceModel, ResolutionFactor, TargetFps, Quality, AntiAliasing, ShadowCascade, ShadowDistance);
    }
  }
}
