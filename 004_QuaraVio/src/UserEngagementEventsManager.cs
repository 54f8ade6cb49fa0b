/*
 * Downloads an events configuration from a fixed server address when the component starts, then
 * parses it as XML. For each of experience, coins, gems and chili it keeps a multiplier plus start
 * and end time strings in public fields. The Compare*EventTime methods tell whether the local time
 * now lies inside an event's window. Until parsing finishes, those methods see whatever the fields
 * held before, which is empty by default, so they return false.
 */
using System.Collections;
using System;
using System.Xml;
using System.IO;
using System.Xml.Serialization;
using System.Globalization;
using QuaraVio.Core;

using UnityEngine;

public class UserEngagementEventsManager : MonoBehaviour
{
    #region User engagement events data structures
    public enum TimedEventType
    {
        coins,
        gems,
        exp

    }
    /// <summary>
    /// Serializable shape of one event entry: its kind, its multiplier, and its start and end
    /// strings.
    /// </summary>
    [Serializable]
    public class EventsTime
    {
        public TimedEventType type;
        public float multiplicator;
        public string startDate;
        public string endDate;
    }

    [Serializable]
    public class EventsTimeData
    {
        /// <summary>
        /// Starts out holding a fresh entry instead of null.
        /// </summary>
        public EventsTime eventsData = new EventsTime();
    }
    #endregion

    #region members
    string serverUrl = "https://config.example/files/EventsConfigFile.txt";
    /// <summary>
    /// Raw response text. Only GetMessageFromServer sets it and only ParceXmlFile reads it.
    /// </summary>
    string xmlString;

    static UserEngagementEventsManager instance;

    public float expMultiplicator;
    public string expStartDate;
    public string expEndDate;

    public float coinsMultiplicator;
    public string coinsStartDate;
    public string coinsEndDate;

    public float gemsMultiplicator;
    public string gemsStartDate;
    public string gemsEndDate;

    public float chiliMultiplicator;
    public string chiliStartDate;
    public string chiliEndDate;

    #endregion
    #region accessors
    public static UserEngagementEventsManager Instance { get { return instance; } }
    #endregion

    #region methods

    /// <summary>
    /// Walks every node and copies attributes from expEvent, coinsEvent, gemsEvent and
    /// extraChiliEvent elements, skipping all others. A repeated element overwrites the earlier
    /// one, so the last one wins.
    /// </summary>
    public void ParceXmlFile()
    {
        if (!string.IsNullOrEmpty(xmlString))
        {
            Quavarel.Log("-->> events xml no es empty");

            XmlReader reader = XmlReader.Create(new StringReader(xmlString));
            while (reader.Read())
            {

                if ((reader.NodeType == XmlNodeType.Element) && (reader.Name == "expEvent"))
                {
                    // Invariant culture fixes the decimal point, so "1.5" reads as 1.5 on any
                    // device locale. A missing attribute gives null, which Convert.ToSingle turns
                    // into 0.
                    float tempMultiplier = Convert.ToSingle(reader.GetAttribute("multiplicator"), CultureInfo.InvariantCulture);
                    // A missing date attribute stores null, which makes the matching Compare
                    // method return false.
                    string tempStartDate = reader.GetAttribute("startDate");
                    string tempEndDate = reader.GetAttribute("endDate");

                    expMultiplicator = tempMultiplier;
                    expStartDate = tempStartDate;
                    expEndDate = tempEndDate;

                }
                else if ((reader.NodeType == XmlNodeType.Element) && (reader.Name == "coinsEvent"))
                {
                    float tempMultiplier = Convert.ToSingle(reader.GetAttribute("multiplicator"), CultureInfo.InvariantCulture);
                    string tempStartDate = reader.GetAttribute("startDate");
                    string tempEndDate = reader.GetAttribute("endDate");

                    coinsMultiplicator = tempMultiplier;
                    coinsStartDate = tempStartDate;
                    coinsEndDate = tempEndDate;

                }
                else if ((reader.NodeType == XmlNodeType.Element) && (reader.Name == "gemsEvent"))
                {
                    float tempMultiplier = Convert.ToSingle(reader.GetAttribute("multiplicator"), CultureInfo.InvariantCulture);
                    string tempStartDate = reader.GetAttribute("startDate");
                    string tempEndDate = reader.GetAttribute("endDate");

                    gemsMultiplicator = tempMultiplier;
                    gemsStartDate = tempStartDate;
                    gemsEndDate = tempEndDate;

                }
                else if ((reader.NodeType == XmlNodeType.Element) && (reader.Name == "extraChiliEvent"))
                {
                    float tempMultiplier = Convert.ToSingle(reader.GetAttribute("multiplicator"), CultureInfo.InvariantCulture);
                    string tempStartDate = reader.GetAttribute("startDate");
                    string tempEndDate = reader.GetAttribute("endDate");

                    chiliMultiplicator = tempMultiplier;
                    chiliStartDate = tempStartDate;
                    chiliEndDate = tempEndDate;

                }
            }
        }
    }

    public bool CompareExpEventTime()
    {
        bool result = false;

        // Both bounds are required, and either one being empty means no event.
        if (!string.IsNullOrEmpty(expStartDate) && !string.IsNullOrEmpty(expEndDate))
        {
            // The "s" pattern accepts only the sortable form yyyy-MM-ddTHH:mm:ss. Any other shape
            // throws a FormatException out of this method.
            DateTime myDate = DateTime.ParseExact(expStartDate, "s", CultureInfo.InvariantCulture);
            DateTime myEndDate = DateTime.ParseExact(expEndDate, "s", CultureInfo.InvariantCulture);

            // The comparison uses local time, not UTC, so the window follows the device clock and
            // time zone.
            int check = DateTime.Compare(myDate, DateTime.Now);
            int checkEnd = DateTime.Compare(myEndDate, DateTime.Now);

            // Inside means start before now and end after now: start 10:00:00, end 12:00:00 and
            // now 11:00:00 gives true. An exact match with either bound also counts, whatever the
            // other bound is.
            if ((check < 0 && checkEnd > 0) || (check == 0 || checkEnd == 0))
            {
                result = true;
            }
        }

        return result;
    }

    /// <summary>
    /// Same parse and window rule as the experience check, applied to the coins fields.
    /// </summary>
    public bool CompareCoinsEventTime()
    {
        bool result = false;

        if (!string.IsNullOrEmpty(coinsStartDate) && !string.IsNullOrEmpty(coinsEndDate))
        {
            DateTime myDate = DateTime.ParseExact(coinsStartDate, "s", CultureInfo.InvariantCulture);
            DateTime myEndDate = DateTime.ParseExact(coinsEndDate, "s", CultureInfo.InvariantCulture);

            int check = DateTime.Compare(myDate, DateTime.Now);
            int checkEnd = DateTime.Compare(myEndDate, DateTime.Now);

            if ((check < 0 && checkEnd > 0) || (check == 0 || checkEnd == 0))
            {
                result = true;
            }
        }

        return result;
    }

    public bool CompareGemsEventTime()
    {
        bool result = false;

        if (!string.IsNullOrEmpty(gemsStartDate) && !string.IsNullOrEmpty(gemsEndDate))
        {
            DateTime myDate = DateTime.ParseExact(gemsStartDate, "s", CultureInfo.InvariantCulture);
            DateTime myEndDate = DateTime.ParseExact(gemsEndDate, "s", CultureInfo.InvariantCulture);

            int check = DateTime.Compare(myDate, DateTime.Now);
            int checkEnd = DateTime.Compare(myEndDate, DateTime.Now);

            if ((check < 0 && checkEnd > 0) || (check == 0 || checkEnd == 0))
            {
                result = true;
            }
        }

        return result;
    }

    /// <summary>
    /// The chili values come from extraChiliEvent elements.
    /// </summary>
    public bool CompareChiliEventTime()
    {
        bool result = false;

        if (!string.IsNullOrEmpty(chiliStartDate) && !string.IsNullOrEmpty(chiliEndDate))
        {
            DateTime myDate = DateTime.ParseExact(chiliStartDate, "s", CultureInfo.InvariantCulture);
            DateTime myEndDate = DateTime.ParseExact(chiliEndDate, "s", CultureInfo.InvariantCulture);

            int check = DateTime.Compare(myDate, DateTime.Now);
            int checkEnd = DateTime.Compare(myEndDate, DateTime.Now);

            if ((check < 0 && checkEnd > 0) || (check == 0 || checkEnd == 0))
            {
                result = true;
            }
        }

        return result;
    }

    /// <summary>
    /// Waits for the request to finish, stores its text, waits one more frame and only then parses.
    /// </summary>
    IEnumerator GetMessageFromServer()
    {
        WWW www = new WWW(serverUrl);
        yield return www;
        xmlString = www.text;
        Quavarel.Log("-->> xml string complete");
        yield return null;

        ParceXmlFile();
    }

    #endregion

    #region monobehaviour
    void Awake()
    {
        // A later Awake replaces the handle, and OnDestroy clears it even if another instance has
        // taken over.
        instance = this;
    }

    void OnDestroy()
    {
        instance = null;
    }

    void Start()
    {
        // Runs once per component, so server changes made later are not picked up while it lives.
        StartCoroutine(GetMessageFromServer());
    }

    #endregion

}
