using UnityEngine;
using System;
using QuaraVio.Core.Binding;
using QuaraVio.Core;
using QuaraVio.NitroChimpWT.Adapters.Store;
using QuaraVio.NitroChimpWTCore.Events;

namespace QuaraVio.NitroChimpWT.UI
{
	/// <summary>
	/// This class manages the character store and its functionality
	/// </summary>
	public class NitroCharacterStoreView : StorePanelBaseView 
	{
        public CharacterStoreIntegration uiIntegration;

		/// <summary>
		/// The panel manager.
		/// </summary>
		[SerializeField]
		private UIPanelManager panelManager;

		/// <summary>
		/// The panel character.
		/// </summary>
		[SerializeField]
		private UIPanel panelCharacter;

		/// <summary>
		/// The panel head.
		/// </summary>
		[SerializeField]
		private UIPanel panelHead;
		
		/// <summary>
		/// The panel neck.
		/// </summary>
		[SerializeField]
		private UIPanel panelNeck;

		/// <summary>
		/// The panel body.
		/// </summary>
		[SerializeField]
		private UIPanel panelBody;

        /// <summary>
        /// The bottom tool bar.
        /// </summary>
        public UIPanel bottomToolbar;

        /// <summary>
        /// The id of the character selected when the characters section was last shown.
        /// </summary>
        private string cachedCharacterId;

        #region Properties

        /// <summary>
        /// Gets or sets the character bindings.
        /// </summary>
        /// <value>The character bindings.</value>
        private ViewModelItemSourceBinding_UnityUI[] characterBindings
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the head bindings.
        /// </summary>
        /// <value>The head bindings.</value>
        private ViewModelItemSourceBinding_UnityUI[] headBindings
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the neck bindings.
        /// </summary>
        /// <value>The neck bindings.</value>
        private ViewModelItemSourceBinding_UnityUI[] neckBindings
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the body bindings.
        /// </summary>
        /// <value>The body bindings.</value>
        private ViewModelItemSourceBinding_UnityUI[] bodyBindings
        {
            get;
            set;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Shows the characters.
        /// </summary>
        public void ShowCharacters()
		{
			if(ViewModel != null)
			{
				DisablePreviousSectionBindings();

                // Remembers which character was selected so the gear sections can tell if the
                // selection changed since then. This throws if PlayerSelectedCharacter is null.
                cachedCharacterId = ViewModel.PlayerSelectedCharacter.Id;
				
				ToggleCharacterBindings(true);
				
				if(panelManager != null && panelCharacter != null)
				{
					panelManager.BringIn(panelCharacter);
				}
				
                // Equipment is reloaded from the profile only inside the main scene and only when
                // the profile already has both a character and a vehicle selected.
                if (ViewModel != null && !ViewModel.IsSeparateStoreScene && ViewModel.ProfileManager != null
                    && !string.IsNullOrEmpty(ViewModel.ProfileManager.CurrentPlayerProfile.SelectedCharacterId)
                    && !string.IsNullOrEmpty(ViewModel.ProfileManager.CurrentPlayerProfile.SelectedVehicleId))
                {
                    ViewModel.ReloadEquipmentFromProfile();
                }

				// Loading the items last changes StoreItemsFilter, which the next
				// DisablePreviousSectionBindings uses to know which section to hide.
				ViewModel.LoadStoreItemsFilteredByCategory(StoreCategory.Character);
			}
		}

        /// <summary>
        /// Brings the UI in for the characters section
        /// </summary>
        public void BringIn()
        {
            if (bottomToolbar != null)
            {
                bottomToolbar.BringIn();
            }
        }

        /// <summary>
        /// Dismisses the UI for the characters section.
        /// </summary>
        public void Dismiss()
        {
            if (bottomToolbar != null)
            {
                bottomToolbar.Dismiss();
            }
        }

		/// <summary>
		/// Gets the active panel.
		/// </summary>
		/// <returns>The active panel.</returns>
		/// <param name="category">Category.</param>
		public UIPanel GetCurrentSectionPanel(StoreCategory category)
		{
			UIPanel panel = null;
			
			switch(category)
			{
			case StoreCategory.Character:
				panel = panelCharacter;
				break;
				
			case StoreCategory.CharacterGearHead:
				panel = panelHead;
				break;
				
			case StoreCategory.CharacterGearBody:
				panel = panelBody;
				break;
				
			case StoreCategory.CharacterGearNeck:
				panel = panelNeck;
				break;
			}
			
			return panel;
		}
		
		/// <summary>
		/// Shows the head gear.
		/// </summary>
		public void ShowHeadGear()
		{
			if(ViewModel != null)
			{
				// This must run before the new section loads, because it reads the filter that is
				// still set to the previous section.
				DisablePreviousSectionBindings();

                /* 
                 * If the previously shown character differs from the character selected in the Store,
                 * clear the head list to prevent loading item duplication. 
                 */
                if (!string.IsNullOrEmpty(cachedCharacterId) && String.Compare(cachedCharacterId, ViewModel.PlayerSelectedCharacter.Id, true) != 0)
                {
                    // headBindings is only assigned in Awake when panelHead is set, so a missing
                    // panel would leave it null here.
                    for (int i = 0; i < headBindings.Length; i++)
                    {
                        headBindings[i].ClearDisplayList();
                    }
                }

				ToggleHeadBindings(true);
				
				if(panelManager != null && panelHead != null)
				{
					panelManager.BringIn(panelHead);
				}

                if (ViewModel != null && !ViewModel.IsSeparateStoreScene && ViewModel.ProfileManager != null
                    && !string.IsNullOrEmpty(ViewModel.ProfileManager.CurrentPlayerProfile.SelectedCharacterId) 
                    && !string.IsNullOrEmpty(ViewModel.ProfileManager.CurrentPlayerProfile.SelectedVehicleId))
                {
                    ViewModel.ReloadEquipmentFromProfile();
                }

				ViewModel.LoadStoreItemsFilteredByCategory(StoreCategory.CharacterGearHead);
			}
		}
		
		/// <summary>
		/// Shows the neck gear.
		/// </summary>
		public void ShowNeckGear()
		{
			if(ViewModel != null)
			{
				DisablePreviousSectionBindings();

                /* 
                 * If the previously shown character differs from the character selected in the Store,
                 * clear the neck list to prevent loading item duplication. 
                 */
                if (!string.IsNullOrEmpty(cachedCharacterId) && String.Compare(cachedCharacterId, ViewModel.PlayerSelectedCharacter.Id, true) != 0)
                {
                    // neckBindings is only assigned in Awake when panelNeck is set.
                    for (int i = 0; i < neckBindings.Length; i++)
                    {
                        neckBindings[i].ClearDisplayList();
                    }
                }

				ToggleNeckBindings(true);
				
				if(panelManager != null && panelNeck != null)
				{
					panelManager.BringIn(panelNeck);
				}

                if (ViewModel != null && !ViewModel.IsSeparateStoreScene && ViewModel.ProfileManager != null
                    && !string.IsNullOrEmpty(ViewModel.ProfileManager.CurrentPlayerProfile.SelectedCharacterId) 
                    && !string.IsNullOrEmpty(ViewModel.ProfileManager.CurrentPlayerProfile.SelectedVehicleId))
                {
                    ViewModel.ReloadEquipmentFromProfile();
                }

				ViewModel.LoadStoreItemsFilteredByCategory(StoreCategory.CharacterGearNeck);
			}
		}
		
		/// <summary>
		/// Shows the body gear.
		/// </summary>
		public void ShowBodyGear()
		{
			if(ViewModel != null)
			{
				DisablePreviousSectionBindings();

                /* 
                 * If the previously shown character differs from the character selected in the Store,
                 * clear the body list to prevent loading item duplication. 
                 */
                if (!string.IsNullOrEmpty(cachedCharacterId) && String.Compare(cachedCharacterId, ViewModel.PlayerSelectedCharacter.Id, true) != 0)
                {
                    // bodyBindings is only assigned in Awake when panelBody is set.
                    for (int i = 0; i < bodyBindings.Length; i++)
                    {
                        bodyBindings[i].ClearDisplayList();
                    }
                }

				ToggleBodyBindings(true);
				
				if(panelManager != null && panelBody != null)
				{
					panelManager.BringIn(panelBody);
				}

                if (ViewModel != null && !ViewModel.IsSeparateStoreScene && ViewModel.ProfileManager != null 
                    && !string.IsNullOrEmpty(ViewModel.ProfileManager.CurrentPlayerProfile.SelectedCharacterId) 
                    && !string.IsNullOrEmpty(ViewModel.ProfileManager.CurrentPlayerProfile.SelectedVehicleId))
                {
                    ViewModel.ReloadEquipmentFromProfile();
                }

				ViewModel.LoadStoreItemsFilteredByCategory(StoreCategory.CharacterGearBody);
			}
		}
		
		/// <summary>
		/// Items the changed.
		/// </summary>
		protected override void ItemsChanged()
		{
            base.ItemsChanged();

			// reload and update all bindings
			if(ViewModel != null)
			{
				// Only the binding set matching the current filter is re-bound, and other
				// categories are ignored.
				switch(ViewModel.StoreItemsFilter)
				{
				case StoreCategory.Character:
					Bind(characterBindings, false);
					break;
					
				case StoreCategory.CharacterGearNeck:
					Bind(neckBindings, false);
					break;
					
				case StoreCategory.CharacterGearBody:
					Bind(bodyBindings, false);
					break;
					
				case StoreCategory.CharacterGearHead:
					Bind(headBindings, false);
					break;
				}
			}
		}

		/// <summary>
		/// Raises the destroy event.
		/// </summary>
		protected override void OnDestroy()
		{
			if(!IsDisposed)
			{
				EventAgregatorExtensions.GetEvent<StoreSectionLoadedEvent>(Quavarel.EventAggregator).Unsubscribe(OnStoreSectionLoaded);
			}

            base.OnDestroy();
        }

        #endregion

        #region Base Behaviour Methods

        /// <summary>
        /// Awake this instance.
        /// </summary>
        protected override void Awake()
        {
            // Passing true to GetComponentsInChildren also collects bindings on inactive children,
            // because the hidden panels are inactive at startup.
            base.Awake();

            if (panelCharacter != null)
            {
                characterBindings = panelCharacter.GetComponentsInChildren<ViewModelItemSourceBinding_UnityUI>(true);
            }

            if (panelHead != null)
            {
                headBindings = panelHead.GetComponentsInChildren<ViewModelItemSourceBinding_UnityUI>(true);
            }

            if (panelBody != null)
            {
                bodyBindings = panelBody.GetComponentsInChildren<ViewModelItemSourceBinding_UnityUI>(true);
            }

            if (panelNeck != null)
            {
                neckBindings = panelNeck.GetComponentsInChildren<ViewModelItemSourceBinding_UnityUI>(true);
            }
        }

        /// <summary>
        /// Disables the data model bindings for the last section displayed.
        /// </summary>
        protected override void DisablePreviousSectionBindings()
        {
            if (ViewModel != null)
            {
                // The filter still holds the category shown last, because the next section's load
                // has not run yet.
                switch (ViewModel.StoreItemsFilter)
                {
                    case StoreCategory.Character:
                        ToggleCharacterBindings(false);
                        break;

                    case StoreCategory.CharacterGearHead:
                        ToggleHeadBindings(false);
                        break;

                    case StoreCategory.CharacterGearNeck:
                        ToggleNeckBindings(false);
                        break;

                    case StoreCategory.CharacterGearBody:
                        ToggleBodyBindings(false);
                        break;
                }
            }
        }

		/// <summary>
		/// Start this instance.
		/// </summary>
		private void Start()
		{
			DisplayStoreElementArgument args = new DisplayStoreElementArgument();
			
			// The display event is published before this view subscribes, so a
			// StoreSectionLoadedEvent raised in response to it is not received here.
			EventAgregatorExtensions.GetEvent<DisplayStoreElementEvent>(Quavarel.EventAggregator).Publish(args);

            EventAgregatorExtensions.GetEvent<StoreSectionLoadedEvent>(Quavarel.EventAggregator).Subscribe(OnStoreSectionLoaded);
		}

        #endregion

        #region Event Handlers

        /// <summary>
        /// Raises the store section loaded event.
        /// </summary>
        /// <param name="storeSectionIndex">Store section index.</param>
        private void OnStoreSectionLoaded(int storeSectionIndex)
		{
			// The event carries a plain int that is cast to StoreSection.
			StoreSection storeSection = (StoreSection)storeSectionIndex;

			if(ViewModel != null && storeSection == StoreSection.Characters)
			{
				// The shared item list is cleared before reloading so entries from another section
				// do not remain.
				ViewModel.ClearStoreItemsList();
				
				switch(ViewModel.StoreItemsFilter)
				{
				case StoreCategory.CharacterGearHead:
					ShowHeadGear();
					break;
					
				case StoreCategory.CharacterGearNeck:
					ShowNeckGear();
					break;
					
				case StoreCategory.CharacterGearBody:
					ShowBodyGear();
					break;
					
				// Any filter that is not a gear category, including categories from other store
				// sections, falls back to showing the characters.
				default:
					ShowCharacters();
					break;
				}
			}
		}

        #endregion


		/// <summary>
		/// Toggles the character bindings.
		/// </summary>
		/// <param name="val">If set to <c>true</c> value.</param>
		private void ToggleCharacterBindings(bool val)
		{
			if(characterBindings != null)
			{
				for(int i = 0 ; i < characterBindings.Length ; i++)
				{
					characterBindings[i].ToggleDisplayListGameObjects(val);
				}
			}
		}
		
		/// <summary>
		/// Toggles the body bindings.
		/// </summary>
		/// <param name="val">If set to <c>true</c> value.</param>
		private void ToggleBodyBindings(bool val)
		{
			if(bodyBindings != null)
			{
				for(int i = 0 ; i < bodyBindings.Length ; i++)
				{
					bodyBindings[i].ToggleDisplayListGameObjects(val);
				}
			}
		}
		
		/// <summary>
		/// Toggles the neck bindings.
		/// </summary>
		/// <param name="val">If set to <c>true</c> value.</param>
		private void ToggleNeckBindings(bool val)
		{
			if(neckBindings != null)
			{
				for(int i = 0 ; i < neckBindings.Length ; i++)
				{
					neckBindings[i].ToggleDisplayListGameObjects(val);
				}
			}
		}
		
		/// <summary>
		/// Toggles the head bindings.
		/// </summary>
		/// <param name="val">If set to <c>true</c> value.</param>
		private void ToggleHeadBindings(bool val)
		{
			if(headBindings != null)
			{
				for(int i = 0 ; i < headBindings.Length ; i++)
				{
					headBindings[i].ToggleDisplayListGameObjects(val);
				}
			}
		}
	}
}
