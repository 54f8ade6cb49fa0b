using System.Xml.Serialization;

namespace QuaraVio.NitroChimpWT.XMLUtils.XMLDeserializables {
  /// <summary>
  /// Base object for the purchasable rows in the items xml files.
  /// </summary>
  public abstract class DeserializablePurchasableObject : NitroWTDeserializableBaseObject {
    /// <summary>
    /// Protected so that only concrete row types such as powerups and vehicles are built, each
    /// under its own XML type name.
    /// </summary>
    protected DeserializablePurchasableObject() { }

    /// <summary>
    /// Gets or sets the currency code.
    /// </summary>
    /// <value>The code.</value>
    [XmlElement("CURRENCY_CODE")]
    public int CurrencyCode { get; set; }

    /// <summary>
    /// Gets or sets the cash cost.
    /// </summary>
    /// <value>The cash cost.</value>
    [XmlElement("CASH_COST")]
    public float CashCost { get; set; }

    /// <summary>
    /// Gets or sets the coin cost.
    /// </summary>
    /// <value>The coin cost.</value>
    [XmlElement("COIN_COST")]
    public float CoinCost { get; set; }

    /// <summary>
    /// Gets or sets the earn mod.
    /// </summary>
    /// <value>The earn mod.</value>
    [XmlElement("EARN_MOD")]
    public int EarnMod { get; set; }

    /// <summary>
    /// Whether this object should be hidden in the shop UI.
    /// </summary>
    /// <value>The hide.</value>
    [XmlElement("HIDE")]
    public int Hide { get; set; }

    /// <summary>
    /// Mapped to "INDEX" in upper case; a row spelled "Index" would leave this at zero without any
    /// error.
    /// </summary>
    [XmlElement("INDEX")]
    public int Index { get; set; }

    /// <summary>
    /// Returns a <see cref="string"/> that represents this instance.
    /// </summary>
    /// <returns>A <see cref="string"/> that represents this instance.</returns>
    public override string ToString()
    {
      // The placeholders are numbered out of order on purpose: base fields (3) come first, then
      // Index (6) and CurrencyCode (4), so new arguments must be appended and referenced by
      // number.
      return string.Format("{3}, Index={6}, CurrencyCode={4}, CashCost={0}, CoinCost={1}, EarnMod={2}, Hide={5}", CashCost, CoinCost, EarnMod, base.ToString(), CurrencyCode, Hide, Index);
    }
  }
}
