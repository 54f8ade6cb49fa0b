using QuaraVio.NitroChimpWT.UI.Store.ViewModels;
using UnityEngine;

/// <summary>
/// This class is used for handling a debug version of the game in storyboard.
/// </summary>
public class TestDebugEnable : MonoBehaviour 
{
    #region Fields
    [SerializeField]
    private StoreViewModel viewModel;

	#endregion

	#region Public Methods
	void Start () 
	{
        // Stays hidden when no view model is assigned.
        var showObjects = false;

        if (viewModel != null)
        {
            showObjects = viewModel.IsDebugEnabled;
        }

        // Deactivates this object itself, so it turns off and never runs again until something
        // else reactivates it.
        this.gameObject.SetActive(showObjects);
    }
	#endregion

}
