using System.Xml.Serialization;

namespace QuaraVio.NitroChimpWT.XMLUtils.XMLDeserializables {
  /// <summary>
  /// Object that represents a row in the Vehicle_Items.xml file.
  /// </summary>
  [XmlType("VEHICLE")]
  public class DeserializableVehicle : DeserializablePurchasableObject {
    /// <summary>
    /// Gets or sets the name of the vehicle.
    /// </summary>
    /// <value>The name of the vehicle.</value>
    [XmlElement("NAME")]
    public string Name { get; set; }

    /// <summary>
    /// Gets or sets the vehicle category.
    /// </summary>
    /// <value>The category number.</value>
    [XmlElement("CATEGORY")]
    public int Category { get; set; }

    /// <summary>
    /// Not read by any code in this class; it is only passed through from the XML.
    /// </summary>
    [XmlElement("RATING")]
    public int Rating { get; set; }

    /// <summary>
    /// Contains the list of parameters for this vehicle.
    /// </summary>
    [XmlArray("PARAMETERS")]
    [XmlArrayItem("PARAMETER")]
    public DeserializableVehicleParameter[] Parameters { get; set; }

    /// <summary>
    /// Returns a <see cref="System.String"/> that represents the current <see cref="QuaraVio.NitroChimpWT.XMLUtils.XMLDeserializables.DeserializableVehicle"/>.
    /// </summary>
    /// <returns>A <see cref="System.String"/> that represents the current <see cref="QuaraVio.NitroChimpWT.XMLUtils.XMLDeserializables.DeserializableVehicle"/>.</returns>
    public override string ToString()
    {
      // Strings are built by repeated concatenation with no separator, so the entries run together
      // as "Parameter 1: ...Parameter 2: ...".
      string paramsAsString = string.Empty;
      if (Parameters != null) {
        for (int i = 0; i < Parameters.Length; i++) {
          // Numbering starts at 1 for display. A null entry in the array would throw here, because
          // ToString is called on it without a check.
          paramsAsString += string.Format("Parameter {0}: {1}", i + 1, Parameters[i].ToString());
        }
      }
      // Rating is argument 4 and the parameters are argument 3; the numbering is out of order, so
      // check both when editing.
      return string.Format("[DeserializableVehicle: {1}, Name={0}, Category={2}, Rating={4}, Parameters=[{3}]]", Name, base.ToString(), Category, paramsAsString, Rating);
    }
  }
}
