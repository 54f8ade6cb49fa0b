/*
 * Maps a POWERUPS XML document to an array of DeserializablePowerup, one per POWERUP element. It
 * also exposes the shared coroutine loader, typed for this container.
 */
using System.Collections;
using System.Xml.Serialization;
using QuaraVio.NitroChimpWT.XMLUtils.XMLDeserialize.Containers;
using QuaraVio.NitroChimpWT.XMLUtils.XMLDeserializables;
using System;

namespace QuaraVio.NitroChimpWT.XMLUtils.XMLDeserialize.Containers
{
    [XmlRoot(XML_ROOT_TAG)]
    public class PowerupContainer : NitroWTGenericGameDataTypeContainer<DeserializablePowerup>
    {
        public const string XML_ROOT_TAG = "POWERUPS";

        public PowerupContainer()
           : base()
        {            
        }

        /// <summary>
        /// XmlElement on the array places each POWERUP directly under the root, with no wrapping
        /// element.
        /// </summary>
        [XmlElement("POWERUP")]
        public override DeserializablePowerup[] ItemList { get; set; }

        public static IEnumerator GetWWWTextResourceCR(string defaultUrl, string cachedUrl, string url, Action<PowerupContainer> actionResult)
        {
            // Passes the three URLs and the root tag to the generic loader unchanged; actionResult
            // is typed to this container.
            return XMLUtils.XMLDeserialize.Containers.NitroWTGenericGameDataTypeContainer<DeserializablePowerup>.GetWWWTextResourceCR<DeserializablePowerup, PowerupContainer>(defaultUrl, cachedUrl, url, XML_ROOT_TAG, actionResult);
        }
    }
}
