using UnityEngine;

/// <summary>
/// This is the main view behavior for the Bike Upgrade screen
/// This is responsible for presenting / dismissing the UI Panels of the screen
/// </summary>
public class BikeUpgradeView : QuaraVio.Core.BaseBehaviour 
{
    public BikeUpgradeIntegration uiIntegration;

    /// <summary>
    /// The UI root.
    /// </summary>
    public GameObject uiRoot;

    /// <summary>
    /// The upgrade stat panel
    /// </summary>
    public UIPanel upgradeStatsPanel;

    /// <summary>
    /// The NPC image panel
    /// </summary>
    public UIPanel characterImagePanel;

    /// <summary>
    /// The bottom tool bar.
    /// </summary>
    public UIPanel bottomToolbar;

	private void Start () 
    {   
	}

    /// <summary>
    /// Brings the UI in for the upgrade screen
    /// </summary>
    public void BringIn()
    {
        // Each part is optional, and a missing one is skipped. Only the integration UI is shown
        // here and never hidden in Dismiss.
        if (uiIntegration)
        {
            uiIntegration.ShowUI();
        }

        if (upgradeStatsPanel)
        {
            upgradeStatsPanel.BringIn();
        }

        if (characterImagePanel)
        {
            characterImagePanel.BringIn();
        }

        if (bottomToolbar)
        {
            bottomToolbar.BringIn();
        }
    }

    /// <summary>
    /// Dismisses the UI for the upgrade screen.
    /// </summary>
    public void Dismiss()
    {
        if (upgradeStatsPanel)
        {
            upgradeStatsPanel.Dismiss();
        }

        if (characterImagePanel)
        {
            characterImagePanel.Dismiss();
        }

        if (bottomToolbar)
        {
            bottomToolbar.Dismiss();
        }
    }
}
