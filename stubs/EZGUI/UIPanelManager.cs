// Stand-in for EZ GUI's UIPanelManager: shows one of its panels at a time. Bringing in a panel
// dismisses the current one; Dismiss hides the current one and leaves none current. Panels are
// numbered in the order they stand under the manager.
using UnityEngine;

public class UIPanelManager : MonoBehaviour
{
    UIPanel currentPanel;

    public UIPanel CurrentPanel
    {
        get { return currentPanel; }
    }

    public void BringIn(UIPanel panel)
    {
        if (currentPanel != null && currentPanel != panel)
        {
            currentPanel.Dismiss();
        }
        currentPanel = panel;
        if (panel != null)
        {
            panel.BringIn();
        }
    }

    public void BringIn(int index)
    {
        UIPanel[] panels = GetComponentsInChildren<UIPanel>(true);
        if (index >= 0 && index < panels.Length)
        {
            BringIn(panels[index]);
        }
    }

    public void Dismiss()
    {
        if (currentPanel != null)
        {
            currentPanel.Dismiss();
        }
        currentPanel = null;
    }
}
