/*
 * Shows a vertical roulette of sprites as UI images and scrolls through them, either endlessly or
 * until a requested index comes up. Setup builds one RectTransform per sprite under itemsParent.
 * Update drives Scroll, which turns elapsed time into an item index. UpdateScrolling then either
 * snaps the current, previous and next items into place when that index changes, or slides them
 * down between changes. Only the current and next items stay active, and reaching the target armed
 * by ScrollToIndex clears both scrolling flags, plays the selected sound and calls
 * onScrollToItemStop.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using QuaraVio.Core.Audio;
using QuaraVio.NitroChimpWT;

public class ItemSlotMachine : MonoBehaviour
{
	/// <summary>
	/// The y value is both the spacing between neighbouring items and the distance the strip
	/// travels per index step.
	/// </summary>
	public Vector2 itemRectSize = new Vector2 (60f, 60f);
	public Sprite[] itemImages;
	public float scrollSpeed = 1;
	public RectTransform itemsParent;
	public bool continuousScrolling;

	public AudioManager soundFX;

	private int currentItemIndex;
	private int prevItemIndex;
	private int nextItemIndex;
	private int targetScrollIndex;
	private bool scrollingToIndex;
	/// <summary>
	/// Fractional count of items scrolled since the last wrap; its integer part becomes
	/// currentItemIndex.
	/// </summary>
	private float scrollValue;

	private RectTransform myTransform;

	[SerializeField]
	private List<RectTransform> itemTransforms;
	
	public bool resetOnAwake = true;

	public RectTransform MyTransform
	{
		get 
		{ 
			if (myTransform == null)
			{
				myTransform = GetComponent<RectTransform>();
			}
			return myTransform; 
		}
	}

	public int CurrentItem 
	{
		get { return currentItemIndex; }
		set { currentItemIndex = value; }
	}

	public List<RectTransform> ItemTransforms
	{
		get 
		{
			if (itemTransforms == null)
			{
				itemTransforms = new List<RectTransform>();
			}
			return itemTransforms; 
		}
	}

	void Awake ()
	{
		if (resetOnAwake)
		{
			Setup();
		}
		// Starts at 1 so only the first item stays visible, the same state Setup leaves.
		for(int i = 1; i < ItemTransforms.Count; i++)
		{
			if (ItemTransforms[i] != null)
			{
				ItemTransforms[i].gameObject.SetActive(false);
			}
		}
	}

	[ContextMenu("Setup")]
	public void Setup ()
	{
		for(int i = 0; i < ItemTransforms.Count; i++)
		{
			if (ItemTransforms[i] != null)
			{
				DestroyImmediate(ItemTransforms[i].gameObject);
			}
		}
		ItemTransforms.Clear();

		for(int i = 0; i < itemImages.Length; i++)
		{
			GameObject go = new GameObject("Item" + i);
			RectTransform rectTransform = go.AddComponent<RectTransform>();
			rectTransform.parent = itemsParent;
			rectTransform.localPosition = Vector3.zero;
			rectTransform.localScale = Vector3.one;
			// The first item sits in view at y 0; the rest wait one item height above and are
			// deactivated below.
			if (i == 0)
			{
				rectTransform.anchoredPosition = Vector2.zero;
			}
			else
			{
				rectTransform.anchoredPosition = new Vector2(0f, itemRectSize.y);
			}
			rectTransform.sizeDelta = itemRectSize;
		
			Image img = go.AddComponent<Image>();
			img.sprite = itemImages[i];
			img.raycastTarget = false;
		
			ItemTransforms.Add(rectTransform);
			if (i > 0)
			{
				rectTransform.gameObject.SetActive(false);
			}
		}
	}

	public void HideItems ()
	{
		for(int i = 0; i < ItemTransforms.Count; i++)
		{
			ItemTransforms[i].gameObject.SetActive(false);
		}
	}

	void Update ()
	{
		if (continuousScrolling || scrollingToIndex)
		{
			Scroll();
		}
	}

	void Scroll ()
	{
		// Dividing scrollSpeed by the item height gives items per second: with speed 120, height
		// 60 and a 0.5 s frame, scrollValue grows by 1.
		scrollValue += scrollSpeed / itemRectSize.y * Time.deltaTime;
		currentItemIndex = (int)scrollValue;
		// Passing the last item restarts from 0 and drops the fraction, so the strip wraps to the
		// first sprite.
		if (currentItemIndex >= ItemTransforms.Count)
		{
			scrollValue = 0f;
			currentItemIndex = 0;
		}
		UpdateScrolling();
	}

	void UpdateIndeces ()
	{
		// Neighbours wrap around the list; with a single item both prev and next are 0.
		prevItemIndex = currentItemIndex-1;
		if (prevItemIndex < 0)
		{
			prevItemIndex = ItemTransforms.Count-1;
		}
		nextItemIndex = currentItemIndex+1;
		if (nextItemIndex >= ItemTransforms.Count)
		{
			nextItemIndex = 0;
		}
	}

	void UpdateClipping()
	{
		for(int i = 0; i < ItemTransforms.Count; i++)
		{
			// Items move downward, so the next item enters from above while the previous one stays
			// hidden.
			if (i == currentItemIndex || i == nextItemIndex)
			{
				ItemTransforms[i].gameObject.SetActive(true);
			}
			else
			{
				ItemTransforms[i].gameObject.SetActive(false);
			}
		}		
	}

	public void SnapItems ()
	{
		itemTransforms[currentItemIndex].anchoredPosition = new Vector3(itemTransforms[currentItemIndex].anchoredPosition.x, 0f);
		itemTransforms[prevItemIndex].anchoredPosition = new Vector3(itemTransforms[prevItemIndex].anchoredPosition.x, -itemRectSize.y);
		itemTransforms[nextItemIndex].anchoredPosition = new Vector3(itemTransforms[nextItemIndex].anchoredPosition.x, itemRectSize.y);
		UpdateClipping();
	}

	/// <summary>
	/// Starting at -1 makes the first UpdateScrolling call always snap.
	/// </summary>
	private int prevCurrentItemIndex = -1;
	void UpdateScrolling ()
	{
		UpdateIndeces();

		// An index change realigns the three items exactly, discarding drift from the
		// frame-by-frame movement.
		if (prevCurrentItemIndex != currentItemIndex)
		{
			prevCurrentItemIndex = currentItemIndex;
			SnapItems();

			// The stop check runs only on an index change, so if the target already is current the
			// strip runs a full cycle first, and an index outside the list never matches.
			if (scrollingToIndex && currentItemIndex == targetScrollIndex)
			{
				scrollingToIndex = false;
				continuousScrolling = false;
				PlaySelectedSound();
				if (onScrollToItemStop != null)
				{
					onScrollToItemStop();
				}
			}
		}
		else 
		{
			float YPosition;
			// The current item moves down by scrollSpeed * deltaTime, so it covers one item height
			// by the time scrollValue gains 1; the neighbours stay one height below and above it.
			YPosition = itemTransforms[currentItemIndex].anchoredPosition.y - scrollSpeed * Time.deltaTime;

			itemTransforms[currentItemIndex].localPosition = new Vector3(itemTransforms[currentItemIndex].localPosition.x, YPosition, 0);
			itemTransforms[prevItemIndex].anchoredPosition = new Vector3(itemTransforms[prevItemIndex].localPosition.x, itemTransforms[currentItemIndex].anchoredPosition.y - itemRectSize.y, 0f);
			itemTransforms[nextItemIndex].anchoredPosition = new Vector3(itemTransforms[nextItemIndex].localPosition.x, itemTransforms[currentItemIndex].anchoredPosition.y + itemRectSize.y, 0f);
		}
	}
	
	public void ScrollToIndex (int index)
	{
		// Only arms the stop; Update keeps scrolling until UpdateScrolling sees the target.
		targetScrollIndex = index;
		scrollingToIndex = true;
		continuousScrolling = false;
	}

	public delegate void ScrollingItemsHandler();
	public ScrollingItemsHandler onScrollToItemStop;
	public void SetScrollToIndexDelegate (ScrollingItemsHandler del)
	{
		onScrollToItemStop = del;
	}

	public void StopScrollToIndex ()
	{
		scrollingToIndex = false;
	}

	public void PlayScrollSound()
	{
		// Clip slots are fixed: 0 is the scroll sound, 1 the selection, 2 item use; each method
		// checks the list is long enough.
		if (soundFX != null && soundFX.audioClip.Count > 0)
		{
			soundFX.Play(0);	
		}
	}
	
	public void PlayItemUsedSound()
	{
		if (soundFX != null && soundFX.audioClip.Count > 2)
		{
			soundFX.Play(2);	
		}
	}

	void PlaySelectedSound()
	{
		if (soundFX != null && soundFX.audioClip.Count > 1)
		{
 			// The scroll clip is stopped before the selection clip plays.
 			soundFX.Stop(0);
			soundFX.Play(1);
		}
	}
}
