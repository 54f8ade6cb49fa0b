using UnityEngine;
using System.Collections.Generic;
using QuaraVio.Core;
using QuaraVio.ObmeZaWTCore;
using QuaraVio.NitroChimpWTCore.Events;
using QuaraVio.NitroChimpWTCore;

/// <summary>
/// Handles dialog sequence in the game
/// </summary>
public class DialogSystem : BaseBehaviour {
  /// <summary>
  /// Dialog sequence definition in the prefab
  /// </summary>
  public DialogSequence dialogDefinition;
  public bool fullscreen = false;

  /// <summary>
  /// If true in this mode the dialog will start automatically instead of waiting for any event trigger
  /// </summary>
	public bool testMode;
  /// <summary>
  /// Cache of dialog lines in the current dialog
  /// </summary>
	private List<DialogSequence.DialogLine> dialogLines;
  /// <summary>
  /// Cache of current dialog line
  /// </summary>
	private DialogSequence.DialogLine currentLine;
  /// <summary>
  /// Index of current dialog line
  /// </summary>
	private int currentDialogLineIndex = 0;
  /// <summary>
  /// Dialog camera field of view
  /// </summary>
	[Range(1, 179)]
	public float dialogCamerasFieldOfView = 60;
  /// <summary>
  /// Returns current dialog line
  /// </summary>
  public DialogSequence.DialogLine CurrentLine
  {
    get { return currentLine; }
  }

  /// <summary>
  /// Returns current actor portrait texture
  /// </summary>
  public Texture CurrentActorTexture
  {
    get { return dialogDefinition.CurrentActorTexture; }
  }
  /// <summary>
  /// Characters
  /// </summary>
	public DialogSequence.DialogCharacter[] InstancedCharacters
	{
    get { return dialogDefinition.InstancedCharacters; }
  }

  /// <summary>
  /// Registers this instance as singleton
  /// </summary>
  void Awake () {
    //We need to use RegisterSingleton as it is a non staic instance of the class
    Quavarel.RegisterSingleton<DialogSystem>(this);
  }

  void OnDestroy()
  {
    Quavarel.UnregisterSingleton<DialogSystem>();
  }
  /// <summary>
  /// Loads a dialog sequence prefab with definition
  /// </summary>
  /// <param name="definitionPrefab"></param>
  /// <param name="enableTestMode"></param>
  public void LoadDialog(DialogSequence definitionPrefab, bool enableTestMode = false)
  {
    testMode = enableTestMode;
    // The clone, not the prefab, becomes the active definition, so the prefab asset is never
    // modified and CleanUp acts on this scene copy only.
    GameObject clonedDefinition = (GameObject)GameObject.Instantiate(definitionPrefab.gameObject);
    var cloneDefinitionScript = clonedDefinition.GetComponent<DialogSequence>();
    cloneDefinitionScript.CameraFieldOfView = dialogCamerasFieldOfView;
    cloneDefinitionScript.MyTransform.parent = MyTransform;
    //Asign current dialog definition
    if (cloneDefinitionScript != null)
    {
      dialogDefinition = cloneDefinitionScript;
    }

    currentDialogLineIndex = 0;
    // The index is reset before the sequence is loaded so a reused system always starts from the
    // first line of the new dialog.
    cloneDefinitionScript.LoadDialogSequence(false);
    // Lines are cached here and AdvanceDialog bounds the index by this list's count.
    dialogLines = cloneDefinitionScript.DialogLines;
  }

  /// <summary>
  /// Returns index of actor by name
  /// </summary>
  /// <param name="actorName"></param>
  /// <returns></returns>
  private int GetIndexOfActor(string actorName)
  {
    int index = -1;
    // The loop does not break, so when two actors share a name the last match wins.
    for (int i = 0; i < dialogDefinition.actors.Length; i++)
    {
      if (dialogDefinition.actors[i].name == actorName)
      {
        index = i;
      }
    }

    // An unknown name falls back to the first actor instead of returning -1, so callers can index
    // the actors array directly.
    if (index < 0)
    {
      Quavarel.Log("Actor name not in definition defaulting to index 0");
      index = 0;
    }

    return index;
  }
  /// <summary>
  /// Starts dialog  sequence 
  /// </summary>
  public void StartDialog()
  {
    if (dialogDefinition.startOnSequenceLoaded)
    {
      currentLine = dialogDefinition.UpdateDialog(currentDialogLineIndex);
      Quavarel.EventAggregator.GetEvent<CharacterDialogStart>().Publish();
    }
    else
    {
      //If we need some external event to start sequnce
      Quavarel.EventAggregator.GetEvent<EventUnlockSequenceComplete>().Subscribe(OnEventUnlockSequenceComplete);
    }

    // Test mode shows the first line immediately even if the sequence waits for an unlock event;
    // with startOnSequenceLoaded also true, the first line is shown and CharacterDialogStart is
    // published twice.
    if (testMode)
    {
      currentLine = dialogDefinition.UpdateDialog(currentDialogLineIndex);
      Quavarel.EventAggregator.GetEvent<CharacterDialogStart>().Publish();
    }
  }
  /// <summary>
  /// Advances with dialog, if end of dialog is reached, we destroy current dialog instance
  /// </summary>
	public void AdvanceDialog()
	{
		// The index is incremented before the bounds check, so the last line is followed by the
		// end branch, not by an out of range read.
		currentDialogLineIndex++;
		if (currentDialogLineIndex < dialogLines.Count)
		{
			currentLine = dialogDefinition.UpdateDialog(currentDialogLineIndex);
			Quavarel.EventAggregator.GetEvent<CharacterDialogAdvance>().Publish();
		}
		else
		{
			Quavarel.Log("End of dialog");

			// DontRequireReceiver lets a definition with no DialogEnd handler end silently instead
			// of logging an error.
			dialogDefinition.gameObject.SendMessage("DialogEnd", SendMessageOptions.DontRequireReceiver);

			if (dialogDefinition.AutoDestroy)
			{
				// After CleanCurrentDialog the definition is null, so CurrentActorTexture and
				// InstancedCharacters throw until another dialog is loaded.
				CleanCurrentDialog();
			}

			// The index is reset so a definition kept alive (AutoDestroy off) restarts from its
			// first line when started again.
			currentDialogLineIndex = 0;

      // The end event is published last so listeners see the dialog already cleaned and reset.
      Quavarel.EventAggregator.GetEvent<CharacterDialogEnd>().Publish();
		}
	}

  /// <summary>
  /// On event unlock sequence launches the dialog
  /// </summary>
  private void OnEventUnlockSequenceComplete()
  {
    //Stop listening to this event
    Quavarel.EventAggregator.GetEvent<EventUnlockSequenceComplete>().Unsubscribe(OnEventUnlockSequenceComplete);
    //Get the line with index 0
    currentLine = dialogDefinition.UpdateDialog(currentDialogLineIndex);
    Quavarel.EventAggregator.GetEvent<CharacterDialogStart>().Publish();
  }

  /// <summary>
  /// Clean current dialog
  /// </summary>
	private void CleanCurrentDialog()
	{
		//Delete dialog instance
		if (dialogDefinition != null)
		{
			dialogDefinition.CleanUp();
			dialogDefinition = null;
		}
	}
}
