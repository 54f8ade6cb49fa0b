/*
 * Maps TOURNAMENTS_DATA XML to an array of DeserializableTournamentData, one per TOURNAMENT_DATA
 * child. The version regex is inherited from the NitroWT container.
 */
using System;
using System.Collections;
using System.Xml.Serialization;
using QuaraVio.NitroChimpWT.XMLUtils.XMLDeserialize.Containers;
using QuaraVio.NitroChimpWT.XMLUtils.XMLDeserializables;

namespace QuaraVio.NitroChimpWT.XMLUtils.XMLDeserialize.Containers
{
    [XmlRoot(XML_ROOT_TAG)]
    public class TournamentDataContainer : NitroWTGenericGameDataTypeContainer<DeserializableTournamentData>
    {
        public const string XML_ROOT_TAG = "TOURNAMENTS_DATA";

        /// <summary>
        /// XmlSerializer requires this public parameterless constructor.
        /// </summary>
        public TournamentDataContainer()
            : base()
        {
        }

        [XmlElement("TOURNAMENT_DATA")]
        public override DeserializableTournamentData[] ItemList { get; set; }

        public static IEnumerator GetWWWTextResourceCR(string defaultUrl, string cachedUrl, string url, Action<TournamentDataContainer> actionResult)
        {
            // Forwards the three URLs and the root tag to the shared generic loader, and returns
            // its enumerator for use as a coroutine.
            return NitroWTGenericGameDataTypeContainer<DeserializableTournamentData>.GetWWWTextResourceCR<DeserializableTournamentData, TournamentDataContainer>(defaultUrl, cachedUrl, url, XML_ROOT_TAG, actionResult);
        }

    }
}
