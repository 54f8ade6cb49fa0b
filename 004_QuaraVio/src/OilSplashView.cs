/*
 * Plays an oil-splash overlay when an OilHazardCollidedEvent arrives. The sprites turn opaque, the
 * sounds play and the sprites fade to clear over effectTime, while Update stretches each sprite
 * and slides it downward every frame. Start caches each sprite's transform, local position and
 * height so ToggleSprites can restore them; ToggleSprites is called right after that caching. A
 * StopOilEvent cancels a running effect and resets the sprites at once.
 */
using System;
using System.Collections;
using UnityEngine;
using QuaraVio.Core;
using QuaraVio.Core.Audio;
using QuaraVio.NitroChimpWTCore.Events;

/// <summary>
/// The view controller for hit by oil effect
/// It is shown upon receiving an event
/// </summary>
public class OilSplashView : MonoBehaviour
{
	[SerializeField]
	private SimpleSprite[] sprites;
	[SerializeField]
	private AudioManager soundFX;
	[SerializeField]
	private float effectTime;
	
	private Transform[] spriteTransforms;
	private Vector3[] spriteOriginalPosition;
	/// <summary>
	/// Used to restore each sprite's height, since Update keeps growing it while the effect is
	/// shown.
	/// </summary>
	private float[] spriteOriginalHeight;
	/// <summary>
	/// Set only by ToggleSprites, and it gates the per-frame stretching in Update.
	/// </summary>
	private bool shown;

	private void Start()
	{
		spriteTransforms = new Transform[sprites.Length];
		spriteOriginalPosition = new Vector3[sprites.Length];
		spriteOriginalHeight = new float[sprites.Length];
		for (int i = 0; i < sprites.Length; i++)
		{
			this.spriteTransforms[i] = this.sprites[i].transform;
			this.spriteOriginalPosition[i] = this.spriteTransforms[i].localPosition;
			this.spriteOriginalHeight[i] = sprites[i].height;
		}

		this.ToggleSprites(true);
		
		Quavarel.EventAggregator.GetEvent<OilHazardCollidedEvent>().Subscribe(this.Show);
		Quavarel.EventAggregator.GetEvent<StopOilEvent>().Subscribe(this.StopOil);
	}
	
	private void OnDestroy()
	{
		this.StopAllCoroutines();
		
		Quavarel.EventAggregator.GetEvent<OilHazardCollidedEvent>().Unsubscribe(this.Show);
		Quavarel.EventAggregator.GetEvent<StopOilEvent>().Unsubscribe(this.StopOil);
	}
	
	/// <summary>
	/// The argument means "hide". True hides the sprites, makes them clear and clears shown; false
	/// shows them opaque white. Both cases restore the cached height and position.
	/// </summary>
	private void ToggleSprites(bool val)
	{
		if (this.sprites != null)
		{
			for (int i = 0; i < this.sprites.Length; i++)
			{
				this.sprites[i].Hide(val);
				this.sprites[i].height = this.spriteOriginalHeight[i];
				this.sprites[i].color = !val ? Color.white : Color.clear;
				this.spriteTransforms[i].localPosition = this.spriteOriginalPosition[i];
			}
		}	
		
		this.shown = !val;
	}
	
	private void Show()
	{
		this.ToggleSprites(false);
		if (this.soundFX != null)
		{
			this.soundFX.PlayAllClips();
		}
		// Started by name so StopAllCoroutines in StopOil and OnDestroy can end it.
		this.StartCoroutine("Hide");
	}
	
	public void Reset() 
	{
		this.ToggleSprites(true);
	}

	private IEnumerator Hide()
	{
		for (int i = 0; i < this.sprites.Length; i++)
		{
			FadeSpriteAlpha.Do(this.sprites[i], EZAnimation.ANIM_MODE.To, Color.clear, EZAnimation.linear, this.effectTime, 0f, null, null);
		}
		// Waits the same effectTime as the fade, so the reset happens once the sprites are fully
		// clear.
		yield return new WaitForSeconds(this.effectTime);
		if (this.soundFX != null)
		{
			this.soundFX.StopAllClips();
		}
		ToggleSprites(true);
	}
	
	private void StopOil()
	{
		this.StopAllCoroutines();
		this.ToggleSprites(true);
	}
	
	private void Update()
	{
		if (this.shown)
		{
			for (int i = 0; i < this.sprites.Length; i++)
			{
				// The growth is per frame, so it depends on frame rate. At 60 fps, one second adds
				// 3 units of height and moves the sprite down 1.5 units.
				this.sprites[i].SetSize(this.sprites[i].width, this.sprites[i].height + 0.05f);
				this.spriteTransforms[i].localPosition -= new Vector3(0, 0.025f, 0);
			}
		}
	}
}
