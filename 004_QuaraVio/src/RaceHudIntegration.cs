/*
 * Moves race state from the HUD view model into the race HUD. It has two paths: UpdateVariables,
 * reached through Refresh and BringIn, writes into PlayMaker FSM variables, and UpdateUI, repeated
 * every 0.1 s between StartUpdate and StopUpdate, writes straight into TextMeshPro labels and the
 * boost and consumable controllers. Start must run first, because it caches every FSM variable
 * handle, fills the ordinal table, subscribes to race and crash events, and disables both the
 * Style Cup FSM and this component. For Style Cup events the player and nearby racers are written
 * into three slots (Before, Middle, After) in rank order. Race start, restart and finish events
 * control whether Escape or loss of application focus can pause the game.
 */
using HutongGames.PlayMaker;
using System.Text;
using QuaraVio.NitroChimpWT;
using QuaraVio.Core;
using QuaraVio.NitroChimpWTCore.Model;
using QuaraVio.NitroChimpWTCore.Events;
using QuaraVio.NitroChimpWTCore.Interfaces;
using QuaraVio.NitroChimpWTCore;
using System;
using UnityEngine;
using TMPro;
using QuaraVio.NitroChimpWTCore.Controllers;
using QuaraVio.Core.Util;

/// <summary>
/// Its ToggleHierarchy method is handed to RaceUIFlowIntegration, so other code can switch this
/// whole GameObject on or off.
/// </summary>
public class RaceHudIntegration : MonoBehaviour
{
    /// <summary>
    /// Receives the general HUD events (BringIn, ShowRaceUI, Dismiss), and its variables are looked
    /// up by the names below.
    /// </summary>
    public PlayMakerFSM mainFSM;
    /// <summary>
    /// Holds the three racer slots for Style Cup events. It stays disabled from Start until a Style
    /// Cup update enables it.
    /// </summary>
    public PlayMakerFSM StyleCupPositionsFSM;

    public TextMeshProUGUI positionLabel;
    public TextMeshProUGUI positionCardinalLabel;
    public TextMeshProUGUI currentLapLabel;
    public TextMeshProUGUI maxLapLabel;
    public TextMeshProUGUI scoreLabel;
    public TextMeshProUGUI timerLabel;
    public ConsumableController consumableController;
    public BoostBarController boostBarController;
    
    /// <summary>
    /// Each of these names must match a PlayMaker variable name exactly, case included;
    /// consumablePowerUpQuantity and consumableType start in lower case.
    /// </summary>
    private const string bumbWeaknessVariableName = "BumpWeakness";
    private const string currentLapVariableName = "CurrentLap";
    private const string maxLapVariableName = "MaxLap";
    private const string positionVariableName = "Position";
    private const string positionCardinalVariableName = "PositionCardinal";
    private const string scoreVariableName = "Score";
    private const string timerVariableName = "Timer";
    private const string isScoreEventVariableName = "IsScoreEvent";
    private const string isSpeedEventVariableName = "IsSpeedEvent";
    private const string isTutorialVariableName = "IsTutorial";
    private const string turboBarPercentageVariableName = "TurboBarPercentage";
    private const string canPressConsumableVariableName = "CanPressConsumable";
    private const string consumablePowerUpQuantityVariableName = "consumablePowerUpQuantity";
    private const string consumableTypeVariableName = "consumableType";
    private const string racerNameAfterVariableName = "RacerNameAfter";
    private const string racerPictureAfterVariableName = "RacerPictureAfter";
    private const string racerPositionAfterVariableName = "RacerPositionAfter";
    private const string racerScoreAfterVariableName = "RacerScoreAfter";
    private const string racerNameMiddleVariableName = "RacerNameMiddle";
    private const string racerPictureMiddleVariableName = "RacerPictureMiddle";
    private const string racerPositionMiddleVariableName = "RacerPositionMiddle";
    private const string racerScoreMiddleVariableName = "RacerScoreMiddle";
    private const string racerNameBeforeVariableName = "RacerNameBefore";
    private const string racerPictureBeforeVariableName = "RacerPictureBefore";
    private const string racerPositionBeforeVariableName = "RacerPositionBefore";
    private const string racerScoreBeforeVariableName = "RacerScoreBefore";

    /// <summary>
    /// Which slot shows the player in a Style Cup: 1 when leading, 3 when last, 2 otherwise.
    /// </summary>
    private int playerScoreRelativePosition;
    /// <summary>
    /// The last slot an animation event was sent for. It starts at 0, so the first Style Cup update
    /// always sends one, and later updates send one only when the player's slot changes.
    /// </summary>
    private int playerScoreRelativePositionTemp;

    /// <summary>
    /// Handles into the FSM variables, fetched once in Start. Later writes to their Value go
    /// straight into the FSMs.
    /// </summary>
    private FsmInt consumableTypeVariable;
    private FsmInt consumablePowerUpQuantityVariable;
    private FsmBool canPressConsumableVariable;
    private FsmString bumpWeaknessVariable;
    private FsmString currentLapVariable;
    private FsmString maxLapVariable;
    private FsmString positionVariable;
    private FsmString positionCardinal;
    private FsmString scoreVariable;
    private FsmString timerVariable;
    private FsmBool isScoreEventVariable;
    private FsmBool isSpeedEventVariable;
    private FsmBool isTutorialVariable;
    private FsmFloat turboBarPercentageVariable;
    
    private FsmString racerNameAfterVariable;
    private FsmTexture racerPictureAfterVariable;
    private FsmString racerPositionAfterVariable;
    private FsmString racerScoreAfterVariable;

    private FsmString racerNameMiddleVariable;
    private FsmTexture racerPictureMiddleVariable;
    private FsmString racerPositionMiddleVariable;
    private FsmString racerScoreMiddleVariable;

    private FsmString racerNameBeforeVariable;
    private FsmTexture racerPictureBeforeVariable;
    private FsmString racerPositionBeforeVariable;
    private FsmString racerScoreBeforeVariable;

    /// <summary>
    /// Set true by RaceStartEvent and false by restart or finish, so loss of focus pauses only
    /// while a race is running.
    /// </summary>
    private bool canPauseGame = false;

    private GameHudView gameHudView;
    
    /// <summary>
    /// Score buffer with a maximum capacity of 10 characters, the width of Int32.MaxValue. It is
    /// cleared and refilled on each score update.
    /// </summary>
    StringBuilder stringBuilder = new StringBuilder(10, 10);
    /// <summary>
    /// Pads to at least two digits: 7 becomes "07", and 123 stays "123".
    /// </summary>
    string stringFormat = "{0:00}";

    StringBuilder stringBuilderPosition = new StringBuilder(11, 11);
    /// <summary>
    /// Ordinal suffixes indexed by race position, filled in Start from the keys ORDINAL_0 through
    /// ORDINAL_10. Index 0 is loaded but never read.
    /// </summary>
    string[] playerPositionStrings = new string[11];

    string stopWatchFormat = "{0:00}:{1:00}.{2:000}";

    /// <summary>
    /// Returns the static instance each time, so it can be null until GameHudView exists; most
    /// callers check for that first.
    /// </summary>
    public GameHudView GameHudView
    {
        get
        {
            return GameHudView.Instance;
        }
    }
    
    /// <summary>
    /// Asks the container again on every access when it can resolve the type. Otherwise it returns
    /// whatever was cached last, which is null if nothing was ever resolved.
    /// </summary>
    public RaceResultPicture RacePicture
    {
        get
        {
            if (Quavarel.CanResolve<RaceResultPicture>())
            {
                raceResultPicture = Quavarel.Resolve<RaceResultPicture>();
            }
            return raceResultPicture;
        }
    }

    /// <summary>
    /// Unity calls this before the first frame. Every other method here that touches an FSM
    /// variable relies on these handles being set.
    /// </summary>
    void Start()
    {
        bumpWeaknessVariable = mainFSM.FsmVariables.GetFsmString(bumbWeaknessVariableName);
        currentLapVariable = mainFSM.FsmVariables.GetFsmString(currentLapVariableName);
        maxLapVariable = mainFSM.FsmVariables.GetFsmString(maxLapVariableName);
        positionVariable = mainFSM.FsmVariables.GetFsmString(positionVariableName);
        positionCardinal = mainFSM.FsmVariables.GetFsmString(positionCardinalVariableName);
        scoreVariable = mainFSM.FsmVariables.GetFsmString(scoreVariableName);
        timerVariable = mainFSM.FsmVariables.GetFsmString(timerVariableName);
        isScoreEventVariable = mainFSM.FsmVariables.GetFsmBool(isScoreEventVariableName);
        isSpeedEventVariable = mainFSM.FsmVariables.GetFsmBool(isSpeedEventVariableName);
        isTutorialVariable = mainFSM.FsmVariables.GetFsmBool(isTutorialVariableName);
        turboBarPercentageVariable = mainFSM.FsmVariables.GetFsmFloat(turboBarPercentageVariableName);
        canPressConsumableVariable = mainFSM.FsmVariables.GetFsmBool(canPressConsumableVariableName);
        consumablePowerUpQuantityVariable = mainFSM.FsmVariables.GetFsmInt(consumablePowerUpQuantityVariableName);
        consumableTypeVariable = mainFSM.FsmVariables.GetFsmInt(consumableTypeVariableName);
        
        // StyleCup FSM
        racerNameAfterVariable = StyleCupPositionsFSM.FsmVariables.GetFsmString(racerNameAfterVariableName);
        racerScoreAfterVariable = StyleCupPositionsFSM.FsmVariables.GetFsmString(racerScoreAfterVariableName);
        racerPositionAfterVariable = StyleCupPositionsFSM.FsmVariables.GetFsmString(racerPositionAfterVariableName);
        racerPictureAfterVariable = StyleCupPositionsFSM.FsmVariables.GetFsmTexture(racerPictureAfterVariableName);

        racerNameMiddleVariable = StyleCupPositionsFSM.FsmVariables.GetFsmString(racerNameMiddleVariableName);
        racerScoreMiddleVariable = StyleCupPositionsFSM.FsmVariables.GetFsmString(racerScoreMiddleVariableName);
        racerPositionMiddleVariable = StyleCupPositionsFSM.FsmVariables.GetFsmString(racerPositionMiddleVariableName);
        racerPictureMiddleVariable = StyleCupPositionsFSM.FsmVariables.GetFsmTexture(racerPictureMiddleVariableName);

        racerNameBeforeVariable = StyleCupPositionsFSM.FsmVariables.GetFsmString(racerNameBeforeVariableName);
        racerScoreBeforeVariable = StyleCupPositionsFSM.FsmVariables.GetFsmString(racerScoreBeforeVariableName);
        racerPositionBeforeVariable = StyleCupPositionsFSM.FsmVariables.GetFsmString(racerPositionBeforeVariableName);
        racerPictureBeforeVariable = StyleCupPositionsFSM.FsmVariables.GetFsmTexture(racerPictureBeforeVariableName);

        // Each subscription here is matched by an Unsubscribe in OnDestroy.
        EventAgregatorExtensions.GetEvent<RaceStartEvent>(Quavarel.EventAggregator).Subscribe(OnRaceStarted);
        EventAgregatorExtensions.GetEvent<RaceRestartEvent>(Quavarel.EventAggregator).Subscribe(OnRaceRestarted);
        EventAgregatorExtensions.GetEvent<RaceFinishedEvent>(Quavarel.EventAggregator).Subscribe(OnRaceFinished);
        EventAgregatorExtensions.GetEvent<VehicleCrashedEvent>(Quavarel.EventAggregator).Subscribe(VehicleCrashed);
        EventAgregatorExtensions.GetEvent<VehicleRestoreCrashEvent>(Quavarel.EventAggregator).Subscribe(VehicleCrashReset);

        // Ten racers at most get an ordinal, since ConvertIntToCardinal indexes this array
        // directly by position.
        for (int i = 0; i < this.playerPositionStrings.Length; i++)
        {
            this.playerPositionStrings[i] = Quavarel.Language.Get("ORDINAL_" + i, "General");
        }

        // Lets the race UI flow show or hide this HUD without holding a reference to the
        // component.
        RaceUIFlowIntegration.raceUIToggleDelegate = ToggleHierarchy;

        // Both start disabled. The Style Cup FSM is turned on only by a Style Cup update, and this
        // component only by OnBackStateChange receiving the Race state, which also enables Escape
        // handling in Update.
        StyleCupPositionsFSM.enabled = false;
        enabled = false;

        // Removed again in OnDestroy, so the handler does not outlive the component.
        AndroidSoftkeyController.onStateChange += OnBackStateChange;
    }

    /// <summary>
    /// Compares the crashed vehicle's ID with the player vehicle's instance ID, so only the
    /// player's own crash hides the HUD.
    /// </summary>
    private void VehicleCrashed(CrashDetail crashDetail)
    {
        if (crashDetail.VehicleID == GameHudView.viewModel.TrackController.PlayerVehicle.GetInstanceID())
        {
            this.Dismiss();
        }
    }

    /// <summary>
    /// Brings the HUD back after a crash reset only if the player vehicle is still racing. A reset
    /// after the race has ended leaves it hidden.
    /// </summary>
    void VehicleCrashReset(bool isInvincible)
    {
        if (GameHudView.viewModel.TrackController.PlayerVehicle.IsRacing)
        {
            this.BringIn();
        }
    }

    /// <summary>
    /// Both show events go to the main FSM before Refresh, so the FSM variables hold current race
    /// values as soon as the HUD appears.
    /// </summary>
    public void BringIn()
    {
        mainFSM.SendEvent("BringIn");

        mainFSM.SendEvent("ShowRaceUI");

        Refresh();
    }

    public void Dismiss()
    {
        mainFSM.SendEvent("Dismiss");
    }
    
    /// <summary>
    /// The attribute also makes this runnable from the component's context menu in the Unity
    /// editor.
    /// </summary>
    [ContextMenu("Refresh")]
    public void Refresh()
    {             
        UpdateVariables();
    }

    /// <summary>
    /// Only stops the full-boost effect on the boost bar; the bar's value is left as it is.
    /// </summary>
    public void CancelAnim()
    {
        boostBarController.StopFullBoostEffect();
    }
    
    /// <summary>
    /// Does nothing until GameHudView and its view model exist. Values whose source object is
    /// missing (no track controller, player vehicle or track info) keep their previous FSM values.
    /// </summary>
    public void UpdateVariables()
    {
        if(GameHudView != null && GameHudView.viewModel != null)
        {
            // Marks the UI as being in race state each time the HUD variables are pushed.
            AndroidSoftkeyController.State = AndroidSoftkeyController.UIState.Race;

            isScoreEventVariable.Value = GameHudView.viewModel.IsScoreBasedEvent;
            isSpeedEventVariable.Value = GameHudView.viewModel.IsSpeedEvent;
            isTutorialVariable.Value = GameHudView.viewModel.IsTutorial;

            // Lap, position, turbo and consumable values are written only once the player's track
            // vehicle exists. Max laps additionally needs TrackInfo.
            if (GameHudView.viewModel.TrackController != null)
            {
                if (GameHudView.viewModel.TrackController.PlayerTrackVehicle != null)
                {    
                    canPressConsumableVariable.Value = GameHudView.viewModel.CanPressConsumablePowerupButton;
                    consumablePowerUpQuantityVariable.Value = GameHudView.viewModel.ConsumablePowerupQuantity;
                    consumableTypeVariable.Value = GameHudView.viewModel.SelectedConsumableType;
                    currentLapVariable.Value = GameHudView.viewModel.TrackController.PlayerTrackVehicle.LapCount.ToString();
                    positionVariable.Value = GameHudView.viewModel.TrackController.PlayerTrackVehicle.RacePosition.ToString();
                    // Position 3 is written as "3" to Position and the matching ordinal suffix to
                    // PositionCardinal.
                    positionCardinal.Value = ConvertIntToCardinal(GameHudView.viewModel.TrackController.PlayerTrackVehicle.RacePosition);
                    turboBarPercentageVariable.Value = GameHudView.TrackController.PlayerVehicle.TurboTimerPercentage;
                }
                if (GameHudView.viewModel.TrackController.TrackInfo != null)
                {
                    maxLapVariable.Value = GameHudView.viewModel.TrackController.TrackInfo.TotalLaps.ToString();
                }
            }

            // Speed events show elapsed race time; time-attack events show the countdown. Because
            // && binds tighter than ||, the countdown also shows in a tutorial only when its stage
            // is Boost. Any other event leaves the timer variable unchanged.
            if (GameHudView.viewModel.IsSpeedEvent)
            {
                DateTime timer = GameHudView.viewModel.TrackController.RaceTime;

                timerVariable.Value = GetFormatedRaceTime(timer);
            }
            else if (GameHudView.viewModel.IsTimeAttackEvent || GameHudView.viewModel.TrackController.TrackInfo.EventType == TrackEventType.Tutorial && GameHudView.viewModel.TrackInfo.TutorialStage == TutorialStageType.Boost)
            {
                DateTime timer = GameHudView.viewModel.TrackController.CountdownTime;

                timerVariable.Value = timer.ConvertToShortStopWatchString();
            }
            // The score uses the absolute value, rounded to an int and padded to two digits, so a
            // stunt total of 7.6 is shown as "08".
            if (GameHudView.viewModel.IsScoreBasedEvent)
            {
                stringBuilder.Length = 0;
                float visibleScore = GameHudView.viewModel.TricksController.PlayerTrickAction.TotalStuntScore;
                stringBuilder.AppendFormat(stringFormat, Convert.ToInt32(Mathf.Clamp(Mathf.Abs(visibleScore), Int32.MinValue, Int32.MaxValue)));
                scoreVariable.Value = stringBuilder.ToString();

                // STYLE CUP SCORE
                if (GameHudView.viewModel.TrackController.TrackInfo.EventType == TrackEventType.StyleCup)
                {
                    StyleCupPositionsFSM.enabled = true;

                    if(GameHudView.viewModel.TrackController.TrackVehiclesCache.Count == 2)
                    {
                        StyleCupPositionsFSM.SendEvent("OneOponent");
                    }
                    else if(GameHudView.viewModel.TrackController.TrackVehiclesCache.Count == 1)
                    {
                        StyleCupPositionsFSM.SendEvent("NoOponents");
                    }
                    else if(GameHudView.viewModel.TrackController.TrackVehiclesCache.Count >= 3)
                    {
                        StyleCupPositionsFSM.SendEvent("TwoOrMoreOponents");
                    }

                    // Position 1 is tested first, so in a one-vehicle race the player takes this
                    // leading branch even though it is also last.
                    if (GameHudView.viewModel.TrackController.PlayerTrackVehicle.RacePosition == 1)
                    {
                        playerScoreRelativePosition = 1;

                        if (playerScoreRelativePosition != playerScoreRelativePositionTemp)
                        {
                            playerScoreRelativePositionTemp = playerScoreRelativePosition;
                            StyleCupPositionsFSM.SendEvent("AnimateBefore");
                        }

                        // When the player leads, the slots hold ranks 1, 2 and 3 in order: the
                        // player goes to Before, rank 2 to Middle and rank 3 to After. In a
                        // two-car race After is not filled.
                        for (int i = 0; i < GameHudView.viewModel.TrackController.TrackVehiclesCache.Count; i++)
                        {
                            TrackVehicle item = GameHudView.viewModel.TrackController.GetVehicleByID(GameHudView.viewModel.TrackController.TrackVehiclesCache[i].Vehicle.GetInstanceID());

                            if (item != null && item.RacePosition == 1)
                            {
                                SetCharacterDataForStyleCupBefore(item);
                            }
                            else if(item != null && item.RacePosition == (GameHudView.viewModel.TrackController.PlayerTrackVehicle.RacePosition + 1))
                            {
                                if(!item.Vehicle.IsPlayer)
                                {
                                    SetCharacterDataForStyleCupMiddle(item);
                                }
                            }
                            else if (item != null && item.RacePosition == (GameHudView.viewModel.TrackController.PlayerTrackVehicle.RacePosition + 2))
                            {
                                if(!item.Vehicle.IsPlayer)
                                {
                                    SetCharacterDataForStyleCupAfter(item);
                                }
                            }
                        }
                    }
                    else if(GameHudView.viewModel.TrackController.PlayerTrackVehicle.RacePosition == GameHudView.viewModel.TrackController.TrackVehiclesCache.Count)
                    {
                        playerScoreRelativePosition = 3;

                        if (playerScoreRelativePosition != playerScoreRelativePositionTemp)
                        {
                            playerScoreRelativePositionTemp = playerScoreRelativePosition;
                            StyleCupPositionsFSM.SendEvent("AnimateAfter");
                        }

                        for (int i = 0; i < GameHudView.viewModel.TrackController.TrackVehiclesCache.Count; i++)
                        {
                            TrackVehicle item = GameHudView.viewModel.TrackController.GetVehicleByID(GameHudView.viewModel.TrackController.TrackVehiclesCache[i].Vehicle.GetInstanceID());
                            
                            if (item != null && item.RacePosition == GameHudView.viewModel.TrackController.TrackVehiclesCache.Count)
                            {
                                SetCharacterDataForStyleCupAfter(item);
                            }
                            else if (item != null && item.RacePosition == (GameHudView.viewModel.TrackController.PlayerTrackVehicle.RacePosition - 2))
                            {
                                if(!item.Vehicle.IsPlayer)
                                {
                                    SetCharacterDataForStyleCupBefore(item);
                                }
                            }
                            else if (item != null && item.RacePosition == (GameHudView.viewModel.TrackController.PlayerTrackVehicle.RacePosition - 1))
                            {
                                if(!item.Vehicle.IsPlayer)
                                {
                                    SetCharacterDataForStyleCupMiddle(item);
                                }
                            }
                        }
                    }
                    else
                    {
                        playerScoreRelativePosition = 2;

                        if (playerScoreRelativePosition != playerScoreRelativePositionTemp)
                        {
                            playerScoreRelativePositionTemp = playerScoreRelativePosition;
                            StyleCupPositionsFSM.SendEvent("AnimateMiddle");
                        }

                        for (int i = 0; i < GameHudView.viewModel.TrackController.TrackVehiclesCache.Count; i++)
                        {
                            TrackVehicle item = GameHudView.viewModel.TrackController.GetVehicleByID(GameHudView.viewModel.TrackController.TrackVehiclesCache[i].Vehicle.GetInstanceID());
                            
                            if (item.Vehicle.IsPlayer)
                            {
                                SetCharacterDataForStyleCupMiddle(item);
                            }
                            else if (item != null && item.RacePosition == (GameHudView.viewModel.TrackController.PlayerTrackVehicle.RacePosition - 1))
                            {
                               SetCharacterDataForStyleCupBefore(item);
                            }
                            else if (item != null && item.RacePosition == (GameHudView.viewModel.TrackController.PlayerTrackVehicle.RacePosition + 1))
                            {
                                SetCharacterDataForStyleCupAfter(item);
                            }
                        }
                    }
                    
                    // Sent after all three slot writes, so the FSM reads a complete set of names,
                    // pictures, positions and scores.
                    StyleCupPositionsFSM.SendEvent("UpdatePositions");
                }
            }
        }
    }
        
    
    // Set the character data for positions that should appear BEFORE the player
    void SetCharacterDataForStyleCupBefore(TrackVehicle vehicle)
    {
        int vehicleID = vehicle.Vehicle.GetInstanceID();

        // Score
        ITrickSummaryInfo trickAction = GameHudView.viewModel.TricksController.GetTrickActionForVehicle(vehicleID);
        
        // Image and Name
        string characterDefinitionsKey = vehicle.Vehicle.CharacterDefinition.Id;
        Texture picture = RacePicture.GetPicture(characterDefinitionsKey);
        string nameString = RacePicture.GetName(characterDefinitionsKey);

        // A missing picture leaves the slot's previous picture in place rather than clearing it.
        if (picture != null)
        {
            racerPictureBeforeVariable.Value = picture;
        }

        // A null or empty display name falls back to the character definition's own Name.
        if (!string.IsNullOrEmpty(nameString))
        {
            racerNameBeforeVariable.Value = nameString;
        }
        else
        {
            racerNameBeforeVariable.Value = vehicle.Vehicle.CharacterDefinition.Name;
        }

        // Position
        racerPositionBeforeVariable.Value = vehicle.RacePosition.ToString() + " " + ConvertIntToCardinal(vehicle.RacePosition);

        // Shown as the raw float's ToString, unlike the player's own score, which is padded and
        // rounded.
        racerScoreBeforeVariable.Value = trickAction.TotalStuntScore.ToString();
    }

    // Set the character data for positions that should appear AFTER the playewr
    void SetCharacterDataForStyleCupAfter(TrackVehicle vehicle)
    {
        int vehicleID = vehicle.Vehicle.GetInstanceID();

        // Score
        ITrickSummaryInfo trickAction = GameHudView.viewModel.TricksController.GetTrickActionForVehicle(vehicleID);
        
        // Image and Name
        string characterDefinitionsKey = vehicle.Vehicle.CharacterDefinition.Id;
        Texture picture = RacePicture.GetPicture(characterDefinitionsKey);
        string nameString = RacePicture.GetName(characterDefinitionsKey);

        if (picture != null)
        {
            racerPictureAfterVariable.Value = picture;
        }

        if(!string.IsNullOrEmpty(nameString))
        {
            racerNameAfterVariable.Value = nameString;
        }
        else
        {
            racerNameAfterVariable.Value = vehicle.Vehicle.CharacterDefinition.Name;
        }

        // Position
        racerPositionAfterVariable.Value = vehicle.RacePosition.ToString() + " " + ConvertIntToCardinal(vehicle.RacePosition);
        racerScoreAfterVariable.Value = trickAction.TotalStuntScore.ToString();
    }

    // Set the character data for positions that should appear BESIDE the playewr
    void SetCharacterDataForStyleCupMiddle(TrackVehicle vehicle)
    {
        int vehicleID = vehicle.Vehicle.GetInstanceID();

        // Score
        ITrickSummaryInfo trickAction = GameHudView.viewModel.TricksController.GetTrickActionForVehicle(vehicleID);

        // Image and Name
        string characterDefinitionsKey = vehicle.Vehicle.CharacterDefinition.Id;
        Texture picture = RacePicture.GetPicture(characterDefinitionsKey);
        string nameString = RacePicture.GetName(characterDefinitionsKey);

        if (picture != null)
        {
            racerPictureMiddleVariable.Value = picture;
        }

        if (!string.IsNullOrEmpty(nameString))
        {
            racerNameMiddleVariable.Value = nameString;
        }
        else
        {
            racerNameMiddleVariable.Value = vehicle.Vehicle.CharacterDefinition.Name;
        }

        // Position
        racerPositionMiddleVariable.Value = vehicle.RacePosition.ToString() + " " + ConvertIntToCardinal(vehicle.RacePosition);
        racerScoreMiddleVariable.Value = trickAction.TotalStuntScore.ToString();
    }

    /// <summary>
    /// Broadcasts to every active FSM to load the pause menu and hide the race HUD, then pauses
    /// through the HUD view. Nothing happens without a view model.
    /// </summary>
    public void Pause()
    {
        if (GameHudView != null && GameHudView.viewModel != null)
        {
            PlayMakerFSM.BroadcastEvent("LoadPauseMenu");
            PlayMakerFSM.BroadcastEvent("HideRaceHud");
            GameHudView.Pause();
        }
    }
    
    /// <summary>
    /// Valid for positions 1 through 10, which index the 11-entry ordinal table. Zero or negative
    /// positions give an empty string.
    /// </summary>
    public string ConvertIntToCardinal(int originalValue)
    {
        string newValue = string.Empty;

        if (originalValue > 0)
        {
            newValue = this.playerPositionStrings[originalValue];
        }

        return newValue;
    }

    /// <summary>
    /// Only forwards to the HUD view's boost feedback. Without a GameHudView the call is silently
    /// ignored.
    /// </summary>
    public void BoostBarTurboOn()
    {
        if (GameHudView != null)
        {
            GameHudView.BoostButtonFeedBack();
        }
    }

    /// <summary>
    /// The consumable activation and the overtake below are both forwarded to the view model when
    /// it exists.
    /// </summary>
    public void ActivateConsumableItem()
    {
        if (GameHudView != null && GameHudView.viewModel != null)
        {
            GameHudView.viewModel.ActivateConsumableItem();
        }
    }

    public void ActivateOvertake()
    {
        if (GameHudView != null && GameHudView.viewModel != null)
        {
            GameHudView.viewModel.ActivateOvertake();
        }
    }

    private RaceResultPicture raceResultPicture;

    /// <summary>
    /// The HUD broadcasts and the softkey Snapshot state are applied only when GameHudView exists,
    /// but the bullet-time snapshot starts regardless.
    /// </summary>
    public void StartSnapshot()
    {
        if (GameHudView != null)
        {
            AndroidSoftkeyController.State = AndroidSoftkeyController.UIState.Snapshot;
            PlayMakerFSM.BroadcastEvent("ShowSnapshot");
            PlayMakerFSM.BroadcastEvent("HideRaceHud");
            PlayMakerFSM.BroadcastEvent("VehicleCrash");
        }
        BulletTimeSnapshot.Instance.StartBulletTimeSnapshot();
    }

    /// <summary>
    /// Mirrors the subscriptions made in Start, so neither the static softkey event nor the event
    /// aggregator keeps calling into a destroyed component.
    /// </summary>
    protected virtual void OnDestroy()
    {
        AndroidSoftkeyController.onStateChange -= OnBackStateChange;
        
        EventAgregatorExtensions.GetEvent<RaceStartEvent>(Quavarel.EventAggregator).Unsubscribe(OnRaceStarted);
        EventAgregatorExtensions.GetEvent<RaceRestartEvent>(Quavarel.EventAggregator).Unsubscribe(OnRaceRestarted);
        EventAgregatorExtensions.GetEvent<RaceFinishedEvent>(Quavarel.EventAggregator).Unsubscribe(OnRaceFinished);
        EventAgregatorExtensions.GetEvent<VehicleCrashedEvent>(Quavarel.EventAggregator).Unsubscribe(VehicleCrashed);
        EventAgregatorExtensions.GetEvent<VehicleRestoreCrashEvent>(Quavarel.EventAggregator).Unsubscribe(VehicleCrashReset);
    }

    /// <summary>
    /// Defaults to pausing. It is overwritten from SROptions on each focus change whenever
    /// SROptions.Current exists; otherwise the last value is kept.
    /// </summary>
    private bool pauseOnFocusLost = true;

    /// <summary>
    /// Unity calls this with false when the application loses focus and with true when it regains
    /// it.
    /// </summary>
    protected virtual void OnApplicationFocus(bool focusStatus)
    {
        if (SROptions.Current != null)
        {
            pauseOnFocusLost = SROptions.Current.PauseGameOnApplicationFocus;
        }

        // Reads the global PlayMaker flag SnapshotOpened, so losing focus while a snapshot is open
        // does not pause.
        FsmBool fsmBool = FsmVariables.GlobalVariables.GetFsmBool("SnapshotOpened");
        bool snapshotActive = fsmBool.Value;
        // Pauses only on loss of focus during a running race, with pausing enabled and no snapshot
        // open. A tutorial that is showing an instruction is not paused.
        if (pauseOnFocusLost && !focusStatus && canPauseGame && !snapshotActive)
        {
            if (TutorialDemoIntegration.Instance != null)
            {
                if (!TutorialDemoIntegration.Instance.ShowingInstruction)
                {
                    this.Pause();
                }
            }
            else
            {
                this.Pause();
            }
        }

        // Profile sync checks run on every focus change, whether or not the game paused: ending
        // sync on regaining focus, starting it on losing focus.
        if (focusStatus)
        {
            SyncProfileIntegration.CheckSyncEnd();
        }
        else
        {
            SyncProfileIntegration.CheckSyncStart();
        }
    }

    protected virtual void OnRaceRestarted()
    {
        canPauseGame = false;
    }

    protected virtual void OnRaceStarted()
    {
        canPauseGame = true;
    }

    protected virtual void OnRaceFinished(RaceFinishedEventArguments argument)
    {
        canPauseGame = false;
    }

    /// <summary>
    /// Activates or deactivates the whole GameObject. While inactive, Update and the repeating
    /// UpdateUI stop running.
    /// </summary>
    private void ToggleHierarchy(bool val)
    {
        gameObject.SetActive(val);
    }
            
    /// <summary>
    /// Builds minutes:seconds:milliseconds with zero padding, so 1 min 5 s 7 ms becomes
    /// "01:05:007". That is nine characters, exactly the builder's maximum capacity; Minute and
    /// Second never exceed 59, so the width holds.
    /// </summary>
    private string GetFormatedRaceTime(DateTime time)
    {
        StringBuilder str = new StringBuilder(9, 9);
        char ch = '0';
        
        //Minute
        if (time.Minute < 10)
        {
            str.Append(ch);
        }
        str.Append(time.Minute);

        str.Append(":");

        //Second
        if (time.Second < 10)
        {
            str.Append(ch);
        }
        str.Append(time.Second);

        str.Append(":");

        //Millisecond
        if (time.Millisecond < 100)
        {
            str.Append(ch);
        }
        if (time.Millisecond < 10)
        {
            str.Append(ch);
        }
        str.Append(time.Millisecond);
        return str.ToString();
    }

    /// <summary>
    /// Driven by InvokeRepeating from StartUpdate, it writes labels and controllers directly
    /// instead of FSM variables. It does no null checks, so GameHudView, its view model, the track
    /// controller and the player track vehicle must already exist.
    /// </summary>
    private void UpdateUI()
    {
        positionLabel.text = GameHudView.viewModel.TrackController.PlayerTrackVehicle.RacePosition.ToString();
        positionCardinalLabel.text = this.ConvertIntToCardinal(GameHudView.viewModel.TrackController.PlayerTrackVehicle.RacePosition);
        currentLapLabel.text = (GameHudView.viewModel.TrackController.PlayerTrackVehicle.LapCount).ToString();

        if (GameHudView.viewModel.TrackController.TrackInfo != null)
        {
            maxLapLabel.text = GameHudView.viewModel.TrackController.TrackInfo.TotalLaps.ToString();
        }

        if (GameHudView.viewModel.IsSpeedEvent)
        {
            timerLabel.text = GetFormatedRaceTime(GameHudView.viewModel.TrackController.RaceTime);
        }
        else if (GameHudView.viewModel.IsTimeAttackEvent || GameHudView.viewModel.TrackController.TrackInfo.EventType == TrackEventType.Tutorial && GameHudView.viewModel.TrackInfo.TutorialStage == TutorialStageType.Boost)
        {
            timerLabel.text = GameHudView.viewModel.TrackController.CountdownTime.ConvertToShortStopWatchString();
        }
        // Same absolute, rounded, two-digit score formatting as UpdateVariables, written to the
        // score label.
        if (GameHudView.viewModel.IsScoreBasedEvent)
        {
            stringBuilder.Length = 0;
            float visibleScore = GameHudView.viewModel.TricksController.PlayerTrickAction.TotalStuntScore;
            stringBuilder.AppendFormat(stringFormat, Convert.ToInt32(Mathf.Clamp(Mathf.Abs(visibleScore), Int32.MinValue, Int32.MaxValue)));
            scoreLabel.text = stringBuilder.ToString();
        }

        boostBarController.UpdateBoostBar(GameHudView.TrackController.PlayerVehicle.TurboTimerPercentage);

        // STYLE CUP SCORE
        if (GameHudView.viewModel.TrackController.TrackInfo.EventType == TrackEventType.StyleCup)
        {
            StyleCupPositionsFSM.enabled = true;

            if(GameHudView.viewModel.TrackController.TrackVehiclesCache.Count == 2)
            {
                StyleCupPositionsFSM.SendEvent("OneOponent");
            }
            else if(GameHudView.viewModel.TrackController.TrackVehiclesCache.Count == 1)
            {
                StyleCupPositionsFSM.SendEvent("NoOponents");
            }
            else if(GameHudView.viewModel.TrackController.TrackVehiclesCache.Count >= 3)
            {
                StyleCupPositionsFSM.SendEvent("TwoOrMoreOponents");
            }

            if (GameHudView.viewModel.TrackController.PlayerTrackVehicle.RacePosition == 1)
            {
                playerScoreRelativePosition = 1;

                if (playerScoreRelativePosition != playerScoreRelativePositionTemp)
                {
                    playerScoreRelativePositionTemp = playerScoreRelativePosition;
                    StyleCupPositionsFSM.SendEvent("AnimateBefore");
                }

                for (int i = 0; i < GameHudView.viewModel.TrackController.TrackVehiclesCache.Count; i++)
                {
                    TrackVehicle item = GameHudView.viewModel.TrackController.GetVehicleByID(GameHudView.viewModel.TrackController.TrackVehiclesCache[i].Vehicle.GetInstanceID());

                    if (item != null && item.RacePosition == 1)
                    {
                        SetCharacterDataForStyleCupBefore(item);
                    }
                    else if(item != null && item.RacePosition == (GameHudView.viewModel.TrackController.PlayerTrackVehicle.RacePosition + 1))
                    {
                        if(!item.Vehicle.IsPlayer)
                        {
                            SetCharacterDataForStyleCupMiddle(item);
                        }
                    }
                    else if (item != null && item.RacePosition == (GameHudView.viewModel.TrackController.PlayerTrackVehicle.RacePosition + 2))
                    {
                        if(!item.Vehicle.IsPlayer)
                        {
                            SetCharacterDataForStyleCupAfter(item);
                        }
                    }
                }
            }
            else if(GameHudView.viewModel.TrackController.PlayerTrackVehicle.RacePosition == GameHudView.viewModel.TrackController.TrackVehiclesCache.Count)
            {
                playerScoreRelativePosition = 3;

                if (playerScoreRelativePosition != playerScoreRelativePositionTemp)
                {
                    playerScoreRelativePositionTemp = playerScoreRelativePosition;
                    StyleCupPositionsFSM.SendEvent("AnimateAfter");
                }
                for (int i = 0; i < GameHudView.viewModel.TrackController.TrackVehiclesCache.Count; i++)
                {
                    TrackVehicle item = GameHudView.viewModel.TrackController.GetVehicleByID(GameHudView.viewModel.TrackController.TrackVehiclesCache[i].Vehicle.GetInstanceID());
                    
                    if (item != null && item.RacePosition == GameHudView.viewModel.TrackController.TrackVehiclesCache.Count)
                    {
                        SetCharacterDataForStyleCupAfter(item);
                    }
                    else if (item != null && item.RacePosition == (GameHudView.viewModel.TrackController.PlayerTrackVehicle.RacePosition - 2))
                    {
                        if(!item.Vehicle.IsPlayer)
                        {
                            SetCharacterDataForStyleCupBefore(item);
                        }
                    }
                    else if (item != null && item.RacePosition == (GameHudView.viewModel.TrackController.PlayerTrackVehicle.RacePosition - 1))
                    {
                        if(!item.Vehicle.IsPlayer)
                        {
                            SetCharacterDataForStyleCupMiddle(item);
                        }
                    }
                }
            }
            else
            {
                playerScoreRelativePosition = 2;

                if (playerScoreRelativePosition != playerScoreRelativePositionTemp)
                {
                    playerScoreRelativePositionTemp = playerScoreRelativePosition;
                    StyleCupPositionsFSM.SendEvent("AnimateMiddle");
                }

                for (int i = 0; i < GameHudView.viewModel.TrackController.TrackVehiclesCache.Count; i++)
                {
                    TrackVehicle item = GameHudView.viewModel.TrackController.GetVehicleByID(GameHudView.viewModel.TrackController.TrackVehiclesCache[i].Vehicle.GetInstanceID());
                    
                    if (item.Vehicle.IsPlayer)
                    {
                        SetCharacterDataForStyleCupMiddle(item);
                    }
                    else if (item != null && item.RacePosition == (GameHudView.viewModel.TrackController.PlayerTrackVehicle.RacePosition - 1))
                    {
                       SetCharacterDataForStyleCupBefore(item);
                    }
                    else if (item != null && item.RacePosition == (GameHudView.viewModel.TrackController.PlayerTrackVehicle.RacePosition + 1))
                    {
                        SetCharacterDataForStyleCupAfter(item);
                    }
                }
            }
            
            StyleCupPositionsFSM.SendEvent("UpdatePositions");
        }

        // Runs at the end of every UI tick, after the Style Cup slots.
        UpdateConsumable();
    }

    /// <summary>
    /// When the button can be pressed, charges are set from the view model and the selected type is
    /// passed minus one, so type 1 enables entry 0. Otherwise the consumable is disabled.
    /// </summary>
    private void UpdateConsumable()
    {
        if(GameHudView.viewModel.CanPressConsumablePowerupButton)
        {
            consumableController.Charges = GameHudView.viewModel.ConsumablePowerupQuantity;
            consumableController.EnableConsumable(GameHudView.viewModel.SelectedConsumableType - 1);
        }
        else 
        {
            consumableController.DisableConsumable();
        }
    }

    /// <summary>
    /// Cancelling first keeps repeated calls from stacking several 0.1 s repeats. The string must
    /// match the UpdateUI method name exactly, or nothing is scheduled.
    /// </summary>
    public void StartUpdate()
    {
        CancelInvoke("UpdateUI");
        InvokeRepeating("UpdateUI", 0.1f, 0.1f);
    }

    /// <summary>
    /// Cancels every pending UpdateUI invocation on this component.
    /// </summary>
    public void StopUpdate()
    {
        CancelInvoke("UpdateUI");
    }

    /// <summary>
    /// Enables this component, and with it Escape handling in Update, only while the softkey state
    /// is Race. Any other state disables it.
    /// </summary>
    private void OnBackStateChange(AndroidSoftkeyController.UIState state)
    {
        enabled = state == AndroidSoftkeyController.UIState.Race;
    }

    /// <summary>
    /// Escape is checked only while this component is enabled, which is why the Race state matters
    /// here.
    /// </summary>
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Pausing needs an active, enabled main FSM and loaded track info. In a tutorial it
            // also needs TutorialDemoIntegration to exist and not be showing an instruction.
            if (mainFSM != null && mainFSM.isActiveAndEnabled)
            {
                if (GameHudView != null && GameHudView.TrackController != null && GameHudView.TrackController.TrackInfo != null)
                {
                    if (GameHudView.TrackController.TrackInfo.EventType != TrackEventType.Tutorial || (GameHudView.TrackController.TrackInfo.EventType == TrackEventType.Tutorial && TutorialDemoIntegration.Instance != null && !TutorialDemoIntegration.Instance.ShowingInstruction))
                    {
                        Pause();
                    }
                }
            }
        }
    }
}
