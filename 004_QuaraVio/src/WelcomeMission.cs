/*
 * Completes when a CharacterDialogEnd event arrives after the one-frame-delayed subscription in
 * Start. The handler records "ShowWelcome" in PlayerPrefs, sets the flag Evaluate returns, and
 * unsubscribes. OnDestroy unsubscribes as well in case the event never came.
 */
using System;
using System.Collections;
using QuaraVio.Core;
using QuaraVio.NitroChimpWT;
using QuaraVio.NitroChimpWTCore.Events;
using UnityEngine;

public class WelcomeMission : Mission 
{
    private bool missionComplete;
    
	// Use this for initialization
	IEnumerator Start () 
    {
        yield return null;
        missionComplete = false;

        Quavarel.EventAggregator.GetEvent<CharacterDialogEnd>().Subscribe(OnCharacterDialogEnd);
	    StartMission();
	}


    #region Evaluation
	protected override bool Evaluate()
    {
        return missionComplete;
    }

    /// <summary>
    /// Writing ShowWelcome = 1 also makes EnterYourNameMission.Evaluate report complete, since it
    /// reads the same key.
    /// </summary>
    void OnCharacterDialogEnd()
    {
        PlayerPrefs.SetInt("ShowWelcome", 1);
        missionComplete = true;

        Quavarel.EventAggregator.GetEvent<CharacterDialogEnd>().Unsubscribe(OnCharacterDialogEnd);
    }

    void OnDestroy()
    {
        Quavarel.EventAggregator.GetEvent<CharacterDialogEnd>().Unsubscribe(OnCharacterDialogEnd);
    }
    #endregion Evaluation
}
