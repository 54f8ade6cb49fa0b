using System.Xml.Serialization;

namespace QuaraVio.NitroChimpWT.XMLUtils.XMLDeserializables {
  /// <summary>
  /// Object that represents a GATCHA_TABLE node.
  /// </summary>
  [XmlType("GATCHA_TABLE")]
  public class DeserializableGatchaTableData : NitroWTDeserializableBaseObject {
    /// <summary>
    /// All the cells on a GATCHA_TABLE node
    /// </summary>
    [XmlArray("GATCHA_ITEMS")]
    [XmlArrayItem("GATCHA_ITEM")]
    public DeserializableGatchaItemData[] GatchaItems { get; set; }

    /// <summary>
    /// Returns a <see cref="System.String"/> that represents the current <see cref="DeserializableGatchaTableData"/>.
    /// </summary>
    /// <returns>A <see cref="System.String"/> that represents the current <see cref="DeserializableGatchaTableData"/>.</returns>
    public override string ToString()
    {
      // A null array gives an empty list, and a null cell becomes an empty entry, so logging a
      // half-filled table never throws.
      string itemsAsString = GatchaItems == null ? string.Empty : System.String.Join(", ", System.Array.ConvertAll(GatchaItems, item => item == null ? string.Empty : item.ToString()));
      // The items are already joined here, so the format shows their contents rather than the
      // array's type name.
      return string.Format("[DeserializableGatchaTableData: GatchaItems={0}]", itemsAsString);
    }
  }
}
