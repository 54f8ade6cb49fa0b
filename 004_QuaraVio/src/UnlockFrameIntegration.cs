/*
 * Copies unlock requirements from an unlock view into PlayMaker FSM variables, then drives the
 * FSMs with named events. Start caches the variable handles from mainFSM, disables the component
 * and subscribes to softkey state changes, so Start must run, with mainFSM set, before Refresh can
 * write values. BringIn sets the softkey state to UnlockEvent, enables both FSMs, sends BringIn
 * and then runs Refresh. Refresh pushes the view model flags and the selected map point's costs
 * into the FSM, then sends Refresh. The component stays enabled only while the softkey state is
 * UnlockEvent, so only then can Escape call Dismiss, which restores the earlier softkey state.
 */
using UnityEngine;
using QuaraVio.Core;
using QuaraVio.NitroChimpWTCore;

public class UnlockFrameIntegration : MonoBehaviour
{
	/// <summary>
	/// These names must match variables declared in mainFSM, because Start looks each one up by
	/// name.
	/// </summary>
	private const string ENOUGH_LEVEL_VAR = "enoughLevel";
	private const string ENOUGH_CUPS_VAR = "enoughCups";
	private const string REQUIRED_CUPS_VAR = "requiredCups";
	private const string REQUIRED_COINS_VAR = "requiredCoins";
	private const string REQUIRED_LEVEL_VAR = "requiredLevel";
    private const string CAN_BUY_UNLOCK_VAR_NAME = "CanPurchase";

	public PlayMakerFSM mainFSM;
	public PlayMakerFSM unlockFSM;

	public QuaraVio.NitroChimpWT.UI.UnlockEventView unlockEventView;

    public RectTransform unlockRequirementsParent;
    /// <summary>
    /// Horizontal anchored position of the requirements panel; the two Set*UnlockState methods
    /// change only x and keep y.
    /// </summary>
    public float canBuyUnlockOffset= -48;
    public float cannotBuyUnlockOffset;

	private HutongGames.PlayMaker.FsmBool enoughLevel;
	private HutongGames.PlayMaker.FsmBool enoughCups;
    private HutongGames.PlayMaker.FsmBool canBuyUnlock;
	private HutongGames.PlayMaker.FsmString requiredCups;
	private HutongGames.PlayMaker.FsmString requiredCoins;
	private HutongGames.PlayMaker.FsmString requiredLevel;

    private FingerGestureController fingerGestureController;

    public FingerGestureController FingerGestureController
    {
        get
        {
            // The controller is resolved once and cached; while it cannot be resolved, null is
            // returned and the lookup is tried again on the next access.
            if (this.fingerGestureController == null && Quavarel.CanResolve<FingerGestureController>())
            {
                this.fingerGestureController = Quavarel.Resolve<FingerGestureController>();
            }
            return this.fingerGestureController;
        }
    }


    public void BringIn()
	{

        AndroidSoftkeyController.State = AndroidSoftkeyController.UIState.UnlockEvent;

		mainFSM.enabled = true;
		unlockFSM.enabled = true;
		mainFSM.SendEvent("BringIn");

        if(this.FingerGestureController != null)
        {
        }

        // Refresh runs after BringIn so the FSM receives current requirement values.
        Refresh();
	}

	public void Dismiss()
	{
        AndroidSoftkeyController.RevertState();
        mainFSM.SendEvent("Dismiss");

        if (this.FingerGestureController != null)
        {
        }
	}

	[ContextMenu("Refresh")]
	public void Refresh()
	{
		UpdateVariables();
		mainFSM.SendEvent("Refresh");

    
    }

	private void UpdateVariables()
	{
		// Without a view or view model nothing is written, and the FSM keeps its previous values.
		if(unlockEventView != null && unlockEventView.ViewModel != null)
		{
            enoughLevel.Value = unlockEventView.ViewModel.EnoughLevel;
            enoughCups.Value = unlockEventView.ViewModel.EnoughCups;

			// Counts are passed as text because the FSM variables are FsmString.
			requiredCups.Value = unlockEventView.SelectedMapPoint.CupsToUnlockPoint.ToString();
			requiredCoins.Value = unlockEventView.SelectedMapPoint.CoinsToUnlock.ToString();
			requiredLevel.Value = unlockEventView.SelectedMapPoint.LevelToUnlock.ToString();

            bool mapPointsAreFree = false;
            // With the debug option on, purchase is allowed and the coin cost is shown as "0".
            if (SROptions.Current != null)
            {
                mapPointsAreFree = SROptions.Current.MakeMapAllMapPointsPurchaseable;
            }

            if (mapPointsAreFree)
            {
                this.canBuyUnlock.Value = true;
                this.requiredCoins.Value = "0";
            }
            else
            {
                this.canBuyUnlock.Value = unlockEventView.SelectedMapPoint.PurchaseToUnlockEnabled;
                this.canBuyUnlock.Value = false;
            }
           
            
		}	
	}

	void Start()
	{
		if(mainFSM != null)
		{
			enoughLevel  = mainFSM.FsmVariables.GetFsmBool(ENOUGH_LEVEL_VAR);
            enoughCups   = mainFSM.FsmVariables.GetFsmBool(ENOUGH_CUPS_VAR);
			
            requiredCups   		= mainFSM.FsmVariables.GetFsmString(REQUIRED_CUPS_VAR);
            requiredCoins   	= mainFSM.FsmVariables.GetFsmString(REQUIRED_COINS_VAR);
            requiredLevel   	= mainFSM.FsmVariables.GetFsmString(REQUIRED_LEVEL_VAR);

            this.canBuyUnlock = mainFSM.FsmVariables.GetFsmBool(CAN_BUY_UNLOCK_VAR_NAME);
		}

        // The component stays disabled until the softkey state becomes UnlockEvent, so Update
        // ignores Escape while the screen is hidden.
        base.enabled = false;
    
        // The handler is attached through the type, so it is removed again in OnDestroy.
        AndroidSoftkeyController.onStateChange += OnBackStateChange;
    }

    private void OnDestroy()
    {
        AndroidSoftkeyController.onStateChange -= OnBackStateChange;
    }

    public void SetCanBuyUnlockState()
    {
        // With the default offset of -48, the panel moves to x = -48 and keeps its current y.
        this.unlockRequirementsParent.anchoredPosition = new Vector2(this.canBuyUnlockOffset, this.unlockRequirementsParent.anchoredPosition.y);
    }

    public void SetCannotBuyUnlockState()
    {
        this.unlockRequirementsParent.anchoredPosition = new Vector2(this.cannotBuyUnlockOffset, this.unlockRequirementsParent.anchoredPosition.y);
    }

    public void LoadIAPStore()
    {
        // This can be called without BringIn; unlockFSM is enabled here before it receives
        // BuyCurrency.
        this.unlockFSM.enabled = true;
        this.unlockFSM.SendEvent("BuyCurrency");
    }

    private void OnBackStateChange(AndroidSoftkeyController.UIState state)
    {
        enabled = state == AndroidSoftkeyController.UIState.UnlockEvent;
    }

    private void Update()
    {
        // Unity reports the Android back key as KeyCode.Escape.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Dismiss();
        }
    }

}
