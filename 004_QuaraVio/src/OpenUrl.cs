/*
 * Opens a non-empty URL in an Android web view through the Prime31 Etcetera plugin.
 */
using UnityEngine;

public class OpenUrl : MonoBehaviour {
	
	public void OpenWebUrl(string url)
	{
		if(!string.IsNullOrEmpty(url))
		{
			Prime31.EtceteraAndroid.showWebView(url);
		}
	}
}
