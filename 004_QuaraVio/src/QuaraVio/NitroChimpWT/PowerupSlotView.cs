/*
 * Runs the HUD powerup slot for surprise-box pickups. With the roulette, Play snaps the slot to
 * initialPositionHud and scales it in; ScaleComplete starts continuous scrolling; Stop runs
 * slotTime later and scrolls to the picked index; ScrollToItemEnd springs the slot to
 * finalPositionHud; and ItemTranslateComplete clears isPlaying. Without the roulette, the slot
 * scales in at the final position and shows the item directly. While isPlaying is false, Update
 * enables the item button whenever the player vehicle's SubActionManager has queued actions.
 */
using UnityEngine;
using QuaraVio.Core;
using QuaraVio.NitroChimpWTCore.Events;
using QuaraVio.Contracts;

namespace QuaraVio.NitroChimpWT
{
	public class PowerupSlotView : MonoBehaviour
	{
		[SerializeField]
		private UIButton itemButton;
		private Transform myTransform;
		/// <summary>
		/// Looks up the Transform once and caches it.
		/// </summary>
		public Transform MyTransform
		{
			get
			{
				if (this.myTransform == null)
				{
					this.myTransform = base.GetComponent<Transform>();
				}
				return this.myTransform;
			}
		}

		public bool IsItemEnable
		{
			get
			{
				// This is false while the reel is spinning.
				return !isPlaying && viewModel != null && viewModel.TrackController != null && viewModel.TrackController.PlayerVehicle != null && viewModel.TrackController.PlayerVehicle.SubActionManager != null && viewModel.TrackController.PlayerVehicle.SubActionManager.IsQueueWithActions;
			}
		}

		public void ActivateItem()
		{
			if (this.IsItemEnable && !isPlaying)
			{
				viewModel.ActivateItem();
			}
		}

		public bool SelectedEffect
		{
			get
			{
				bool selectedEffect = false;
				
				if (viewModel != null && viewModel.TrackController != null && viewModel.TrackController.PlayerVehicle != null && viewModel.TrackController.PlayerVehicle.SubActionManager != null)
				{
					selectedEffect = viewModel.TrackController.PlayerVehicle.SubActionManager.SelectedEffect;
				}

				return selectedEffect;
			}
		}
		
		[SerializeField]
		private PackedSprite[] effectSprites;

		[SerializeField]
		private ScrollRoulletteView scrollingItems;

		[SerializeField]
		private float slotTime;

		[SerializeField]
		private GameHudViewModel viewModel;

		[SerializeField]
		private Transform finalPositionHud;

		[SerializeField]
		private Transform initialPositionHud;

		/// <summary>
		/// Captured in Awake and restored at the start of every spin's scrolling.
		/// </summary>
		private float originalScrollSpeed;

		private bool isPlaying;
		/// <summary>
		/// Set from each accepted pickup event. Stop scrolls to it and ScaleStartPowerupComplete
		/// displays it.
		/// </summary>
		private int selectedEffectIndex;
		private int itemBeforeStop;
		private Renderer[] effectSpritesRenderers;
		private GameObject myGameObject;

		/// <summary>
		/// Unity calls this in the editor when the component is added or reset, so the roulette is
		/// wired up without manual setup.
		/// </summary>
		private void Reset()
		{
			this.scrollingItems = GetComponent<ScrollRoulletteView>();
			this.scrollingItems.Items = effectSprites;
		}

		private void Awake()
		{
			myGameObject = this.gameObject;

			if (this.scrollingItems == null)
			{
				this.scrollingItems = GetComponent<ScrollRoulletteView>();
			}
			this.scrollingItems.Items = this.effectSprites;
			// Hands ScrollToItemEnd to the roulette as its scroll-to-index delegate, which
			// continues the stop chain after ScrollToIndex.
			this.scrollingItems.SetScrollToIndexDelegate(this.ScrollToItemEnd);
			this.originalScrollSpeed = this.scrollingItems.ScrollSpeed;
			this.effectSpritesRenderers = new Renderer[this.scrollingItems.Items.Length];
			for (int i = 0; i < scrollingItems.Items.Length; i++)
			{
				effectSpritesRenderers[i] = scrollingItems.Items[i].GetComponent <Renderer>();
			}
			// Puts the slot in a known idle state, with no scrolling and isPlaying false, before
			// any event can arrive.
			this.ForceStop();
			Quavarel.EventAggregator.GetEvent<SurpriseBoxPickedEvent>().Subscribe(this.SelectItemFromEvent);
		}

		private void Start()
		{
			if (this.itemButton != null)
			{
				this.itemButton.controlIsEnabled = true;
			}

			if (this.initialPositionHud != null)
			{
				// Reparenting keeps the world position, so the start marker stays put instead of
				// following the slot while it animates.
				this.initialPositionHud.parent = this.MyTransform.parent;
			}

		}

		private void OnDestroy()
		{
			Quavarel.EventAggregator.GetEvent<SurpriseBoxPickedEvent>().Unsubscribe(SelectItemFromEvent);
		}

		private void Update()
		{

			// The button is left alone during a spin, because Play has already forced it on.
			if (!this.isPlaying)
			{
				ActivateButton(this.IsItemEnable);
			}
		}

		private void ActivateButton(bool isButtonActive)
		{
			// Only a change of state is applied, so the sound plays once per transition rather
			// than every frame.
			if (this.itemButton != null && this.itemButton.controlIsEnabled != isButtonActive)
			{
				this.itemButton.controlIsEnabled = isButtonActive;
				scrollingItems.PlayItemUsedSound();
			}
		}

		private void ScrollToItemEnd()
		{
			if (this.finalPositionHud != null)
			{
				// The target is converted into the parent's local space, the same space the
				// localPosition assignment in ScaleStartPowerup uses.
				AnimatePosition.Do(this.myGameObject, EZAnimation.ANIM_MODE.To, this.myGameObject.transform.parent.InverseTransformPoint(finalPositionHud.position), EZAnimation.spring, 0.5f, 0, null, ItemTranslateComplete);
			}
		}

		private void SelectItemFromEvent(PickupDetailArguments argument)
		{
			// Pickups are ignored while an effect is already selected.
			if (!this.SelectedEffect)
			{
				Quavarel.Log(string.Format("<color=orange>Omega: PowerupSlotView: {0} effect is received from box</color>", argument.ItemIndex));
				this.selectedEffectIndex = argument.ItemIndex;
				// The index is stored either way, but an animation starts only when the slot is
				// empty and not spinning.
				if (!this.IsItemEnable && !this.isPlaying)
				{
					if (argument.ShowRoullette)
					{
						this.StartPlaySurprisePickup();
					}
					else 
					{
						this.scrollingItems.UpdateClippingRect();
						this.ScaleStartPowerup();
					}
				}
			}
		}

		private void ScaleStartPowerup()
		{
			// Jumps straight to the final spot, then grows from zero to full size over 0.5
			// seconds.
			MyTransform.localPosition = MyTransform.parent.InverseTransformPoint (finalPositionHud.position);

			AnimateScale.Do(myGameObject, EZAnimation.ANIM_MODE.FromTo, Vector3.zero , new Vector3(1f,1f,1f), EZAnimation.linear, 0.5f, 0, null, ScaleStartPowerupComplete);
		}

		private void ScaleStartPowerupComplete(EZAnimation anim)
		{	
			this.scrollingItems.UpdateClippingRect();
			this.scrollingItems.CurrentItem = this.selectedEffectIndex;
		}

		private void Play()
		{
			this.scrollingItems.HideItems();
			this.scrollingItems.ContinuousScrolling = false;
			this.isPlaying = true;
			scrollingItems.PlayScrollSound();
			ActivateButton(true);
			// A duration of 0 snaps the slot to the start marker before the scale-in begins.
			AnimatePosition.Do(myGameObject, EZAnimation.ANIM_MODE.To, this.myGameObject.transform.parent.InverseTransformPoint(initialPositionHud.position), EZAnimation.linear, 0f, 0, null, null);
			AnimateScale.Do(myGameObject, EZAnimation.ANIM_MODE.FromTo, Vector3.zero , new Vector3(1f,1f,1f), EZAnimation.linear, 0.5f, 0, null, ScaleComplete); 
		}

		private void ScaleComplete(EZAnimation anim)
		{
			// Re-checks isPlaying so the slot does not resume scrolling if the spin has already
			// ended.
			if (this.isPlaying)
			{
				this.scrollingItems.ScrollSpeed = this.originalScrollSpeed;
				this.scrollingItems.ContinuousScrolling = true;
			}
		}

		private void Stop()
		{
			this.scrollingItems.ScrollToIndex(this.selectedEffectIndex);
		}

		private void ForceStop()
		{
			// CancelInvoke also drops any pending Stop scheduled by StartPlaySurprisePickup.
			this.StopAllCoroutines();
			this.CancelInvoke();
			this.scrollingItems.ContinuousScrolling = false;
			this.scrollingItems.StopScrollToIndex();
			this.isPlaying = false;
		}

		private void StartPlaySurprisePickup()
		{
			if (!this.isPlaying)
			{
				this.Play();
				// For example, with slotTime set to 2, the roulette spins for 2 seconds before
				// Stop chooses the item.
				this.Invoke("Stop", this.slotTime);
			}
		}
		
		private void ItemTranslateComplete(EZAnimation anim)
		{
			// Clears isPlaying only after the spring move ends, so Update takes back control of
			// the button from that point.
			this.isPlaying = false;
		}
	}
}
