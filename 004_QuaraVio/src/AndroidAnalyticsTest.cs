/*
 * Starts a Flurry analytics session on Start and then draws four immediate-mode buttons. Each
 * button logs a differently named test event that carries the same four key/value parameters.
 */
using UnityEngine;
using Prime31;
using System.Collections.Generic;

public class AndroidAnalyticsTest : MonoBehaviour
{
    /// <summary>
    /// Gates OnGUI, so no buttons are drawn until the session has been started.
    /// </summary>
    bool flurryStarted = false;
    const string FLURRY_APP_KEY = "YOUR_FLURRY_APP_KEY";

    /// <summary>
    /// Given in seconds and converted to milliseconds below; the default 10 becomes 10000.
    /// </summary>
    [SerializeField]
    int sessionRefreshTime = 10;

    void Start()
    {
        if(!flurryStarted)
        {
            // The continue-session time is set before startSession is called.
            FlurryAnalytics.setContinueSessionMillis(sessionRefreshTime*1000);
            FlurryAnalytics.startSession(FLURRY_APP_KEY, true);
            flurryStarted = true;
            Debug.Log("Flurry Started");
        }
    }
	
    void OnGUI()
    {
        // The four buttons form a two-by-two grid at x 10/140 and y 10/140, each 100 by 50 pixels.
        if(flurryStarted)
        {
            if(GUI.Button(new Rect(10f, 10f, 100f, 50f), "Log Event 1"))
            {
                // A new dictionary is built on each click. Add would throw on a duplicate key, so
                // each key appears once.
                Dictionary<string, string> eventParams = new Dictionary<string, string>();
                eventParams.Add("akey1", "value1");
                eventParams.Add("bkey2", "value2");
                eventParams.Add("ckey3", "value3");
                eventParams.Add("dkey4", "value4");
                FlurryAnalytics.logEvent("TestEvent 1", eventParams);
            }

            if (GUI.Button(new Rect(10f, 140f, 100f, 50f), "Log Event 2"))
            {
                Dictionary<string, string> eventParams = new Dictionary<string, string>();
                eventParams.Add("akey1", "value1");
                eventParams.Add("bkey2", "value2");
                eventParams.Add("ckey3", "value3");
                eventParams.Add("dkey4", "value4");
                FlurryAnalytics.logEvent("TestEvent 2", eventParams);
            }

            if (GUI.Button(new Rect(140f, 10f, 100f, 50f), "Log Event 3"))
            {
                Dictionary<string, string> eventParams = new Dictionary<string, string>();
                eventParams.Add("akey1", "value1");
                eventParams.Add("bkey2", "value2");
                eventParams.Add("ckey3", "value3");
                eventParams.Add("dkey4", "value4");
                FlurryAnalytics.logEvent("TestEvent 3", eventParams);
            }

            if (GUI.Button(new Rect(140f, 140f, 100f, 50f), "Log Event 4"))
            {
                Dictionary<string, string> eventParams = new Dictionary<string, string>();
                eventParams.Add("akey1", "value1");
                eventParams.Add("bkey2", "value2");
                eventParams.Add("ckey3", "value3");
                eventParams.Add("dkey4", "value4");
                FlurryAnalytics.logEvent("TestEvent 4", eventParams);
            }
        }
    }
}
