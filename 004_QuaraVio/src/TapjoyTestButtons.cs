/*
 * Drives Tapjoy test actions from UI buttons: connecting, requesting the WatchForChilli placement,
 * and showing video content once it is ready. Placement and connection events are subscribed in
 * OnEnable and removed in OnDestroy, and the handlers only log. OpenVideo creates and requests a
 * placement by name, then a coroutine polls it until its content is ready and shows it.
 */
using TapjoyUnity;
using UnityEngine;
using System.Collections;

public class TapJoyTestButtons : MonoBehaviour
{
	private TJPlacement placement;
	private TJPlacement videoPlacement;

	// Use this for initialization
	void Start ()
	{
	}

	private void OnEnable()
	{
		// These are static events, so the handlers stay attached until OnDestroy removes them one
		// for one.
		TJPlacement.OnContentReady += TJPlacement_OnContentReady;
		TJPlacement.OnRequestSuccess += TJPlacement_OnRequestSuccess;
		TJPlacement.OnContentShow+=TJPlacement_OnContentShow;
		Tapjoy.OnConnectSuccess += HandleConnectSuccess;
		Tapjoy.OnConnectFailure += HandleConnectFailure;
		Tapjoy.OnEarnedCurrency += OnEarnedCurrency;
	}

	void TJPlacement_OnContentShow (TJPlacement placement)
	{
		Debug.Log("-->> on content show "+placement.GetName());
	}

	private void OnDestroy()
	{
		TJPlacement.OnContentReady -= TJPlacement_OnContentReady;
		TJPlacement.OnRequestSuccess -= TJPlacement_OnRequestSuccess;
		TJPlacement.OnContentShow -= TJPlacement_OnContentShow;
		Tapjoy.OnConnectSuccess -= HandleConnectSuccess;
		Tapjoy.OnConnectFailure -= HandleConnectFailure;
		Tapjoy.OnEarnedCurrency -= OnEarnedCurrency;
	}

	void TJPlacement_OnRequestSuccess (TJPlacement placement)
	{
		Debug.Log("-->> requests for "+placement.GetName());
		// Only the WatchForChilli placement has its availability and readiness checked; other
		// placements are just logged.
		if (string.Equals (placement.GetName (), "WatchForChilli")) {
			if(placement.IsContentAvailable()){
                Debug.Log("-->> content is available");
				if (placement.IsContentReady()){
                    Debug.Log("-->> on content ready ");
				}else{
                    Debug.Log("-->> content NOT READY");
                }
			}
			else{
                Debug.Log("-->> content not available");
            }
		}
	}

	void TJPlacement_OnContentReady (TJPlacement placement)
	{
        Debug.Log("-->> ready for "+placement.GetName());
	}

	private void OnEarnedCurrency(string currencyName, int amount)
	{
		Debug.Log("-->> "+currencyName+" "+amount);
	}

	// Update is called once per frame
	void Update ()
	{
	}

	void OnCreate ()
	{
		Tapjoy.Connect();
	}

	public void TJConnect(){
		// Connect is skipped when already connected, so pressing the button again does not start a
		// second connection.
		if (!Tapjoy.IsConnected) {
            Debug.Log(" TJ Connect");
			Tapjoy.Connect ();
		}else{
			Debug.Log("fail to connect or is allready connected");
		}
	}

	public void HandleConnectSuccess()
	{
	}

	public void HandleConnectFailure()
	{
        Debug.Log("-->> Tapjoy Connect Failure");
	}

	public void  RequestContentOW()
	{
		// The new placement is kept in videoPlacement, which OpenVideoTest passes to OpenVideo.
		videoPlacement = TJPlacement.CreatePlacement("WatchForChilli");
		videoPlacement.RequestContent();
	}

	public void OpenVideo(TJPlacement placementVideo,string placementName)
	{
		if (Tapjoy.IsConnected) {
            Debug.Log("-->> watch video " + placementName);
			// The placement argument is replaced by a newly created one, so only the placement
			// created here is requested and shown.
			placementVideo = TJPlacement.CreatePlacement (placementName);
			placementVideo.RequestContent ();
			StartCoroutine (WaitForContent (placementVideo));
		}
	}

	public void OpenVideoTest(){
		OpenVideo (videoPlacement, "WatchForChilli");
	}

	public void OpenOfferWall()
	{
		if (placement.IsContentReady ())
			placement.ShowContent ();
	}

	IEnumerator WaitForContent(TJPlacement placement)
	{
        if (placement != null)
        {
            // Readiness is checked every second frame, because each loop yields twice; the
            // coroutine keeps polling for as long as the content is not ready.
            while (!placement.IsContentReady())
            {
                Debug.Log("-->> content is NOT ready coourutine " + placement.GetName());
                yield return null;
                yield return null;
            }

            if (placement.IsContentReady())
            {
                Debug.Log("-->> content ready coorutine");
                placement.ShowContent();
            }
        }
	}
}
