using System.Xml.Serialization;
using QuaraVio.Core.Util.XMLSerialization.XMLSerializables;

namespace QuaraVio.NitroChimpWT.XMLUtils.XMLDeserializables {
  /// <summary>
  /// Base class for the NitroWT specific XMLObjects.
  /// </summary>
  public abstract class NitroWTDeserializableBaseObject : DeserializableBaseObject {
    /// <summary>
    /// Protected so that only the concrete XML row types are built, each adding its own element
    /// mappings.
    /// </summary>
    protected NitroWTDeserializableBaseObject() { }

    /// <summary>
    /// Gets or sets the identifier.
    /// </summary>
    /// <value>The identifier.</value>
    [XmlElement("ID")]
    public string Id { get; set; }

    /// <summary>
    /// Gets or sets the unlock level.
    /// </summary>
    /// <value>The unlock level.</value>
    [XmlElement("UnlockLevel")]
    public int UnlockLevel { get; set; }

    /// <summary>
    /// Gets or sets the unlock zone.
    /// </summary>
    /// <value>The unlock zone.</value>
    [XmlElement("UNLOCK_ZONE")]
    public int UnlockZone { get; set; }

    /// <summary>
    /// Returns a <see cref="System.String"/> that represents the current <see cref="NitroWTDeserializableBaseObject"/>.
    /// </summary>
    /// <returns>A <see cref="System.String"/> that represents the current <see cref="NitroWTDeserializableBaseObject"/>.</returns>
    public override string ToString()
    {
      // No brackets or type name are added, because derived ToString methods embed this text
      // inside their own output.
      return string.Format("Id={0}, UnlockLevel={1}, UnlockZone={2}", Id, UnlockLevel, UnlockZone);
    }
  }
}
