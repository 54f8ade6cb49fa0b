/*
 * Shows a PlayMaker pop-up with a message and an image fetched from a server, limited by how long
 * ago the player last saw it. EvaluateTime compares a timestamp saved in PlayerPrefs with the
 * current time and broadcasts either LoadMessageOfTheDay or LoadMapHUD. GetMessageFromServer
 * downloads the config text and the landscape image, then calls BringIn or falls back to
 * LoadMapHUD. BringIn enables the FSM, pauses gestures and calls Refresh, which parses the XML
 * into fields and copies them into the FSM's variables. ImageButton acts on the parsed flags, and
 * Dismiss or the Escape key closes the pop-up.
 */
using HutongGames.PlayMaker;
using System;
using System.IO;
using System.Xml;
using UnityEngine;
using System.Collections;
using QuaraVio.NitroChimpWTCore;
using QuaraVio.Core;
public class MessageOfTheDayIntegration : MonoBehaviour
{
    /// <summary>
    /// These names must match variables defined on mainFSM, because Start looks them up by these
    /// strings.
    /// </summary>
    static string imageVariableName = "imageOfTheDay";

    static string messageVariableName = "message";
    static string canShowMessageVariableName = "canShowMessage";

    private static MessageOfTheDayIntegration instance;

    /// <summary>
    /// The two image URLs below are reassigned in Start according to the system language.
    /// </summary>
    string serverUrl = "https://cdn.example/files/MessageOfTheDayConfigFile.txt";
    string imgOfTheDayUrl = "https://cdn.example/files/DailyImg.png";
	string imgOfTheDayUrlPortrait = "https://cdn.example/files/DailyImgPortrait.png";

    public PlayMakerFSM mainFSM;

	public TextAsset messageBuilderXML;

    /// <summary>
    /// These flags select the unit GetTimeDifference uses: minutes win over hours, and hours win
    /// over days.
    /// </summary>
    bool checkMinutes;
    bool checkHours;
    bool checkDays;

    /// <summary>
    /// This is the threshold in the selected unit. For example, in days with a value of 1, the
    /// message can show again once a full day has passed.
    /// </summary>
    public int checkTimeValue;

    /// <summary>
    /// ParceXmlFile fills these fields. A string field keeps its old value when its attribute is
    /// missing or empty, but storeCategory is overwritten by every info element.
    /// </summary>
    string url;
    string message;
    string imageUrl;
    int storeCategory;
    public string storeItemName;
    string sceneName;
    string xmlString;

    /// <summary>
    /// These are set from 0/1 attributes. Any other number leaves the previous value unchanged.
    /// </summary>
    bool buyDeal;
    bool openIAP;
    bool openStore;
    bool openWeb;

    bool canShowMessage;

    DateTime now;
    DateTime lastMessageTime;

    public float discountPercentage;

    public Texture imageOfTheDay;
	public Texture imageOfTheDayPortrait;

    FsmString messageVariable;

    FsmTexture imageVariable;

    FsmBool canShowMessageVariable;

    FingerGestureController fingerGestureController;
    public static MessageOfTheDayIntegration Instance
    {
        get
        {
            return instance;
        }
    }

    [SerializeField]
    public bool CheckMinutes
    {
        get
        {
            if (SROptions.Current != null)
            {
                checkMinutes = SROptions.Current.EnableMessageOfTheDayDebug;
            }
            return checkMinutes;

        }
        set
        {
            checkMinutes = value;
        }
    }
    [SerializeField]
    public bool CheckHours
    {
        get
        {
            return checkHours;

        }
        set
        {
            checkHours = value;
        }
    }
    [SerializeField]
    public bool CheckDays
    {
        // When SROptions.Current exists, this is the inverse of the debug toggle. Debug on
        // therefore means minutes, and debug off means days unless CheckHours is set.
        get
        {
            if (SROptions.Current != null)
            {
                if (!SROptions.Current.EnableMessageOfTheDayDebug)
                {
                    checkDays = true;
                }
                else
                {
                    checkDays = false;
                }
            }
            return checkDays;

        }
        set
        {
            checkDays = value;
        }
    }



    public FingerGestureController FingerGestureController
    {
        get
        {
            // Resolved lazily and cached; stays null, and callers skip pausing gestures, until
            // Quavarel can supply one.
            if (fingerGestureController == null && Quavarel.CanResolve<FingerGestureController>())
            {
                fingerGestureController = Quavarel.Resolve<FingerGestureController>();
            }

            return fingerGestureController;
        }
    }

	/// <summary>
	/// Scans xmlString for every element named info. Later elements overwrite earlier ones. Nothing
	/// happens while xmlString is null or empty, for example before the download finishes.
	/// </summary>
	public void ParceXmlFile()
	{
		if (!string.IsNullOrEmpty (xmlString)) {
			XmlReaderSettings settings = new XmlReaderSettings ();
			// The DTD is ignored and there is no resolver, so parsing the server text fetches
			// nothing external.
			settings.DtdProcessing = DtdProcessing.Ignore;
			settings.XmlResolver = null;
			XmlReader reader = XmlReader.Create (new StringReader (xmlString), settings);

			while (reader.Read ()) {
				if ((reader.NodeType == XmlNodeType.Element) && (reader.Name == "info")) {
					string _url = reader.GetAttribute ("url");
					string _message = reader.GetAttribute ("message");
					// Convert.ToInt32 returns 0 for a missing (null) attribute, so missing flags
					// count as 0, that is false. Non-numeric text throws a FormatException.
					int _storeCategory = Convert.ToInt32 (reader.GetAttribute ("storeCategory"));
					string _storeItemName = reader.GetAttribute ("storeItemName");
					string _sceneName = reader.GetAttribute ("sceneName");

					int _buyDeal = Convert.ToInt32 (reader.GetAttribute ("buyDeal"));
					int _openIAP = Convert.ToInt32 (reader.GetAttribute ("openIAP"));
					int _openStore = Convert.ToInt32 (reader.GetAttribute ("openStore"));
					int _openWeb = Convert.ToInt32 (reader.GetAttribute ("openWeb"));

					// The invariant culture makes "0.25" parse with a dot whatever the device
					// locale. A missing value gives 0, which leaves discountPercentage unchanged.
					float _discountPercentage = Convert.ToSingle (reader.GetAttribute ("discountPercentage"), System.Globalization.CultureInfo.InvariantCulture);

					storeCategory = _storeCategory;

					if (!string.IsNullOrEmpty (_url)) {
						url = _url;
					}
					if (!string.IsNullOrEmpty (_message)) {
						message = _message;
					}
					if (!string.IsNullOrEmpty (_storeItemName)) {
						storeItemName = _storeItemName;
					}
					if (!string.IsNullOrEmpty (_sceneName)) {
						sceneName = _sceneName;
					}

					// The discount is replaced only when buyDeal is 1 and the value is positive.
					if (_buyDeal == 1) {
						buyDeal = true;
						if (_discountPercentage > 0) {
							discountPercentage = _discountPercentage;
						}
					} else if (_buyDeal == 0) {
						buyDeal = false;
					}

					if (_openIAP == 1) {
						openIAP = true;
					} else if (_openIAP == 0) {
						openIAP = false;
					}

					if (_openStore == 1) {
						openStore = true;
					} else if (_openStore == 0) {
						openStore = false;
					}

					if (_openWeb == 1) {
						openWeb = true;
					} else if (_openWeb == 0) {
						openWeb = false;
					}
				}
			}
		}
	}

    /// <summary>
    /// This method is started by name from GetMessageFromServerCourutine, so renaming it breaks
    /// that call.
    /// </summary>
    IEnumerator GetMessageFromServer()
    {
        // When offline, nothing is downloaded and the map HUD loads directly.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            Quavarel.Log("-->> no tiene conexion entonces no llamo el msg of the day");
            PlayMakerFSM.BroadcastEvent("LoadMapHUD");
        }
        else
        {
            WWW www = new WWW(serverUrl);
            {
                // Both requests start before the first yield, so they download at the same time.
                // The second yield returns at once if the image has already finished.
                WWW  wwwImg = new WWW(imgOfTheDayUrl);
                Quavarel.Log("-->> url img " + imgOfTheDayUrl);
                yield return www;
                yield return wwwImg;

                // The text is only stored here. Refresh parses it later.
                xmlString = www.text;
                imageOfTheDay = wwwImg.texture;
            }
            Quavarel.Log("-->> yield?");

            if (string.IsNullOrEmpty(xmlString))
            {
                Quavarel.Log("-->> xmlstring es null");
            }

            if(imageOfTheDay == null)
            {
                Quavarel.Log("-->> texture image of the day es null");
            }

            // The pop-up appears only when both the config text and a texture arrived; otherwise
            // the map HUD is loaded directly.
            if (!string.IsNullOrEmpty(xmlString) && imageOfTheDay != null)
            {
                BringIn();
            }
            else
            {
                PlayMakerFSM.BroadcastEvent("LoadMapHUD");
            }
        }
    }
    /// <summary>
    /// StartCoroutine with a string needs the exact method name.
    /// </summary>
    public void GetMessageFromServerCourutine()
    {
        StartCoroutine("GetMessageFromServer");
    }

    /// <summary>
    /// discountPercentage is used as a fraction. For example, 200 with 0.25 gives 200 - 50 = 150.
    /// Without a deal the value is returned unchanged.
    /// </summary>
    public float SetDealNewValue(float normalValue)
    {
        float newValue;

        if (buyDeal == true)
        {
            newValue = normalValue - (normalValue * discountPercentage);
        }
        else
        {
            newValue = normalValue;
        }

        return newValue;
    }



    void Start()
    {
        if(Application.systemLanguage == SystemLanguage.Spanish)
        {
            imgOfTheDayUrl = "https://cdn.example/files/DailyImgEsp.png";
			imgOfTheDayUrlPortrait = "https://cdn.example/files/DailyImgPortrait.png";
        }
        else
        {
            imgOfTheDayUrl = "https://cdn.example/files/DailyImg.png";
			imgOfTheDayUrlPortrait = "https://cdn.example/files/DailyImgPortrait.png";
        }

        // UpdateVariables writes to these cached variables, so Start must run before any Refresh.
        messageVariable = mainFSM.FsmVariables.GetFsmString(messageVariableName);

        imageVariable = mainFSM.FsmVariables.GetFsmTexture(imageVariableName);

        canShowMessageVariable = mainFSM.FsmVariables.GetFsmBool(canShowMessageVariableName);

        // The FSM stays disabled, and this component with its Escape handling in Update, until
        // BringIn enables them.
        mainFSM.enabled = false;
        enabled = false;
    }

	/// <summary>
	/// Runs before Start, so Instance and the Quavarel registration are available to other objects'
	/// Start.
	/// </summary>
	void Awake()
	{
		instance = this;
        Quavarel.RegisterSingleton<MessageOfTheDayIntegration>(this);
		// This pairs with the unsubscribe in OnDestroy, so the static event does not keep calling
		// a destroyed object.
		OrientationCheck.OnOrientationChange += ChangeImage;

	}

	void OnDestroy(){
		// Clearing these means Instance and Quavarel stop returning this object once it is
		// destroyed.
		instance = null;
        fingerGestureController = null;
        Quavarel.UnregisterSingleton<MessageOfTheDayIntegration>();
		OrientationCheck.OnOrientationChange -= ChangeImage;
	}

	private void ChangeImage(DeviceOrientation orientation)
	{
		// Orientation changes refresh the pop-up only while portrait is enabled.
		if(!OrientationCheck.IsPortraitEnabled) return;
		UpdateVariables();
		mainFSM.SendEvent ("Refresh");
	}

    public void EvaluateTime()
    {
        now = DateTime.Now;

        // On first run the default is now itself, so the difference is 0 and the message shows
        // only if checkTimeValue is 0 or less.
        lastMessageTime = Convert.ToDateTime(PlayerPrefs.GetString("LastMessageViewTime", now.ToString()));

        // The timestamp is written on the first evaluation and whenever the message is shown.
        if (!PlayerPrefs.HasKey("LastMessageViewTime"))
        {
            PlayerPrefs.SetString("LastMessageViewTime", now.ToString());
        }

        if (GetTimeDifference(now,lastMessageTime) >= checkTimeValue)
        {
            canShowMessage = true;
            // Showing the message restarts the waiting period from now.
            PlayerPrefs.SetString("LastMessageViewTime", now.ToString());
            Quavarel.Log("-->> omg!!! funciono a la primera!!!");
        }
        else
        {
            canShowMessage = false;
            mainFSM.enabled = false;
        }

        if (canShowMessage)
        {
            PlayMakerFSM.BroadcastEvent("LoadMessageOfTheDay");
        }
        else
        {
            PlayMakerFSM.BroadcastEvent("LoadMapHUD");
        }
    }

    /// <summary>
    /// Returns a fractional value. For example, 90 minutes gives 90 in minutes, 1.5 in hours or
    /// 0.0625 in days.
    /// </summary>
    double GetTimeDifference(DateTime now, DateTime lastSeen)
    {
        double difference;
        if (CheckMinutes)
        {
            difference = (now - lastSeen).TotalMinutes;
        }
        else if (CheckHours)
        {
            difference = (now - lastSeen).TotalHours;
        }
        else
        {
            difference = (now - lastSeen).TotalDays;
        }
        return difference;
    }

    public void BringIn()
    {
        // The FSM is enabled before any events are sent to it. BringIn is sent before Refresh
        // fills its variables.
        mainFSM.enabled = true;
        if (FingerGestureController != null)
        {
            FingerGestureController.Pause(true);
        }
        mainFSM.SendEvent("BringIn");
        Refresh();
        // Enabling this component switches on the Escape check in Update.
        this.enabled = true;
    }

    public void Dismiss()
    {
        // Releases the gesture pause taken in BringIn. The FSM and this component stay enabled
        // here; Update disables the component after Escape.
        mainFSM.SendEvent("Dismiss");
        if (FingerGestureController != null)
        {
            FingerGestureController.Unpause();
        }
        PlayMakerFSM.BroadcastEvent("LoadMapHUD");
    }

    [ContextMenu("Refresh")]
    public void Refresh()
    {
        UpdateVariables();
        mainFSM.SendEvent("Refresh");
    }

    void UpdateVariables()
    {
        canShowMessageVariable.Value = canShowMessage;

        // The XML is parsed before message is copied, so the FSM receives the freshly parsed text.
        ParceXmlFile();

        messageVariable.Value = message;

        // Orientations other than portrait or landscape, such as face up, set no texture here. The
        // null check that follows then replaces any texture with imageOfTheDay whenever it exists.
        if (Input.deviceOrientation == DeviceOrientation.Portrait)
        {
            imageVariable.Value = imageOfTheDayPortrait;
        }

		if (Input.deviceOrientation == DeviceOrientation.LandscapeLeft ||
					Input.deviceOrientation == DeviceOrientation.LandscapeRight) {
			imageVariable.Value = imageOfTheDay;
		}
        if (imageOfTheDay != null)
        {
            imageVariable.Value = imageOfTheDay;
        }
    }

    /// <summary>
    /// Several actions can fire from one tap, for example opening the web URL and buying the deal.
    /// The calls go through SendMessage to components on the same GameObject.
    /// </summary>
    public void ImageButton()
    {
        if (openWeb == true)
        {
            if (!string.IsNullOrEmpty(url))
            {
                Quavarel.Log("-->> OpenUrl " + url);
                gameObject.SendMessage("OpenWebUrl", url);
            }
        }

        if (buyDeal == true)
        {
            if (!string.IsNullOrEmpty(storeItemName))
            {
                Quavarel.Log("-->> buy deal " + storeCategory + " " + storeItemName);
                gameObject.SendMessage("BuyItem", BuildBuyDealArgument(storeCategory, storeItemName));
            }
        }

        // When openStore is set, this branch only writes a log entry.
        if(openStore == true)
        {
            Quavarel.Log("-->> open store");
        }


    }

    /// <summary>
    /// Packs the category and the name into one object[], because SendMessage passes a single
    /// argument. Returns null for an empty name.
    /// </summary>
    object BuildBuyDealArgument(int storeCategory, string storeItemName)
    {
        if (!string.IsNullOrEmpty(storeItemName))
        {
            object[] buyDealArgument = new object[]
            {
                storeCategory,
                storeItemName,
            };
            return buyDealArgument;
        }
        return null;
    }

    public void EvaluateMessageOfTheDay()
    {
        mainFSM.enabled = true;
        mainFSM.SendEvent("EvaluateMessageTime");

    }

    /// <summary>
    /// Update runs only while this component is enabled, that is after BringIn. Escape dismisses
    /// the pop-up only when the FSM is active and enabled, then turns this component off again.
    /// </summary>
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (mainFSM != null)
            {
                if (mainFSM.isActiveAndEnabled)
                {
                    Dismiss();
                    enabled = false;
                }
            }
        }
    }
}
