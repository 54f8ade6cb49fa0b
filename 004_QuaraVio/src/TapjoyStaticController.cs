using UnityEngine;
using QuaraVio.Core;
using TapjoyUnity;
using Heyzap;

/// <summary>
/// Lives for the whole run: connects to Tapjoy at start, and paces the interstitial ads. An
/// interstitial is shown only once the cooldown since the last one has passed, and the race
/// results count finished races against interstitialFrequency.
/// </summary>
public class TapjoyStaticController : MonoBehaviour
{
	private static TapjoyStaticController instance;

	/// <summary>
	/// Races finished since the last end-of-race interstitial (counted by the race results).
	/// </summary>
	public int racesCompleteCount;

	/// <summary>
	/// Finished races needed before an end-of-race interstitial may be shown.
	/// </summary>
	public int interstitialFrequency = 3;

	/// <summary>
	/// Seconds of real time that must pass after an interstitial before the next one.
	/// </summary>
	[SerializeField]
	private float adCooldownSeconds = 180f;

	private bool interstitialShown;

	private float lastInterstitialTime;

	public static TapjoyStaticController Instance
	{
		get { return instance; }
	}

	/// <summary>
	/// True when no interstitial was shown yet, or the cooldown since the last one has passed.
	/// </summary>
	public bool AdCooldownMet()
	{
		return !interstitialShown || Time.realtimeSinceStartup - lastInterstitialTime >= adCooldownSeconds;
	}

	/// <summary>
	/// Shows the interstitial loaded for the tag; its outcome goes to the display listener the
	/// caller set. The cooldown starts now.
	/// </summary>
	public void ShowInterstitial(string tag)
	{
		interstitialShown = true;
		lastInterstitialTime = Time.realtimeSinceStartup;

		HZShowOptions options = new HZShowOptions();
		options.Tag = tag;
		HZInterstitialAd.ShowWithOptions(options);
	}

	void Awake()
	{
		instance = this;
	}

	void Start()
	{
		Tapjoy.OnConnectSuccess += HandleConnectSuccess;
		Tapjoy.OnConnectFailure += HandleConnectFailure;

		if (!Tapjoy.IsConnected)
		{
			Tapjoy.Connect();
		}
	}

	void OnDestroy()
	{
		Tapjoy.OnConnectSuccess -= HandleConnectSuccess;
		Tapjoy.OnConnectFailure -= HandleConnectFailure;

		if (instance == this)
		{
			instance = null;
		}
	}

	void HandleConnectSuccess()
	{
		Quavarel.Log("Tapjoy connected");
	}

	void HandleConnectFailure()
	{
		Quavarel.LogWarning("Tapjoy connect failure");
	}
}
