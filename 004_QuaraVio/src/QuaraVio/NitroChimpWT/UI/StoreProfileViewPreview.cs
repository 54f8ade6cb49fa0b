/*
 * When the view starts, publishes the player's selected character and vehicle as a
 * DisplayStoreElementEvent so that listeners can show them in the profile preview.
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
	[AddComponentMenu("NitroChimpWT/UI/Store profile View preview")]
	public class StoreProfileViewPreview : StorePanelBaseView
	{
		public StoreProfileViewPreview()
		{
		}

		protected void Start()
		{
			this.LoadCharacter();
		}

		private void LoadCharacter()
		{
			C2gs.Log("<color=cyan>Load profile character.</color>");
			if (this.ViewModel != null)
			{
				DisplayStoreElementArgument character = new DisplayStoreElementArgument();
				// Each field is copied only when it is set, and nothing is published at all when
				// no view model resolves.
				if (this.ViewModel.PlayerSelectedCharacter != null)
				{
					character.Character = this.ViewModel.PlayerSelectedCharacter;
				}
				if (this.ViewModel.PlayerSelectedVehicle != null)
				{
					character.Vehicle = this.ViewModel.PlayerSelectedVehicle;
				}
				C2gs.EventAggregator.GetEvent<DisplayStoreElementEvent>().Publish(character);
			}
		}
	}
}
