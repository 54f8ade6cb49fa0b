using System.Xml.Serialization;

namespace QuaraVio.NitroChimpWT.XMLUtils.XMLDeserializables {
	/// <summary>
	/// Contains a Parameter for a specific vehicle.
	/// </summary>
  [XmlRoot("PARAMETER")]
	public class DeserializableVehicleParameter {
    /// <summary>
    /// Parameter type
    /// </summary>
    [XmlElement("TYPE")]
    public string ParameterType { get; set; }

    /// <summary>
    /// Upgraded cost for this vehicle's capability
    /// </summary>
    [XmlArray("UPGRADE_COSTS")]
    [XmlArrayItem("UPGRADE_COST")]
    public float[] UpgradeCosts { get; set; }

    /// <summary>
    /// Gets or sets the minimum value of this parameter.
    /// </summary>
    /// <value>The minimum value.</value>
    [XmlElement("MIN_VALUE")]
    public float MinValue { get; set; }

    /// <summary>
    /// Gets or sets the max value of this parameter.
    /// </summary>
    /// <value>The max value.</value>
    [XmlElement("MAX_VALUE")]
    public float MaxValue { get; set; }

    /// <summary>
    /// Returns a <see cref="System.String"/> that represents the current <see cref="QuaraVio.NitroChimpWT.XMLUtils.XMLDeserializables.DeserializableVehicleParameter"/>.
    /// </summary>
    /// <returns>A <see cref="System.String"/> that represents the current <see cref="QuaraVio.NitroChimpWT.XMLUtils.XMLDeserializables.DeserializableVehicleParameter"/>.</returns>
    public override string ToString()
    {
      // A null array leaves this empty, so missing costs and an empty cost list print the same
      // way.
      string upgradeCostsString = string.Empty;
      if(UpgradeCosts != null) {
        for (int i = 0; i < UpgradeCosts.Length; i++)
        {
          // The first value is stored without a leading separator. For example, {10, 20, 30}
          // becomes "10, 20, 30".
          if (i == 0) {
            upgradeCostsString = UpgradeCosts[i].ToString();
          } else {
            upgradeCostsString = string.Format("{0}, {1}", upgradeCostsString, UpgradeCosts[i]);
          }
        }
      }
      
      return string.Format("[DeserializableVehicleParameter: ParameterType={0}, MinValue={1}, MaxValue={2}, UpgradeCosts={3}]", ParameterType, MinValue, MaxValue, upgradeCostsString);
    }
  }
}
