using UnityEngine;

/// <summary>
/// Surprise reward integration.
/// </summary>
public class SurpriseRewardIntegration : MonoBehaviour 
{
	
	#region Public Properties

	/// <summary>
	/// The reward container game object.
	/// </summary>
	public Transform surpriseBox;
	
	/// <summary>
	/// The reward container start position.
	/// </summary>
	public Transform startPositionBox;

    /// <summary>
	/// The reward container end position.
	/// </summary>
	public Transform endPositionBox;


	/// <summary>
	/// The reward container drop box time in seconds.
	/// </summary>
	public float dropBoxTime;
	
	#endregion

	#region Unity Methods

	void Start()
	{
	  // surpriseBox and startPositionBox must be assigned in the inspector, or Start throws.
	  iTween.Init(surpriseBox.gameObject);
	  Init();
	}

	public void Init()
	{
	  surpriseBox.position = startPositionBox.position;
	}

  
	[ContextMenu("DropBox")]
    public void DropBox()
    {
      // Ignoring time scale lets the drop play while the game is paused; positions are in world
      // space.
      iTween.MoveTo(surpriseBox.gameObject, iTween.Hash(
                "position", endPositionBox.position,
                "time", dropBoxTime,
                "islocal", false,
                "ignoretimescale", true,
                "oncomplete", "BoxDropComplete"));
    }
	
	private void BoxDropComplete()
	{
	  // Pauses the editor when the drop finishes; it has no effect in a player build.
	  Debug.Break();
	}
	
	#endregion

}
