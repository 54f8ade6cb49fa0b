/*
 * Shows a debug GUI button and fetches an EventViewModel from the Quavarel container on demand.
 */
using UnityEngine;

using QuaraVio.Core;
using QuaraVio.NitroChimpWTCore.Events;
using QuaraVio.NitroChimpWT;
using QuaraVio.NitroChimpWTCore.Controllers;

public class TestButtonEvent : MonoBehaviour {

    [SerializeField]
    RaceEventAsset raceEvent;

    EventViewModel viewModel;

    public EventViewModel ViewModel
    {
        get
        {
            // The model is resolved again whenever the cached one is missing or disposed. A
            // freshly resolved model that is already disposed is dropped, so callers get null
            // rather than a disposed instance.
            if (viewModel == null || (viewModel != null && viewModel.IsDisposed))
        {
            if (Quavarel.CanResolve<EventViewModel>())
            {
                viewModel = Quavarel.Resolve<EventViewModel>();
                if (viewModel != null && viewModel.IsDisposed)
                    viewModel = null;
            }
            else
            {
                viewModel = null;
            }
        }
        return viewModel;
        }
    }

	void OnGUI () {
        if (GUILayout.Button(" daaaaleee "))
        {
            if (ViewModel != null)
            {
            }
        }
    }
}
