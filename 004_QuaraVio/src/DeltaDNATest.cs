using UnityEngine;
using DeltaDNA;
using System.Collections.Generic;

/// <summary>
/// Records a deltaDNA test event and registers for Android and iOS push notifications, logging
/// every callback.
/// </summary>
public class DeltaDNATest : MonoBehaviour
{


    #region Inspector Properties
    
    [SerializeField]
    private string environmentKey;

    [SerializeField]
    private string collectUrl;

    [SerializeField]
    private string engageUrl;

    #endregion

    private string notificationRegisterID;

    /// <summary>
    /// Records an event named "testEvent" with a string and a boolean parameter; the parameter
    /// names must match the event schema defined for the environment.
    /// </summary>
    public void SendTestEvent()
    {
        string eventName = "testEvent";

        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters.Add("itemName", "punch");
        parameters.Add("isTutorial", false);

        DDNA.Instance.RecordEvent(eventName, parameters);

    }

    public void PrintRegistrationID()
    {
        Debug.Log(notificationRegisterID);
    }

    #region Unity Members

    void Awake()
    {

        Debug.Log("Registering delegates");

        // Turns on SDK debug logging so events and registration can be traced in the console.
        DDNA.Instance.Settings.DebugMode = true;

        //ANDROID
        DDNA.Instance.AndroidNotifications.OnDidReceivePushNotification += OnNotificationReception;
        // Handlers are attached before registering so that an immediate registration result is not
        // missed.
        DDNA.Instance.AndroidNotifications.OnDidRegisterForPushNotifications += OnNotificationRegistrationSuccess;
        DDNA.Instance.AndroidNotifications.OnDidFailToRegisterForPushNotifications += OnNotificationRegistrationFail;
        DDNA.Instance.AndroidNotifications.OnDidLaunchWithPushNotification += OnLaunchWithNotification;
        DDNA.Instance.AndroidNotifications.RegisterForPushNotifications();
    }

    void Start()
    {


        // The SDK starts only when all three inspector values are set; otherwise no events are
        // sent.
        if (!string.IsNullOrEmpty(environmentKey) &&
            !string.IsNullOrEmpty(collectUrl) &&
            !string.IsNullOrEmpty(engageUrl))
        {

            DDNA.Instance.StartSDK(environmentKey, collectUrl, engageUrl);

            // iOS registration happens only after the SDK has started, whereas the Android
            // registration in Awake runs regardless.
            DDNA.Instance.IosNotifications.OnDidReceivePushNotification += OnNotificationReception;
            DDNA.Instance.IosNotifications.OnDidRegisterForPushNotifications += OnNotificationRegistrationSuccess;
            DDNA.Instance.IosNotifications.OnDidFailToRegisterForPushNotifications += OnNotificationRegistrationFail;
            DDNA.Instance.IosNotifications.OnDidLaunchWithPushNotification += OnLaunchWithNotification;
            DDNA.Instance.IosNotifications.RegisterForPushNotifications();



        }
        else
        {
            Debug.LogError("Can't initialize DDNA");
        }

    }
    #endregion



	#region Notification Callbacks
    // Upon successful registration, the registration id is made available
    // to the application.
    void OnNotificationRegistrationSuccess(string message)
    {
        Debug.Log(string.Format("Notifications register succeeded: [{0}]", message));

        // Kept so that PrintRegistrationID can show it; it stays null until registration succeeds.
        notificationRegisterID = message;
    }

    // A failure by the device to register with Notification Services is not a fatal error. In this
    // sense, it is the same as if the user disabled Notifications in Settings. // Notifications are
    // usually a nice-to-have feature of a game.
    void OnNotificationRegistrationFail(string message)
    {
        Debug.Log(string.Format("Notifications register failed: [{0}]", message));
    }
    
    // The application may be launched as a direct result of the user pressing a button to dismiss the notification dialog
    // (see OnNotificationReception below for other cases)
    void OnLaunchWithNotification(string message)
    {
        Debug.Log(string.Format("Launch with notification: [{0}]", message));
    }

    // Called when a notification is received and the application is running in the foreground, or in the background.
    // When the application is in the background, the notification dialog is displayed automatically and will be handled
    // differently (see method OnLaunchWithNotification).
    void OnNotificationReception(string message)
    {
        Debug.Log(string.Format("Notification received: [{0}]", message));
    }
	#endregion

}
