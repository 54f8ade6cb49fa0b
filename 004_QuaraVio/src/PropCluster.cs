/*
 * Builds and maintains a prop cluster GameObject that carries a PropType, a SnapToTrack and this
 * component. The SnapToTrack keeps the cluster's position matched to the track. Awake and Reset
 * subscribe to the snap update event, and OnDestroy unsubscribes; the handler currently does
 * nothing.
 */
using UnityEngine;

[ExecuteInEditMode]
public class PropCluster : MonoBehaviour 
{
	public bool showChildrenInTrackToolbar;

	[SerializeField]
	SnapToTrack mySnapTrack = null;

	public SnapToTrack MySnapTrack
	{
		get
		{
			// The SnapToTrack is looked up once and cached, so every later access reuses the same
			// component.
			if (mySnapTrack == null)
			{
				mySnapTrack = GetComponent<SnapToTrack>();
			}
			return mySnapTrack;
		}
	}

    public static PropCluster CreatePropCluster(string name = null)
    {
        // When no name is passed, the new object is called "TrackScaleMod".
        if (name == null)
            name = "TrackScaleMod";

        var gameObject = new GameObject(name);
        PropType propType = gameObject.AddComponent<PropType>();
        propType.propType = PropType.PROP_TYPE_ENUM.Misc;

        //Add snap to track so the positions is adjusted when we move the track around
        SnapToTrack stt = gameObject.AddComponent<SnapToTrack>();
        stt.EnableCrossPositionChange = false;
        stt.EnablePositionChange = false;        

        return gameObject.AddComponent<PropCluster>();
    }
	
	void Awake()
    {
		MySnapTrack.onSnapUpdate += SnapToTrackUpdate;
	}
	
	void OnDestroy()
    {
	    MySnapTrack.onSnapUpdate -= SnapToTrackUpdate;
	}

	/// <summary>
	/// The editor calls Reset when the component is added or reset, which can happen before Awake
	/// has subscribed.
	/// </summary>
	void Reset() 
	{
        MySnapTrack.onSnapUpdate += SnapToTrackUpdate;
	}
	
	void SnapToTrackUpdate() 
	{
		
	}
}
