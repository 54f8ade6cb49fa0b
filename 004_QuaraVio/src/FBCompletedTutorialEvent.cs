/*
 * Sends the Facebook CompletedTutorial app event on a finished race, but only when the social
 * service is logged in and a PlayerPrefs flag shows it was not sent before. The race-finished
 * subscription is made in Awake and removed in OnDestroy.
 */
using QuaraVio.Core;
using QuaraVio.Core.Interfaces;
using QuaraVio.NitroChimpWTCore.Events;
using UnityEngine;
using Facebook.Unity;

public class FBCompletedTutorialEvent : MonoBehaviour
{
    private ISocial social;


    protected ISocial Social
    {
        get
        {
            // Resolves lazily and caches the result; while nothing can be resolved it stays null
            // and resolution is retried on the next access.
            if (this.social == null && C2gs.CanResolve<ISocial>())
            {
                this.social = C2gs.Resolve<ISocial>();
            }
            return this.social;
        }
    }

    private void Awake()
    {
        C2gs.EventAggregator.GetEvent<RaceFinishedEvent>().Subscribe(this.CompletedTutorial);
    }

    private void OnDestroy()
    {
        C2gs.EventAggregator.GetEvent<RaceFinishedEvent>().Unsubscribe(this.CompletedTutorial);
    }

    private void CompletedTutorial(RaceFinishedEventArguments args)
    {
        if (this.Social != null && this.Social.IsLoggedIn)
        {
            int completedTutorial = PlayerPrefs.GetInt("c2.CompletedTutorial", 0);

            // Any value but 1 counts as not yet sent; the flag is written only after the event is
            // logged.
            if (completedTutorial != 1)
            {
                FB.LogAppEvent(AppEventName.CompletedTutorial);
                PlayerPrefs.SetInt("c2.CompletedTutorial", 1);
            }
        }
    }
}
