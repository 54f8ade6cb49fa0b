/*
 * Holds inspector settings for an ads test, namely test mode, a placement name, and project and
 * app IDs, with no behaviour of its own.
 */
using UnityEngine;
using QuaraVio.NitroChimpWT.Adapters.Components;

public class UnityAdsTest : MonoBehaviour {
    #region Fields

    public bool testMode;
    public string zonePlacement;

    public string projectID = "YOUR_UNITY_ADS_PROJECT_ID";
    public string apID      = "YOUR_UNITY_ADS_APP_ID";
    #endregion

    #region Methods


    #endregion
}
