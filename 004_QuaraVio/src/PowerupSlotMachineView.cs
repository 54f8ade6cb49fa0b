/*
 * Runs the HUD roulette that reveals the powerup taken from a surprise box and manages the button
 * that uses it. A pickup event activates the object and either spins the ItemSlotMachine (Play,
 * then Stop after slotTime by Invoke) or scales the item straight in. When the machine reaches
 * selectedEffectIndex it calls ScrollToItemEnd, which slides the slot to finalPositionHud;
 * ItemTranslateComplete then ends the spin and shows the arrow hint. While no spin runs, Update
 * mirrors the SubActionManager queue onto the button, scaling the slot in or out, and crash,
 * pause, restart and race-end events adjust flags and send PlayMaker canvas events.
 */
using System;
using System.Collections;
using QuaraVio.Core;
using QuaraVio.Core.SubActions;
using QuaraVio.NitroChimpWT;
using QuaraVio.NitroChimpWTCore.Events;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Implementation of power select Roulette .
/// Activate Method Action: Update Button interactivity & call to gamehudviewmodel
/// </summary>
public class PowerupSlotMachineView : MonoBehaviour
{
    #region Public

    public Button itemButton;
    public Sprite[] effectSprites;

    [Header("Views")]
    public ItemSlotMachine scrollingItems;

    public GameHudViewModel GameHudViewModel { get { return GameHudViewModel.Instance; } }

    public bool IsItemEnable
    {
        get
        {
            // True only when no spin runs, every link to the player's SubActionManager exists and
            // it reports queued actions.
            return !isPlaying && GameHudViewModel != null && GameHudViewModel.TrackController != null && 
                GameHudViewModel.TrackController.PlayerVehicle != null && 
                GameHudViewModel.TrackController.PlayerVehicle.SubActionManager != null &&
                GameHudViewModel.TrackController.PlayerVehicle.SubActionManager.IsQueueWithActions;
        }
    }

    /// <summary>
    /// Activates the item.
    /// </summary>
    public void ActivateItem()
    {
        if (IsItemEnable && !isPlaying)
        {
            itemUsed = false;
            // Clearing startedItemAnim stops a later unpause from re-applying the final anchors.
            startedItemAnim = false;
            GameHudViewModel.ActivateItem();
            ToggleArrow(false);

            // With a debug item selected the roulette also starts here.
            if (GameHudViewModel.DebugItemSelected)
            {
                StartPlaySurprisePickup();
            }
        }
    }

    public bool SelectedEffect
    {
        get
        {
            bool isSelected = false;

            // Reports false whenever any link in the chain is missing.
            if (GameHudViewModel != null && GameHudViewModel.TrackController != null && GameHudViewModel.TrackController.PlayerVehicle != null &&
                 GameHudViewModel.TrackController.PlayerVehicle.SubActionManager != null)
                isSelected = GameHudViewModel.TrackController.PlayerVehicle.SubActionManager.SelectedEffect;

            return isSelected;
        }
    }

    public void ToggleTutorialIndicator(bool val, Vector3 tweenScaleVector)
    {
        if (indicatorGO != null)
        {
            indicatorGO.SetActive(val);
            // Any running tween is stopped first; the punch-scale loops and ignores time scale, so
            // the indicator keeps pulsing while paused.
            if (val && TutorialDemoIntegration.Instance != null)
            {
                iTween.Stop(indicatorGO);
                iTween.PunchScale(indicatorGO, iTween.Hash("amount", tweenScaleVector, "looptype", iTween.LoopType.loop, "ignoretimescale", true));
            }
        }
    }

    #endregion Public

    [SerializeField]
    private PlayMakerFSM mainFSM;
    [SerializeField]
    private float slotTime;
    [SerializeField]
    private GameObject arrowGroupParent;
    [SerializeField]
    private Animation arrowGroupAnimation;
    [SerializeField]
    private ParticleSystem arrowParticleSystem;
    [SerializeField]
    private GameObject indicatorGO;
    private float originalScrollSpeed;
    private bool isPlaying;
    private int selectedEffectIndex;
    private int itemBeforeStop;
    [SerializeField]
    private RectTransform initialPositionHud;
    [SerializeField]
    private RectTransform finalPositionHud;

    private Vector3 initialPointPosition;
    private Vector3 finalPointPosition;

    [SerializeField]
    private int playCount = 3;
    [SerializeField]
    private float animationWaitTime = 1.0f;
    /// <summary>
    /// Both block the tutorial pause in ItemTranslateComplete.
    /// </summary>
    private bool IsPlayerCrashed { get; set; }
    private bool IsGamePaused { get; set; }

    private void VehicleCrashed(QuaraVio.NitroChimpWTCore.Model.CrashDetail crashDetail)
    {
        // Crashes are matched to the player vehicle by instance id; other vehicles are ignored.
        if (crashDetail.VehicleID == GameHudViewModel.TrackController.PlayerVehicle.GetInstanceID())
        {
            IsPlayerCrashed = true;
            mainFSM.SendEvent("VehicleCrash");
        }
    }

    private void VehicleCrashReset(bool isInvincible)
    {
        // The canvas comes back only while the player is still racing.
        if (GameHudViewModel.TrackController.PlayerVehicle.IsRacing)
        {
            IsPlayerCrashed = false;
            mainFSM.SendEvent("EnableSlotMachineCanvas");
        }
    }

    /// <summary>
    /// Unity calls Reset when the component is added or reset in the editor; it wires the sibling
    /// ItemSlotMachine and hands it the sprites.
    /// </summary>
    private void Reset()
    {
        scrollingItems = GetComponent<ItemSlotMachine>();
        scrollingItems.itemImages = effectSprites;
    }

    private void OnRaceEnd(QuaraVio.NitroChimpWTCore.Events.RaceFinishedEventArguments arg)
    {
        // Ending the race hides the canvas and stops reacting to box pickups until a restart
        // subscribes again.
        ToggleCanvasForTutorial(TutorialDemoIntegration.TutorialStep.None, false); 
        Quavarel.EventAggregator.GetEvent<QuaraVio.NitroChimpWTCore.Events.SurpriseBoxPickedEvent>().Unsubscribe(SelectItemFromEvent);
    }

    private void Awake()
    {
        if (scrollingItems == null)
        {
            scrollingItems = GetComponent<ItemSlotMachine>();
        }

        Quavarel.RegisterSingleton<PowerupSlotMachineView>(this);
        // Sprites must be assigned before Setup, which builds one item per sprite.
        scrollingItems.itemImages = effectSprites;

        scrollingItems.Setup();
        scrollingItems.SetScrollToIndexDelegate(ScrollToItemEnd);
        // Saved so each spin starts at the configured speed.
        originalScrollSpeed = scrollingItems.scrollSpeed;

        initialPointPosition = initialPositionHud.localPosition;
        finalPointPosition = finalPositionHud.localPosition;
        // The slot starts at the initial HUD point at zero scale, so it is invisible.
        scrollingItems.MyTransform.localPosition = initialPositionHud.localPosition;
        scrollingItems.MyTransform.localScale = Vector3.zero;

        ForceStop();

        Quavarel.EventAggregator.GetEvent<SubActionFiredEvent>().Subscribe(SelecItemFromDebug);

        Quavarel.EventAggregator.GetEvent<VehicleCrashedEvent>().Subscribe(VehicleCrashed);
        Quavarel.EventAggregator.GetEvent<VehicleRestoreCrashEvent>().Subscribe(VehicleCrashReset);

        Quavarel.EventAggregator.GetEvent<RaceFinishedEvent>().Subscribe(OnRaceEnd);
        Quavarel.EventAggregator.GetEvent<RaceRestartEvent>().Subscribe(OnRaceRestart);

        Quavarel.EventAggregator.GetEvent<PauseGameEvent>().Subscribe(OnGamePause);

        // Captured after the slot is moved to its start point; ActivateButton restores these when
        // the button turns off.
        defaultSlotAnchorMax = scrollingItems.MyTransform.anchorMax;
        defaultSlotAnchorMin = scrollingItems.MyTransform.anchorMin;
        defaultSlotAnchoredPos = scrollingItems.MyTransform.anchoredPosition;
    }

    void OnGamePause(bool val)
    {
        IsGamePaused = val;
        // Resuming after the slide to the final point began puts the slot at finalPositionHud's
        // anchors, whatever the animation did during the pause.
        if (!val && startedItemAnim)
        {
            startedItemAnim = false;
            SetSlotRectTransformParams(finalPositionHud.anchorMin, finalPositionHud.anchorMax, finalPositionHud.anchoredPosition);
        }
    }

    void SetSlotRectTransformParams(Vector2 anchorMin, Vector2 anchorMax, Vector2 anchoredPosition)
    {
        scrollingItems.MyTransform.anchorMax = anchorMax;
        scrollingItems.MyTransform.anchorMin = anchorMin;
        scrollingItems.MyTransform.anchoredPosition = anchoredPosition;
    }

    void Start()
    {
        OrientationCheck.OnOrientationChange += RepositionItem;
        if (TutorialDemoIntegration.Instance != null)
        {
            iTween.Init(indicatorGO);
        }
        ToggleTutorialIndicator(false, Vector3.zero);
        ToggleArrow(false);
        // Deactivating the object stops Update and coroutines; within this class only
        // SelectItemFromEvent activates it again.
        ToggleHierarchy(false);
    }

    private void OnDestroy()
    {
        Quavarel.EventAggregator.GetEvent<QuaraVio.NitroChimpWTCore.Events.SurpriseBoxPickedEvent>().Unsubscribe(SelectItemFromEvent);
        Quavarel.EventAggregator.GetEvent<SubActionFiredEvent>().Unsubscribe(SelecItemFromDebug);
        Quavarel.EventAggregator.GetEvent<VehicleCrashedEvent>().Unsubscribe(VehicleCrashed);
        Quavarel.EventAggregator.GetEvent<VehicleRestoreCrashEvent>().Unsubscribe(VehicleCrashReset);
        Quavarel.EventAggregator.GetEvent<RaceFinishedEvent>().Unsubscribe(OnRaceEnd);
        Quavarel.EventAggregator.GetEvent<RaceRestartEvent>().Unsubscribe(OnRaceRestart);
        Quavarel.EventAggregator.GetEvent<PauseGameEvent>().Unsubscribe(OnGamePause);

        Quavarel.UnregisterSingleton<PowerupSlotMachineView>();

        OrientationCheck.OnOrientationChange -= RepositionItem;

    }

    void OnRaceRestart()
    {
        startedItemAnim = false;
        itemUsed = false;
        IsPlayerCrashed = false;
        IsGamePaused = false;
        // The only subscription to pickups in this class, so boxes are handled only between a
        // restart and the race end.
        Quavarel.EventAggregator.GetEvent<QuaraVio.NitroChimpWTCore.Events.SurpriseBoxPickedEvent>().Subscribe(SelectItemFromEvent);
    }

    void Update()
    {
        // During a spin the queue state does not change the button or the slot scale.
        if (!isPlaying)
        {
            ActivateButton(IsItemEnable);
        }
    }

    /// <summary>
    /// Updates the view according to tutorial times.
    /// </summary>
    /// <param name="val">If set to <c>true</c> value.</param>
    public void ToggleCanvasForTutorial(TutorialDemoIntegration.TutorialStep tutorialStep, bool val)
    {
        // The Items tutorial step never sends canvas events from here.
        if (mainFSM != null && tutorialStep != TutorialDemoIntegration.TutorialStep.Items)
        {
            if (val)
            {
                mainFSM.SendEvent("EnableSlotMachineCanvas");
            }
            else
            {
                arrowParticleSystem.Stop();
                arrowParticleSystem.Clear();
                mainFSM.SendEvent("DisableSlotMachineCanvas");
            }
        }
    }

    private void ActivateButton(bool isButtonActive)
    {
        if (itemButton != null && itemButton.enabled != isButtonActive)
        {
            // Any change of button state marks the item as used, which makes later pickups hide
            // the arrow instead of showing it.
            itemUsed = true;
            itemButton.enabled = isButtonActive;
            if (itemButton.enabled)
            {
                AnimateScale.Do(scrollingItems.gameObject, EZAnimation.ANIM_MODE.To, Vector3.one, EZAnimation.linear, 0.5f, 0f, null, null);
            }
            else
            {
                AnimateScale.Do(scrollingItems.gameObject, EZAnimation.ANIM_MODE.To, Vector3.zero, EZAnimation.linear, 0.5f, 0f, null, null);
                // Turning off deactivates the object at once and restores the anchors saved in
                // Awake.
                ToggleHierarchy(false);
                SetSlotRectTransformParams(defaultSlotAnchorMin, defaultSlotAnchorMax, defaultSlotAnchoredPos);
            }
            // The item-used sound plays on both transitions.
            scrollingItems.PlayItemUsedSound();
        }
    }


    /// <summary>
    /// Codes those should be executed after scrolls effects are stopped.
    /// </summary>
    private void ScrollToItemEnd()
    {
        // Reached through onScrollToItemStop once the spin lands on selectedEffectIndex;
        // startedItemAnim tells OnGamePause the slide is under way.
        if (finalPositionHud != null)
        {
            startedItemAnim = true;
            AnimateRect.Do(scrollingItems.gameObject, EZAnimation.ANIM_MODE.To, finalPositionHud.localPosition, EZAnimation.spring, 0.5f, 0, null, ItemTranslateComplete);
        }
    }

    /// <summary>
    /// Any fired sub-action starts a spin; StartPlaySurprisePickup ignores it while one runs.
    /// </summary>
    private void SelecItemFromDebug(SubActionFiredArgument obj)
    {
        StartPlaySurprisePickup();
    }

    /// <summary>
    /// Listens to the Event about player select item.
    /// </summary>
    private void SelectItemFromEvent(PickupDetailArguments argument)
    {
        ToggleHierarchy(true);

        if (mainFSM != null)
        {
            mainFSM.SendEvent("EnableSlotMachineCanvas");
        }

        // A box sets the powerup only when none is selected; otherwise the arrow shows unless the
        // button state changed since ActivateItem.
        if (!SelectedEffect)
        {
            Quavarel.Log(string.Format("<color=orange>Omega: PowerupSlotView: {0} effect is received from box</color>", argument.ItemIndex));
            selectedEffectIndex = argument.ItemIndex;
            // Nothing starts while the item is already usable or a spin runs, but the index is
            // still stored for the next Stop.
            if (!IsItemEnable && !isPlaying)
            {
                if (argument.ShowRoullette)
                {
                    StartPlaySurprisePickup();
                }
                else
                {
                    ScaleStartPowerup();
                }
            }
        }
        else if (!itemUsed)
        {
            ToggleArrow(true);
        }
        else
        {
            ToggleArrow(false);
        }
    }

    /// <summary> 
    /// Scaling item pickup gameObj from Min to 1
    /// </summary>
    private void ScaleStartPowerup()
    {
        // Assigns the local position of finalPositionHud to localPosition, as the other paths do.
        scrollingItems.MyTransform.localPosition = finalPositionHud.localPosition;
        AnimateScale.Do(scrollingItems.gameObject, EZAnimation.ANIM_MODE.FromTo, Vector3.zero, new Vector3(1, 1, 1), EZAnimation.linear, 0.5f, 0, null, ScaleStartPowerupComplete);
    }

    /// <summary>
    /// Completeion Of auto pickup scale test
    /// </summary>
    /// <param name="anim">Animation.</param>
    private void ScaleStartPowerupComplete(EZAnimation anim)
    {
        // Tells the slot machine which item is current without scrolling to it.
        scrollingItems.CurrentItem = selectedEffectIndex;
    }

    /// <summary>
    /// Play the obv
    /// </summary>
    [ContextMenu("Play")]
    private void Play()
    {
        ToggleArrow(false);
        // Continuous scrolling stays off until the scale-in finishes in ScaleComplete.
        scrollingItems.continuousScrolling = false;

        isPlaying = true;
        scrollingItems.PlayScrollSound();

        ActivateButton(true);
        // A zero-length position animation moves the slot to the initial point at once.
        AnimatePosition.Do(scrollingItems.gameObject, EZAnimation.ANIM_MODE.To, initialPositionHud.localPosition, EZAnimation.linear, 0f, 0f, null, null);

        AnimateScale.Do(scrollingItems.gameObject, EZAnimation.ANIM_MODE.FromTo, Vector3.zero, new Vector3(1, 1, 1), EZAnimation.linear, 0.5f, 0, null, ScaleComplete);
    }

    private void ScaleComplete(EZAnimation anim)
    {
        // If ForceStop ran during the scale-in, isPlaying is false and no spin starts.
        if (isPlaying)
        {
            scrollingItems.scrollSpeed = originalScrollSpeed;
            scrollingItems.continuousScrolling = true;
        }
    }

    private void Stop()
    {
        // Scrolling continues until the target index comes up, which can take up to a full cycle
        // after slotTime.
        scrollingItems.ScrollToIndex(selectedEffectIndex);
    }

    private void ForceStop()
    {
        // CancelInvoke drops a pending Stop, and StopAllCoroutines ends arrow animation loops.
        StopAllCoroutines();
        CancelInvoke();
        scrollingItems.continuousScrolling = false;
        scrollingItems.StopScrollToIndex();
        isPlaying = false;
    }

    public void StartPlaySurprisePickup()
    {
        if (!isPlaying)
        {
            Play();
            // Invoke finds Stop by name, so renaming it breaks this; with slotTime 2 the stop is
            // armed two seconds after Play.
            Invoke("Stop", slotTime);
        }
    }

    private void ItemTranslateComplete(EZAnimation anim)
    {
        // The spin ends here, handing the button back to Update.
        isPlaying = false;
        ToggleArrow(true);

        // The tutorial pause for the Items step fires only while the tutorial reports the item
        // unused, the player has not crashed and the game is not paused.
        if (TutorialDemoIntegration.Instance != null && !TutorialDemoIntegration.Instance.AlreadyUsedItem && !IsPlayerCrashed && !IsGamePaused)
        {
            TutorialDemoIntegration.Instance.TogglePause(true, TutorialDemoIntegration.TutorialStep.Items, null);
        }

        // Pins the slot at the final point after the spring animation.
        scrollingItems.MyTransform.localPosition = finalPositionHud.localPosition;
    }

    private void ToggleArrow(bool val)
    {
        if (arrowGroupParent != null)
        {
            arrowGroupParent.SetActive(val);
        }
        if (arrowGroupAnimation != null)
        {
            // Particles follow the arrow only when an Animation is assigned.
            if (val)
            {
                StartCoroutine(PlayArrowAnimationCR());

                if (arrowParticleSystem != null)
                {
                    arrowParticleSystem.Play();
                }
            }
            else
            {
                arrowGroupAnimation.Stop();
                if (arrowParticleSystem != null)
                {
                    arrowParticleSystem.Stop();
                }
            }
        }
    }

    private IEnumerator PlayArrowAnimationCR()
    {
        // With playCount 3 and animationWaitTime 1 the arrows show for about three seconds, then
        // hide.
        for (int i = 0; i < playCount; i++)
        {
            arrowGroupAnimation.Play();
            yield return new WaitForSeconds(animationWaitTime);
        }
        ToggleArrow(false);
    }

    private void ToggleHierarchy(bool val)
    {
        gameObject.SetActive(val);
    }

    private void RepositionItem(DeviceOrientation deviceOrientation)
    {
        // Orientation changes move the slot only when portrait mode is enabled.
        if (OrientationCheck.IsPortraitEnabled == false)
        {
            return;
        }

        scrollingItems.MyTransform.localPosition = finalPositionHud.localPosition;
    }

    private GameHudViewModel gameHudViewModel;
    private Vector2 defaultSlotAnchorMin, defaultSlotAnchorMax, defaultSlotAnchoredPos;
    /// <summary>
    /// itemUsed is set whenever the button state flips and cleared by ActivateItem and restart;
    /// startedItemAnim marks the slide to the final point.
    /// </summary>
    private bool itemUsed, startedItemAnim;
}
