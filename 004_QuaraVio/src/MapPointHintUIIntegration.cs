/*
 * Shows a map-point hint through its FSM and closes it with Escape. Start disables both the FSM
 * and this component. ShowMapPointHintUI sets the softkey state to MapHint and enables the FSM,
 * and Update runs only while that state holds. Dismiss sends the hide event and reverts the
 * softkey state.
 */
using UnityEngine;
using QuaraVio.Core;

public class MapPointHintUIIntegration : MonoBehaviour
{
    public PlayMakerFSM mainFSM;

    private static MapPointHintUIIntegration instance;

    public static MapPointHintUIIntegration Instance
    {
        get
        {
            return instance;
        }
    }

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        mainFSM.enabled = false;
        // Update stays off until the state becomes MapHint, so Escape is ignored before the hint
        // opens.
        this.enabled = false;
        AndroidSoftkeyController.onStateChange += OnBackStateChange;
    }

    void OnDestroy()
    {
        AndroidSoftkeyController.onStateChange -= OnBackStateChange;
        instance = null;
    }

    public void ShowMapPointHintUI()
    {
        AndroidSoftkeyController.State = AndroidSoftkeyController.UIState.MapHint;
        mainFSM.enabled = true;
        mainFSM.SendEvent("ShowMapPointHintUI");
    }

    void Dismiss()
    {
        if (mainFSM != null)
        {
            mainFSM.SendEvent("HideMapPointHintUI");
        }

        AndroidSoftkeyController.RevertState();
    }

    void OnBackStateChange(AndroidSoftkeyController.UIState state) {
        this.enabled = state == AndroidSoftkeyController.UIState.MapHint;
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Dismiss();
        }
    }
}
