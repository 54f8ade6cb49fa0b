/*
 * Tracks which screen the game UI is on in one static state value and turns the hardware back key,
 * read as Escape, into navigation. Setting State records the prior value and notifies any
 * onStateChange listener, and RevertState steps back one level. On the map, back opens a quit
 * confirmation dialog. While that dialog is up, back restores the earlier state and hides it. In
 * every other state the key does nothing.
 */
using QuaraVio.Contracts.UI;
using QuaraVio.Core;
using UnityEngine;

public class AndroidSoftkeyController : MonoBehaviour
{
    public delegate void OnStateChange(UIState state);
    public static OnStateChange onStateChange;

    public enum UIState
    {
        Map = 0,
        BikeUpgrade = 1,
        BikeStore = 2,
        CharacterStore = 3,
        StandardDialog = 4,
        DailyDialog = 5,
        Settings = 6,
        SuperRaces = 7,
        Achievements = 8,
        Facebook = 9,
        Consumables = 11,
        IAP = 12,
        RacePause = 13,
        RaceGoToMap = 14,
        RaceSettings = 15,
        Results = 16,
        EventSelect = 17,
        EventSelectCups = 18,
        UnlockEvent = 19,
        EventBlocked = 20,
        Race = 21,
        TutorialPause = 22,
        RacePauseExit = 23,
        SuperRacesEvent = 24,
        MapHint = 25,
        PromoHub = 26,
        Snapshot = 27,
        SnapShotShare = 28,
        LevelUp = 29,
        UnlockedItems = 30,
        BundlePreview = 31,
        DailyReward = 32,
        /// <summary>
        /// Frontend and PauseMenu are aliases with the same underlying values as Map and RacePause,
        /// so they compare equal to them.
        /// </summary>
        Frontend = Map,
        PauseMenu = RacePause
    }

    /// <summary>
    /// Static, so every instance shares one state, and it outlives any single controller.
    /// </summary>
    private static UIState state;

  	/// <summary>
  	/// Only one step of history is kept: calling RevertState twice swaps between the last two
  	/// states rather than walking further back.
  	/// </summary>
  	private static UIState previousState;

    private IDialogBox dialogBox;
    
    public static UIState State
    {
        get
        {
            return state;
        }
        set
        {
            // The outgoing value is captured first. Assigning the current value again still
            // overwrites previousState and still fires the event.
            previousState = state;
            state = value;
            if (onStateChange != null)
            {
                onStateChange(state);
            }
        }
    }

    public IDialogBox DialogBox
    {
        get
        {
            // Resolution is tried only while nothing is cached. A resolved box that is already
            // disposed is dropped, so this returns null and the next access tries again.
            if(dialogBox == null && Quavarel.CanResolve<IDialogBox>())
            {
                dialogBox = Quavarel.Resolve<IDialogBox>();
                
                if(dialogBox != null && dialogBox.IsDisposed)
                {
                    dialogBox = null;
                }
            }
            
            return dialogBox;
        }
    }


    public static void RevertState()
    {
        State = previousState;
    }

    private void Start()
    {
        // Each new instance resets the shared state to Map and fires onStateChange.
        State = AndroidSoftkeyController.UIState.Map;
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            ExecuteBack();
        }
    }
    
    private void OnDestroy()
    {
        dialogBox = null;
    }
    
    private void ExecuteBack()
    {
        switch (state)
        {
        case UIState.Map:
            // The state changes before the dialog is shown, so a second back press takes the
            // StandardDialog branch below instead of opening another dialog.
            AndroidSoftkeyController.State = UIState.StandardDialog;
            if(DialogBox != null)
                DialogBox.ShowDialog("QUIT", "Are you sure you want to quit?", "Yes", "No", true, delegate(bool result) {
                    if(result)
                    {
                        Application.Quit();
                    }
            
                });
            break;
        case UIState.StandardDialog:
            // Returns to the state saved when the dialog opened, normally Map; the dialog's result
            // callback is not run on this path.
            AndroidSoftkeyController.State = previousState;
            if(DialogBox != null)
                DialogBox.HideDialog();
            break;
        default:
            break;
        }
    }

}
