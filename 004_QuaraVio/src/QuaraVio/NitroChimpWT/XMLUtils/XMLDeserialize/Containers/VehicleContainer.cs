/*
 * Maps a Vehicle_Items XML document to DeserializableVehicle items, one per VEHICLE child, and
 * offers the shared loader typed for this container.
 */
using System;
using System.Collections;
using System.Xml.Serialization;
using QuaraVio.NitroChimpWT.XMLUtils.XMLDeserialize.Containers;
using QuaraVio.NitroChimpWT.XMLUtils.XMLDeserializables;

namespace QuaraVio.NitroChimpWT.XMLUtils.XMLDeserialize.Containers
{
    [XmlRoot(XML_ROOT_TAG)]
    public class VehicleContainer : NitroWTGenericGameDataTypeContainer<DeserializableVehicle>
    {
        /// <summary>
        /// XML names are case-sensitive, so the root must read exactly Vehicle_Items while the
        /// children are VEHICLE.
        /// </summary>
        public const string XML_ROOT_TAG = "Vehicle_Items";

        public VehicleContainer()
            : base()
        {

        }

        [XmlElement("VEHICLE")]
        public override DeserializableVehicle[] ItemList { get; set; }

        public static IEnumerator GetWWWTextResourceCR(string defaultUrl, string cachedUrl, string url, Action<VehicleContainer> actionResult)
        {
            // Returns the generic loader's enumerator, to be run as a coroutine.
            return XMLUtils.XMLDeserialize.Containers.NitroWTGenericGameDataTypeContainer<DeserializableVehicle>.GetWWWTextResourceCR<DeserializableVehicle, VehicleContainer>(defaultUrl, cachedUrl, url, XML_ROOT_TAG, actionResult);
        }
    }
}
