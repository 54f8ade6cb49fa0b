/*
 * Runs the pre-race store screen. It registers itself as the StorePreraceView singleton, and on
 * Start it publishes the player's selected character and vehicle, loads the racers and binds. A
 * power-up panel is brought in for a human racer and dismissed once a power-up is chosen, and the
 * choice is passed to the PreraceViewModel. Reset points the base class at the Racers property of
 * PreraceViewModel, so racer changes trigger ItemsChanged and a rebind.
 */
using QuaraVio.Core;
using QuaraVio.Core.Binding;
using QuaraVio.NitroChimpWT.Adapters.Store;
using QuaraVio.NitroChimpWT.UI.Store.ViewModels;
using QuaraVio.NitroChimpWTCore.Events;
using QuaraVio.NitroChimpWTCore.Model;
using UnityEngine;

namespace QuaraVio.NitroChimpWT.UI
{
	[AddComponentMenu("NitroChimpWT/UI/Store pre-race View")]
	public class StorePreraceView : StorePanelBaseView
	{
		[SerializeField]
		private UIPanelManager panelManager;

		[SerializeField]
		private UIPanel powerupPanel;

		[SerializeField]
		private GameObject powerupsBackground;

		private PreraceViewModel preraceViewModel;

		public PreraceViewModel PreraceViewModel
		{
			get
			{
				// Uses the same lookup as the base ViewModel property: a missing or disposed model
				// is resolved again, and null comes back when no usable one exists.
				if (this.preraceViewModel == null || (this.preraceViewModel != null && this.preraceViewModel.IsDisposed))
				{
					if (C2gs.CanResolve<PreraceViewModel>())
					{
						this.preraceViewModel = C2gs.Resolve<PreraceViewModel>();
						if (this.preraceViewModel != null && this.preraceViewModel.IsDisposed)
						{
							this.preraceViewModel = null;
						}
					}
					else
					{
						this.preraceViewModel = null;
					}
				}
				return this.preraceViewModel;
			}
		}

		public bool ShowingPowerups
		{
			get
			{
				// Returns false when either serialized reference is unset, even if some panel is
				// showing.
				return (this.panelManager == null || this.powerupPanel == null ? false : this.panelManager.CurrentPanel == this.powerupPanel);
			}
		}

		public StorePreraceView()
		{
		}

		[ContextMenu("Hide power ups")]
		public void HidePowerUps()
		{
			if (this.panelManager != null && this.powerupPanel != null)
			{
				this.panelManager.Dismiss();
			}
			if (this.powerupsBackground != null)
			{
				this.powerupsBackground.SetActive(false);
			}
		}

		public void SelectPowerUp(BasePowerUp powerup)
		{
			this.HidePowerUps();
			if (this.PreraceViewModel != null)
			{
				this.PreraceViewModel.SelectPowerUp(powerup);
			}
		}

		[ContextMenu("Show power ups")]
		public void ShowPowerUpsDesigner()
		{
			this.ShowPowerUps(null);
		}

		public void ShowPowerUps(RacerItem raceItem)
		{
			// AI racers and a null racer get no power-up panel.
			if (raceItem != null && !raceItem.IsAI)
			{
				if (this.powerupsBackground != null)
				{
					this.powerupsBackground.SetActive(true);
				}
				if (this.panelManager != null && this.powerupPanel != null)
				{
					this.panelManager.BringIn(this.powerupPanel);
				}
				// Each of the base view's UpdatableInvisibleBindings is bound again as the panel
				// is brought in.
				if (base.UpdatableInvisibleBindings != null)
				{
					for (int i = 0; i < base.UpdatableInvisibleBindings.Length; i++)
					{
						base.UpdatableInvisibleBindings[i].Bind();
					}
				}
			}
		}

		protected override void Awake()
		{
			base.Awake();
			// A second instance logs a warning and leaves the first registration in place.
			if (C2gs.CanResolve<StorePreraceView>())
			{
				C2gs.LogWarning("StorePreraceView already registered");
				return;
			}
			C2gs.RegisterSingleton<StorePreraceView>(this);
		}

		protected override void ItemsChanged()
		{
			base.ItemsChanged();
			C2gs.Log("Items changed");
			this.Bind();
		}

		protected override void OnDestroy()
		{
			if (!base.IsDisposed)
			{
				this.preraceViewModel = null;
				C2gs.UnregisterSingleton<StorePreraceView>();
			}
			base.OnDestroy();
		}

		/// <summary>
		/// Unity calls Reset when the component is added or reset in the editor, so new instances
		/// watch Racers instead of StoreItems.
		/// </summary>
		protected void Reset()
		{
			base.TargetPropertyName = "Racers";
			base.TargetTypeName = "PreraceViewModel";
		}

		private void Start()
		{
			if (this.powerupsBackground != null)
			{
				this.powerupsBackground.SetActive(false);
			}
			DisplayStoreElementArgument character = new DisplayStoreElementArgument();
			if (this.ViewModel != null)
			{
				character.Character = this.ViewModel.PlayerSelectedCharacter;
				character.Vehicle = this.ViewModel.PlayerSelectedVehicle;
			}
			character.LoadPreRaceDetail = true;
			C2gs.EventAggregator.GetEvent<DisplayStoreElementEvent>().Publish(character);
			if (this.PreraceViewModel != null)
			{
				this.PreraceViewModel.LoadRacers();
				this.Bind();
			}
		}
	}
}
