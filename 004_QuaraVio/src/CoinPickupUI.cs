/*
 * Shows a coin-count panel when the player picks up coins. Start subscribes OnCoinPickedUp to the
 * aggregator's CoinPickupEvent, and OnDestroy removes that subscription. Pickups flagged as the
 * player's write the awarded amount to the label and call Show, which brings the panel in and
 * schedules Hide after timeToDismiss seconds.
 */
using UnityEngine;
using TMPro;
using QuaraVio.NitroChimpWT.UI;
using QuaraVio.Core;
using QuaraVio.NitroChimpWTCore;
using QuaraVio.NitroChimpWTCore.Events;

public class CoinPickUpUI : MonoBehaviour
{
    public UIPanel coinsPanel;
    public TextMeshProUGUI pickedUpCoinsLabel;

    /// <summary>
    /// Gates Show, so a pickup while the panel is up updates the label but neither brings the panel
    /// in again nor restarts the dismiss timer; Hide clears it.
    /// </summary>
    private bool uiShown = false;

    public float timeToDismiss = 1f;

    // Use this for initialization
    void Start()
    {
        QuaraVio.Core.Quavarel.EventAggregator.GetEvent<QuaraVio.NitroChimpWTCore.CoinPickupEvent>().Subscribe(this.OnCoinPickedUp);
    }

    void OnDestroy()
    {
        QuaraVio.Core.Quavarel.EventAggregator.GetEvent<QuaraVio.NitroChimpWTCore.CoinPickupEvent>().Unsubscribe(this.OnCoinPickedUp);
    }

    private void OnCoinPickedUp(CoinPickupEventArguments args)
    {
        if (args.IsPlayer)
        {
            this.pickedUpCoinsLabel.text = args.CoinsAwarded.ToString();
            this.Show(timeToDismiss);
        }
    }

    public void Show(float timeToAutoDismiss)
    {
        if (!this.uiShown)
        {
            this.uiShown = true;
            this.coinsPanel.BringIn();

            if (timeToAutoDismiss > 0)
            {
                // Invoke looks Hide up by its string name, so renaming Hide stops the
                // auto-dismiss. A value of zero or less leaves the panel up until Hide is called.
                Invoke("Hide", timeToAutoDismiss);
            }
        }
    }


    public void Hide()
    {
        this.uiShown = false;
        this.coinsPanel.Dismiss();
    }
}
