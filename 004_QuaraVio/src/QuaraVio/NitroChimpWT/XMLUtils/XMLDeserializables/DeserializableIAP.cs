using System.Xml.Serialization;

namespace QuaraVio.NitroChimpWT.XMLUtils.XMLDeserializables {

  /// <summary>
  /// Object that represents a row in the IAP_Items.xml file.
  /// </summary>
  [XmlType("IAP")]
  public class DeserializableIAP : NitroWTDeserializableBaseObject {
    /// <summary>
    /// Gets or sets the name of the item.
    /// </summary>
    /// <value>The name of the item.</value>
    [XmlElement("NAME")]
    public string ItemName { get; set; }

    /// <summary>
    /// Amount of cash this item represents
    /// </summary>
    [XmlElement("CASH")]
    public float Cash { get; set; }

    /// <summary>
    /// The element name here is "Index" in mixed case, while the purchasable rows use "INDEX"; XML
    /// names are case sensitive, so each file must use the spelling its class expects.
    /// </summary>
    [XmlElement("Index")]
    public int Index { get; set; }

    /// <summary>
    /// Returns a <see cref="System.String"/> that represents the current <see cref="QuaraVio.NitroChimpWT.XMLUtils.XMLDeserializables.DeserializableIAP"/>.
    /// </summary>
    /// <returns>A <see cref="System.String"/> that represents the current <see cref="QuaraVio.NitroChimpWT.XMLUtils.XMLDeserializables.DeserializableIAP"/>.</returns>
    public override string ToString()
    {
      // The base fields are argument 2 but are printed first, so the placeholder numbers do not
      // follow the argument order.
      return string.Format("[DeserializableIAP: {2}, ItemName={0}, Cash={1}, Index={3}]", ItemName, Cash, base.ToString(), Index);
    }
  }

}
