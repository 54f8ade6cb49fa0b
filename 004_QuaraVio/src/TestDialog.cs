using UnityEngine;
using System.Collections;
using QuaraVio.Core;

/// <summary>
/// Use this class to test dialog behaviour and performance outside of the game structure
/// </summary>
public class TestDialog : MonoBehaviour {

	/// <summary>
	/// Dialog sequence to test
	/// </summary>
	public DialogSequence dialogToTest;
	/// <summary>
	/// If true, will enable test mode
	/// </summary>
	public bool enableTestMode;

  /// <summary>
  /// Cache of dialog system instance
  /// </summary>
	private DialogSystem dialogSystem;

  /// <summary>
  /// Returns cache of dialog system
  /// </summary>
  public DialogSystem DialogSystem
  {
    get
    {
      if (dialogSystem == null && Quavarel.CanResolve<DialogSystem>())
      {
        dialogSystem = Quavarel.Resolve<DialogSystem>();
      }
      return dialogSystem;
    }
  }

	/// <summary>
	/// Init dialog tester
	/// </summary>
	/// <returns></returns>
	IEnumerator Start () {
    // The waits let singletons register in Awake and subscribers attach in Start before the dialog
    // is loaded.
    Quavarel.Log("Initializing dialog tester");
		yield return null;
		yield return new WaitForSeconds(1f);
		LoadDialog ();
	}

  /// <summary>
  /// Loads a dialog sequence 
  /// </summary>
	[ContextMenu("Load dialog")]
	private void LoadDialog()
	{
		if (dialogToTest != null)
		{
			// Throws if no DialogSystem singleton can be resolved, since the property then returns
			// null.
			DialogSystem.LoadDialog(dialogToTest, enableTestMode);
		}
	}
}
