using UnityEngine;
using QuaraVio.Core;
using QuaraVio.ObmeZaWTCore;

using QuaraVio.NitroChimpWTCore.Events;
using UnityEngine.UI;
using QuaraVio.Core.Map.Events;
using QuaraVio.NitroChimpWTCore;
/// <summary>
/// Controller of dialog system UI
/// </summary>
public class DialogSystemUI : MonoBehaviour
{
  /// <summary>
  /// Current device orientation
  /// </summary>
  DeviceOrientation currentOrientation;
  public ChangePositionOnOrientationChange changePositionOnOrientationChange;

  public DialogSystem dialogSystem;
  /// <summary>
  /// UI camera
  /// </summary>
  public Camera camera;
  /// <summary>
  /// UI canvas
  /// </summary>
  public Canvas uiCanvas;
  /// <summary>
  /// Character lights
  /// </summary>
  public Light[] characterLights;
  /// <summary>
  /// Character name
  /// </summary>
  public TMPro.TextMeshProUGUI characterName;
  /// <summary>
  /// Character dialog text
  /// </summary>
  public TMPro.TextMeshProUGUI dialogText;
  /// <summary>
  /// Right side speech indicator object
  /// </summary>
  public GameObject rightSideSpeechIndicator;
  /// <summary>
  /// Left side speech indicator object
  /// </summary>
  public GameObject leftSideSpeechIndicator;
  /// <summary>
  /// Speech bubble background, we need it to mirror it
  /// </summary>
  public RectTransform speechBubbleFrame;
  /// <summary>
  /// Right side character portrait
  /// </summary>
  public RawImage rightSidePortrait;
  /// <summary>
  /// Left side character portrait
  /// </summary>
  public RawImage leftSidePortrait;
  /// <summary>
  /// Position of left side speech bubble
  /// </summary>
  public Vector2 leftSideSpeechBubblePosition;
  /// <summary>
  /// Position of right side speech bubble
  /// </summary>
  public Vector2 rightSideSpeedBubblePosition;

  /// <summary>
  /// Whether map flow should be locked at dialog start
  /// </summary>
  private bool lockMapOnDialogStart;
  /// <summary>
  /// Whether map flow should be unlocked at dialog end
  /// </summary>
	private bool unlockMapOnDialogEnd;
  /// <summary>
  /// Cache variable for gest controller
  /// </summary>
  private FingerGestureController gesturesController;

  private FingerGestureController GesturesController
  {
    get
    {
      // CanResolve is checked first so the map gesture controller is optional; without it map
      // input is never paused or unpaused by the dialog.
      if (gesturesController == null && Quavarel.CanResolve<FingerGestureController>())
      {
        gesturesController = Quavarel.GetSingleton<FingerGestureController>();
      }
      return gesturesController;
    }
  }

  /// <summary>
  /// Init UI
  /// </summary>
  void Awake()
  {
    // Camera, canvas and lights start hidden so nothing shows before the first
    // CharacterDialogStart.
    camera.enabled = false;
    uiCanvas.gameObject.SetActive(false);
    ToggleCharacterLights(false);
  }
  /// <summary>
  /// Firsh frame start, we need to init events after the editor is ready
  /// </summary>
  void Start ()
	{
    Quavarel.EventAggregator.GetEvent<CharacterDialogLoaded>().Subscribe(OnCharacterDialogLoaded);
    Quavarel.EventAggregator.GetEvent<CharacterDialogStart>().Subscribe(OnCharacterDialogStart);
    Quavarel.EventAggregator.GetEvent<CharacterDialogAdvance>().Subscribe(OnCharacterDialogAdvance);
    Quavarel.EventAggregator.GetEvent<CharacterDialogEnd>().Subscribe(OnCharacterDialogEnd);
    // Unsubscribed in OnDestroy together with the aggregator subscriptions above.
    OrientationCheck.OnOrientationChange += RefreshDialogPosition;	

    // Portrait is only taken when portrait support is on; face up, face down or unknown
    // orientations keep the default value.
    if (OrientationCheck.IsPortraitEnabled && Input.deviceOrientation == DeviceOrientation.Portrait)    
    {
      currentOrientation = DeviceOrientation.Portrait;
    }
    else if (Input.deviceOrientation == DeviceOrientation.LandscapeLeft)
    {
      currentOrientation = DeviceOrientation.LandscapeLeft;
    }
    else if (Input.deviceOrientation == DeviceOrientation.LandscapeRight)
    {
      currentOrientation = DeviceOrientation.LandscapeRight;
    }
		// Closing at start publishes the unpause and DialogClosed paths only if their flags allow;
		// unlockMapOnDialogEnd is still false here, so the map is not unpaused.
		CloseDialogUI();
  }

	/// <summary>
	/// Callback for dialog loaded
	/// </summary>
	private void OnCharacterDialogLoaded()
	{
		dialogSystem.StartDialog();
	}

	/// <summary>
	/// Callback for dialog started
	/// </summary>
	private void OnCharacterDialogStart()
	{
		StartDialog();
	}
	/// <summary>
	/// Callback for dialog advance
	/// </summary>
	private void OnCharacterDialogAdvance()
	{
		UpdateUI();
	}
	/// <summary>
	/// Callback for dialog end
	/// </summary>
	private void OnCharacterDialogEnd()
	{
		CloseDialogUI();
	}

  /// <summary>
  /// Update ui display
  /// </summary>
	private void UpdateUI()
	{
		characterName.text = dialogSystem.CurrentLine.actorName;
		dialogText.text = dialogSystem.CurrentLine.line;
		// Side 0 is the left speaker; any other value is treated as the right speaker.
		if (dialogSystem.CurrentLine.characterSide == 0)
		{
			leftSidePortrait.gameObject.SetActive (true);

      if (currentOrientation != DeviceOrientation.Portrait)
      {
        leftSideSpeechIndicator.SetActive(true);
        SetLandscapeMode();
        // In landscape a left speaker gets the bubble at the right side position, and the right
        // speaker gets the left position below, so the bubble sits opposite the portrait.
        speechBubbleFrame.anchoredPosition = rightSideSpeedBubblePosition;
      }
      else
      {
        leftSideSpeechIndicator.SetActive(false);
        SetPortraitMode();
      }

      rightSideSpeechIndicator.SetActive(false);
      rightSidePortrait.gameObject.SetActive(false);
      // A null texture keeps the previous portrait instead of clearing it.
      if (dialogSystem.CurrentActorTexture != null)
      {
        leftSidePortrait.texture = dialogSystem.CurrentActorTexture;
      }
		}
		else
		{
      if (currentOrientation != DeviceOrientation.Portrait)
      {
        rightSideSpeechIndicator.SetActive(true);
        SetLandscapeMode();
        speechBubbleFrame.anchoredPosition = leftSideSpeechBubblePosition;
      }
      else
      {
        rightSideSpeechIndicator.SetActive(false);
        SetPortraitMode();
      }

      leftSideSpeechIndicator.SetActive(false);

      leftSidePortrait.gameObject.SetActive(false);
      rightSidePortrait.gameObject.SetActive(true); 
      if (dialogSystem.CurrentActorTexture != null)
      {
        rightSidePortrait.texture = dialogSystem.CurrentActorTexture;
      }
		}
	}

  /// <summary>
  /// Toggle character lights
  /// </summary>
  /// <param name="state"></param>
  private void ToggleCharacterLights(bool state)
  {
    if (characterLights != null && characterLights.Length > 0)
    {
      for (int i = 0; i < characterLights.Length; i++)
      {
        characterLights[i].enabled = state;
      }
    }
  }

  /// <summary>
  /// Start dialog
  /// </summary>
  private void StartDialog()
	{
		camera.enabled = true;
		ToggleCharacterLights(true);

		// Without a loaded definition the camera and lights turn on but the canvas stays hidden.
		if (dialogSystem.dialogDefinition != null)
		{
			lockMapOnDialogStart = dialogSystem.dialogDefinition.lockMapOnStart;
			unlockMapOnDialogEnd = dialogSystem.dialogDefinition.unlockMapOnEnd;
			// Map flow is only stopped when a gesture controller exists, even if the definition
			// asks for the lock.
			if(GesturesController != null)
			{
				GesturesController.Pause (true);
				if(lockMapOnDialogStart)
				{
					Quavarel.EventAggregator.GetEvent<StopMapFlowEvent>().Publish(true);
				}
			}

			uiCanvas.gameObject.SetActive (true);
			uiCanvas.enabled = true;
			UpdateUI ();
		}
	}
    
  /// <summary>
  /// Close dialog UI
  /// </summary>
	private void CloseDialogUI()
	{
		// Unpause and map unlock happen only when the ending dialog asked for it, so a dialog
		// chain can keep the map locked between dialogs.
		if (GesturesController != null && unlockMapOnDialogEnd)
		{
			GesturesController.Unpause ();
			Quavarel.EventAggregator.GetEvent<StopMapFlowEvent>().Publish(false);
		}
		PlayMakerFSM.BroadcastEvent("DialogClosed");
		ToggleCharacterLights(false);
		uiCanvas.gameObject.SetActive(false);
    uiCanvas.enabled = false;
    camera.enabled = false;
	}

  /// <summary>
  /// Hides the dialog canvas when the map is forcibly reset
  /// </summary>
  void OnForceMapReset()
  {
    uiCanvas.enabled = false;
  }

  void RefreshDialogPosition(DeviceOrientation orientation)
  {
    if (!OrientationCheck.IsPortraitEnabled)
    {    
      return;
    }

    // The stored orientation is only updated when portrait is enabled, otherwise layout stays
    // fixed.
    currentOrientation = orientation;

    // Dialogs appear either on the left char or the right one,
    // so if orientation changes when a dialog is displayed, we have to set the position of
    // the speech bubble
    if (camera.enabled)
    {
      UpdateUI();
    }

    if (OrientationCheck.IsPortraitEnabled)
      orientationChanged = true;
  }

  private bool orientationChanged;

  /// <summary>
  /// Once any orientation change has happened, the portraits are reassigned every frame while the
  /// canvas is enabled.
  /// </summary>
  void Update()
  {
    if(orientationChanged && uiCanvas.enabled)
    {
      leftSidePortrait.texture = dialogSystem.CurrentActorTexture;
      rightSidePortrait.texture = dialogSystem.CurrentActorTexture;
    }
  }

  private void SetPortraitMode()
  {

    speechBubbleFrame.anchorMin = changePositionOnOrientationChange.portraitData.anchorsMin;
    speechBubbleFrame.anchorMax = changePositionOnOrientationChange.portraitData.anchorsMax;
    speechBubbleFrame.pivot = changePositionOnOrientationChange.portraitData.pivot;
    speechBubbleFrame.rotation = changePositionOnOrientationChange.portraitData.rotation;
    speechBubbleFrame.localScale = changePositionOnOrientationChange.portraitData.scale;
    speechBubbleFrame.sizeDelta = changePositionOnOrientationChange.portraitData.widthHeight;
    // Position is zeroed before applying the stored value.
    speechBubbleFrame.localPosition = Vector3.zero;
    speechBubbleFrame.localPosition = changePositionOnOrientationChange.portraitData.position;
    rightSidePortrait.GetComponent<ChangePositionOnOrientationChange>().ChangeToPortrait();
    leftSidePortrait.GetComponent<ChangePositionOnOrientationChange>().ChangeToPortrait();
  }

  private void SetLandscapeMode()
  {
    speechBubbleFrame.anchorMin = changePositionOnOrientationChange.landsScapeData.anchorsMin;
    speechBubbleFrame.anchorMax = changePositionOnOrientationChange.landsScapeData.anchorsMax;
    speechBubbleFrame.pivot = changePositionOnOrientationChange.landsScapeData.pivot;
    speechBubbleFrame.rotation = changePositionOnOrientationChange.landsScapeData.rotation;
    speechBubbleFrame.localScale = changePositionOnOrientationChange.landsScapeData.scale;
    speechBubbleFrame.sizeDelta = changePositionOnOrientationChange.landsScapeData.widthHeight;
    speechBubbleFrame.localPosition = Vector3.zero;
    speechBubbleFrame.localPosition = changePositionOnOrientationChange.landsScapeData.position;
    rightSidePortrait.GetComponent<ChangePositionOnOrientationChange>().ChangeToLandscape();
    leftSidePortrait.GetComponent<ChangePositionOnOrientationChange>().ChangeToLandscape();
  }


  void OnDestroy()
  {
    OrientationCheck.OnOrientationChange -= RefreshDialogPosition;
    Quavarel.EventAggregator.GetEvent<CharacterDialogLoaded>().Unsubscribe(OnCharacterDialogLoaded);
    Quavarel.EventAggregator.GetEvent<CharacterDialogStart>().Unsubscribe(OnCharacterDialogStart);
    Quavarel.EventAggregator.GetEvent<CharacterDialogAdvance>().Unsubscribe(OnCharacterDialogAdvance);
    Quavarel.EventAggregator.GetEvent<CharacterDialogEnd>().Unsubscribe(OnCharacterDialogEnd);
  }
}
