using System.Xml.Serialization;

namespace QuaraVio.NitroChimpWT.XMLUtils.XMLDeserializables {
  /// <summary>
  /// Object that represents a row in the Accessory_Items.xml file: its id, unlock level and zone,
  /// price, earn modifier (the cash bonus of the accessory), hide flag and index come from the
  /// purchasable row.
  /// </summary>
  [XmlType("ACCESSORY")]
  public class DeserializableAccessory : DeserializablePurchasableObject {
  }
}
