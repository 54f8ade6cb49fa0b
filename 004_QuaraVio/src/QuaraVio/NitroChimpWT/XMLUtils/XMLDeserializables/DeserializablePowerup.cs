using System.Xml.Serialization;

namespace QuaraVio.NitroChimpWT.XMLUtils.XMLDeserializables {
  /// <summary>
  /// Object that represents a row in the Powerup_Items.xml file.
  /// </summary>
  [XmlType("POWERUP")]
  public class DeserializablePowerup : DeserializablePurchasableObject {
    /// <summary>
    /// Gets or sets the amount of powerups that the player gets per use.
    /// </summary>
    /// <value>The quantity per purchase.</value>
    [XmlElement("CONSUMABLE_QUANTITY")]
    public int Quantity { get; set; }
  }
}
