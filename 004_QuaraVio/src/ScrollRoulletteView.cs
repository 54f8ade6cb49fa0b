/*
 * Scrolls sprites down like a slot reel through a clipping rectangle centred on this object,
 * showing the current item and the one above it. While continuous scrolling or a scroll-to-index
 * is active, Update advances a fractional position; its integer part picks the current item, which
 * goes back to 0 past the last item. When the current index changes, the three items around it
 * snap to fixed slots one sprite height apart. Between changes, the current item slides down at
 * ScrollSpeed units per second and its neighbours follow. Items must be assigned before Start,
 * which caches their transforms and hides every item except the first.
 */
using UnityEngine;
using QuaraVio.Core;
using QuaraVio.NitroChimpWTCore.Controllers;
using QuaraVio.Core.Audio;

/// <summary>
/// Class that implements a scrolling item up |-->-->-->| log in/ log out style
/// works for sprites
/// </summary>
public class ScrollRoulletteView : MonoBehaviour
{
	public delegate void ScrollingItemsHandler();
	#region Inspector fields
	[SerializeField]
	private Vector2 clippingArea;
	[SerializeField]
	private Vector2 spriteSize;
	[SerializeField]
	private float scrollSpeed = 20.0f;
	[SerializeField]
	private AudioManager soundFX;
	#endregion

	private int currentItemIndex;
	private int prevItemIndex;
	private int nextItemIndex;
	
	private int targetScrollIndex;
	/// <summary>
	/// Position measured in items, where 2.4 means item 2 with 40% of the way to the next item
	/// done.
	/// </summary>
	private float scrollValue;
	
	private bool scrollingToIndex;
	
	/// <summary>
	/// Starts at -1, so the first frame of scrolling counts as an index change and snaps the items.
	/// </summary>
	private int prevCurrentItemIndex = -1;
	
	private bool clippingEnabled = true;
	
	private Transform myTransform;
	private Transform[] itemTransforms;
	
	private Rect3D m_clippingRect;
	
	public ScrollingItemsHandler onScrollToItemStop;
	
	public PackedSprite[] Items { get; set; } 
	
	[HideExposeProperty]
	public int CurrentItem
	{
		get 
		{ 
			return currentItemIndex; 
		}
		set 
		{ 
			currentItemIndex = value; 
			UpdateIndeces();
			SnapItems();
		}
	}
	
	[HideExposeProperty]
	public float ScrollSpeed
	{
		get 
		{ 
			return scrollSpeed; 
		}
		set 
		{ 
			scrollSpeed = value; 
		}
	}
	
	public bool ContinuousScrolling
	{
		get;
		set;
	}
	
	private void Awake()
	{
		myTransform = GetComponent<Transform>();
	}
	
	// Use this for initialization
	void Start () 
	{
		m_clippingRect = new Rect3D();
		UpdateClippingRect();
		GatherItems();
		
		// Only item 0 stays visible at start, and the loop begins at 1.
		for (int i = 1; i < Items.Length; i++ )
		{
			Items[i].Hide(true);
		}
	}
	
	[ContextMenu("Gather items")]
	void GatherItems()
	{
		itemTransforms = new Transform[Items.Length];
		for (int i = 0; i < Items.Length; i++ )
		{
			itemTransforms[i] = Items[i].GetComponent<Transform>();
		}
	}
	
	void Update()
	{
		if (ContinuousScrolling || scrollingToIndex)
		{
			UpdateClippingRect();
			Scroll();
			SetClipping(m_clippingRect);
		}
	}
	
	public void PlayScrollSound()
	{	
		// Clip 0 is the scroll sound, 1 the selected sound and 2 the item-used sound. Each call
		// first checks the clip count, so a short list silently skips that sound.
		if(soundFX != null && soundFX.audioClip.Count > 0)
		{
			soundFX.Play(0);
		}
	}
	
	public void PlayItemUsedSound()
	{
		if(soundFX != null && soundFX.audioClip.Count > 2)
		{
			soundFX.Play(2);
		}
	}
	
	private void PlaySelectedSound()
	{
		if(soundFX != null && soundFX.audioClip.Count > 1)
		{
			soundFX.Stop(0);
			soundFX.Play(1);
		}
	}
	
	public void EnableClipping(bool val)
	{
		clippingEnabled = val;
		for (int i = 0; i < Items.Length; i++ )
		{
			Items[i].ignoreClipping = !val;
		}
	}

	public void UpdateClippingRect () 
	{
		// The rectangle is built in local space, centred on the origin with clippingArea's width
		// and height, then moved to world space. Update rebuilds it while scrolling, so moving the
		// object keeps the clipping aligned.
		m_clippingRect.FromPoints(new Vector3(-clippingArea.x * 0.5f, clippingArea.y * 0.5f, 0.0f), 
		                          new Vector3(clippingArea.x * 0.5f, clippingArea.y * 0.5f, 0.0f), 
		                          new Vector3(-clippingArea.x * 0.5f, -clippingArea.y * 0.5f, 0.0f));
		m_clippingRect.MultFast(myTransform.localToWorldMatrix);
    }    
	
	public void HideItems()
	{
		for (int i = 0; i < Items.Length; i++)
		{
			Items[i].Hide(true);
		}
	}
	
	private void SetClipping(Rect3D clippingRect)
	{
		for (int i = 0; i < Items.Length; i++)
		{
			// With clipping on, the next item shows too while it enters through the clip. With
			// clipping off, only the current item shows, which avoids overlapping items.
			if (clippingEnabled)
			{
				if( i == currentItemIndex || i == nextItemIndex)
				{	
					Items[i].Hide(false);
					Items[i].ClippingRect = clippingRect;		
				}
				else
				{
					Items[i].Hide(true);
				}
			}
			else
			{
				if( i == currentItemIndex)
				{	
					Items[i].Hide(false);
				}
				else
				{
					Items[i].Hide(true);
				}
			}
		}
	}
	
	private void Scroll()
	{
		// Example: ScrollSpeed 20 and a sprite height of 100 give 0.2 items per second. Each item
		// then takes 5 seconds, in which it slides 100 units, exactly one sprite height.
		scrollValue += ScrollSpeed / spriteSize.y * Time.deltaTime;
		currentItemIndex = (int) scrollValue;
		
		// Going back to 0 drops any fractional progress past the last item.
		if (currentItemIndex >= Items.Length)
		{
			scrollValue = 0;
			currentItemIndex = 0;
		}
		UpdateScrolling();
	}
	
	private void UpdateIndeces()
	{
		// Indices wrap around. With 5 items, current 0 gives prev 4 and next 1, and current 4
		// gives prev 3 and next 0.
		prevItemIndex = currentItemIndex - 1;
		if (prevItemIndex < 0)
		{
			prevItemIndex = Items.Length - 1;
		}
		nextItemIndex = currentItemIndex + 1;
		if (nextItemIndex >= Items.Length)
		{
			nextItemIndex = 0;
		}
	}
	
	public void SnapItems()
	{
		// The current item goes to y 0, the previous one a sprite height below and the next one a
		// sprite height above. Items therefore enter from above and leave below.
		itemTransforms[currentItemIndex].localPosition = new Vector3(itemTransforms[currentItemIndex].localPosition.x, 
		                                                             0.0f, 
		                                                             itemTransforms[currentItemIndex].localPosition.z);
		itemTransforms[prevItemIndex].localPosition = new Vector3(itemTransforms[prevItemIndex].localPosition.x,
		                                                          -spriteSize.y, 
		                                                          itemTransforms[prevItemIndex].localPosition.z);
		itemTransforms[nextItemIndex].localPosition = new Vector3(itemTransforms[nextItemIndex].localPosition.x,
		                                                          spriteSize.y, 
		                                                          itemTransforms[nextItemIndex].localPosition.z);
		
		SetClipping(m_clippingRect);
	}
	
	public void UpdateScrolling()
	{
		UpdateIndeces();
		if( prevCurrentItemIndex != currentItemIndex)
		{
			prevCurrentItemIndex = currentItemIndex;
			
			SnapItems();
			
			// The target is checked only when the index changes. Example: with 5 items, current 2
			// and ScrollToIndex(2), the reel goes 3, 4, 0, 1 and stops on reaching 2.
			if ( scrollingToIndex && currentItemIndex == targetScrollIndex)
			{
				scrollingToIndex = false;
				ContinuousScrolling = false;
				PlaySelectedSound();
				if (onScrollToItemStop != null)
				{
					onScrollToItemStop();
				}
			}
		}
		else 
		{	
			float yPos = itemTransforms[currentItemIndex].localPosition.y;
			// The motion is in world units per second. The index math in Scroll uses the same
			// speed divided by sprite height, so the slide and the index change stay in step.
			yPos -= ScrollSpeed * Time.deltaTime;
			
			
			itemTransforms[currentItemIndex].localPosition = new Vector3(itemTransforms[currentItemIndex].localPosition.x,
		                                                           yPos, 
		                                                           itemTransforms[currentItemIndex].localPosition.z);
			
			
			itemTransforms[prevItemIndex].localPosition = new Vector3(itemTransforms[prevItemIndex].localPosition.x,
		                                                          itemTransforms[currentItemIndex].localPosition.y - spriteSize.y, 
		                                                          itemTransforms[prevItemIndex].localPosition.z);
			
			
			itemTransforms[nextItemIndex].localPosition = new Vector3(itemTransforms[nextItemIndex].localPosition.x,
		                                                          itemTransforms[currentItemIndex].localPosition.y + spriteSize.y, 
		                                                          itemTransforms[nextItemIndex].localPosition.z);
		}
	}
	
	public void ScrollToIndex(int index)
	{
		targetScrollIndex = index;
		scrollingToIndex = true;
		// Continuous scrolling is turned off, but scrollingToIndex keeps Update running until the
		// target is reached.
		ContinuousScrolling = false;
	}
	
	public void SetScrollToIndexDelegate(ScrollingItemsHandler del)
	{
		onScrollToItemStop = del;
	}
	
	public void StopScrollToIndex()
	{
		scrollingToIndex = false;
	}
	
	void OnDrawGizmosSelected() 
	{
		// The magenta outline is computed from the live transform. The cyan one is the cached
		// rectangle, so a gap between them shows the cache hasn't been rebuilt since the transform
		// changed.
		Vector3 topLeft	   = transform.position - transform.TransformDirection(Vector3.right * clippingArea.x * 0.5f * transform.lossyScale.x) + transform.TransformDirection(Vector3.up * clippingArea.y * 0.5f * transform.lossyScale.y);
		Vector3 bottomLeft = transform.position - transform.TransformDirection(Vector3.right * clippingArea.x * 0.5f * transform.lossyScale.x) - transform.TransformDirection(Vector3.up * clippingArea.y * 0.5f * transform.lossyScale.y);
		Vector3 bottomRight= transform.position + transform.TransformDirection(Vector3.right * clippingArea.x * 0.5f * transform.lossyScale.x) - transform.TransformDirection(Vector3.up * clippingArea.y * 0.5f * transform.lossyScale.y);
		Vector3 topRight   = transform.position + transform.TransformDirection(Vector3.right * clippingArea.x * 0.5f * transform.lossyScale.x) + transform.TransformDirection(Vector3.up * clippingArea.y * 0.5f * transform.lossyScale.y);
		
		Gizmos.color = new Color(1.0f, 0.0f, 0.5f);
		Gizmos.DrawLine(topLeft, bottomLeft);
		Gizmos.DrawLine(bottomLeft, bottomRight);
		Gizmos.DrawLine(bottomRight, topRight);
		Gizmos.DrawLine(topRight, topLeft);
		
		Gizmos.color = Color.cyan;
		Gizmos.DrawLine(m_clippingRect.topLeft, m_clippingRect.bottomLeft);
		Gizmos.DrawLine(m_clippingRect.bottomLeft, m_clippingRect.bottomRight);
		Gizmos.DrawLine(m_clippingRect.bottomRight, m_clippingRect.topRight);
		Gizmos.DrawLine(m_clippingRect.topRight, m_clippingRect.topLeft);
	}
	
	void OnOrientationChanged(DeviceOrientation newOrientation)
	{
		// Rebuilds the world-space clip rect so it matches the new layout even while not
		// scrolling.
		UpdateClippingRect();
	}
}
