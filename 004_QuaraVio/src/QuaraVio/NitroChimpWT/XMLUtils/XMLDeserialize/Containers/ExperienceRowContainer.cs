using System.Collections;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using QuaraVio.Core.Util.XMLSerialization.XMLSerializableContainers;
using QuaraVio.NitroChimpWT.XMLUtils.XMLDeserializables;

namespace QuaraVio.NitroChimpWT.XMLUtils.XMLDeserialize.Containers
{
  /// <summary>
  /// LEVEL_CAP is read as an element on the root alongside the rows; if it is absent, the value
  /// stays 0.
  /// </summary>
  [XmlRoot("EXPERIENCE_ROWS")]
  public class ExperienceRowContainer : GenericGameDataTypeContainer<DeserializableExperienceRow>
  {

    /// <summary>
    /// Level cap for this container. ( This can be used to lock users from earning more experience if they have reached that amount of levels )
    /// </summary>
    /// <value>The level cap.</value>
    [XmlElement("LEVEL_CAP")]
    public int LevelCap { get; set; }
    /// <summary>
    /// Must equal the XmlRoot above, because LoadContainerFromFile builds its root attribute from
    /// this constant.
    /// </summary>
    public const string XML_ROOT_TAG = "EXPERIENCE_ROWS";

    /// <summary>
    /// Supplies the three-part dotted version format.
    /// </summary>
    public override Regex VersionFormatRegex
    {
      get { return versionFormat; }
    }

    /// <summary>
    /// Unanchored three-number version pattern.
    /// </summary>
    private readonly Regex versionFormat = new Regex(@"(\d+)\.(\d+)\.(\d+)");
    [XmlElement("EXPERIENCE_ROW")]
    public override DeserializableExperienceRow[] ItemList
    {
      // The value is stored in the base property rather than an auto property, so code that reads
      // base.ItemList sees the same array.
      get { return base.ItemList; }
      set { base.ItemList = value; }
    }

    public static new IEnumerator GetWWWTextResourceCR(string defaultUrl, string cachedUrl, string url, System.Action<ExperienceRowContainer> actionResult)
    {
      // Unlike the sibling containers, this one yields the inner routine instead of returning it,
      // so it runs as a nested coroutine inside a new enumerator.
      yield return GetWWWTextResourceCR<DeserializableExperienceRow, ExperienceRowContainer>(defaultUrl, cachedUrl, url, XML_ROOT_TAG, actionResult);
    }

    /// <summary>
    /// Loads the container from file.
    /// </summary>
    /// <returns>The container from file.</returns>
    /// <param name="filePath">File path.</param>
    public static ExperienceRowContainer LoadContainerFromFile(string filePath)
    {
      // Loads synchronously from a local file; the root attribute is taken from XML_ROOT_TAG.
      return LoadCollectionFromFile<DeserializableExperienceRow, ExperienceRowContainer>(filePath, new XmlRootAttribute(XML_ROOT_TAG));
    }
  }

}
