using System.Xml.Serialization;

namespace QuaraVio.NitroChimpWT.XMLUtils.XMLDeserializables {
  /// <summary>
  /// Object that represents a GATCHA_ITEM cell of a GATCHA_TABLE node.
  /// </summary>
  [XmlType("GATCHA_ITEM")]
  public class DeserializableGatchaItemData {
    /// <summary>
    /// Id of the table this cell belongs to; a table is found by the TableId of its first cell.
    /// </summary>
    [XmlElement("TABLE_ID")]
    public string TableId { get; set; }

    /// <summary>
    /// Prize type, read as a GatchaItemType value.
    /// </summary>
    [XmlElement("PRIZE_TYPE")]
    public int PrizeType { get; set; }

    /// <summary>
    /// Key of the store item given, for the item prizes.
    /// </summary>
    [XmlElement("ITEM_KEY")]
    public string ItemKey { get; set; }

    /// <summary>
    /// Amount given, or the multiplier for the multiplier prizes.
    /// </summary>
    [XmlElement("QUANTITY")]
    public float Quantity { get; set; }

    /// <summary>
    /// Weight of this prize in the draw.
    /// </summary>
    [XmlElement("WEIGHT")]
    public float Weight { get; set; }

    /// <summary>
    /// Returns a <see cref="System.String"/> that represents the current <see cref="DeserializableGatchaItemData"/>.
    /// </summary>
    public override string ToString()
    {
      return string.Format("[DeserializableGatchaItemData: TableId={0}, PrizeType={1}, ItemKey={2}, Quantity={3}, Weight={4}]", TableId, PrizeType, ItemKey, Quantity, Weight);
    }
  }
}
