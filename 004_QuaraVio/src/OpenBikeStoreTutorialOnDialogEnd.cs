using System.Collections;
using QuaraVio.NitroChimpWTCore.Events;
using UnityEngine;

public class OpenBikeStoreTutorialOnDialogEnd : MonoBehaviour 
{
	public void DialogEnd()
    {
        // Stored before the store loads, so the tutorial flag persists even if loading is
        // interrupted.
        PlayerPrefs.SetInt("TutorialComplete", 1);
        StartCoroutine(LoadBikeStoreCR());
    }

    private IEnumerator LoadBikeStoreCR()
    {
        // One frame delay before loading the store.
        yield return null;//listeners are unsubscribed, and we want them not to act upon the event
        MapFlowIntegration.Instance.LoadBikeStore(true);
    }
}
