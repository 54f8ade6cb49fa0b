/*
 * Completes when the name dialog closes or the "ShowWelcome" PlayerPrefs key already holds 1. The
 * closed handler writes that key, and Evaluate reads it back on every call.
 */
using QuaraVio.Core;
using QuaraVio.NitroChimpWT;
using QuaraVio.NitroChimpWTCore.Events;
using UnityEngine;

public class EnterYourNameMission : Mission 
{
    private bool missionComplete;
    
	// Use this for initialization
	void Start () 
    {
        missionComplete = false;

        UserNamePanelIntegration.onClosed += OnEnterDialogClosed;
	    StartMission();
	}

    #region Evaluation
	/// <summary>
	/// Because this reads PlayerPrefs, a 1 stored in an earlier session, or by WelcomeMission,
	/// completes it.
	/// </summary>
	protected override bool Evaluate()
    {
        missionComplete = PlayerPrefs.GetInt("ShowWelcome", 0) == 1;
        return missionComplete;
    }

    private void OnEnterDialogClosed()
    {
        PlayerPrefs.SetInt("ShowWelcome", 1);
        missionComplete = true;
    }

    void OnDestroy()
    {
        UserNamePanelIntegration.onClosed -= OnEnterDialogClosed;
    }
    #endregion Evaluation
}
