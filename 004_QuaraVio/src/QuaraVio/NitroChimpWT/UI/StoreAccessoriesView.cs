/*
 * Drives the four accessory sections of the store: characters, head, neck and body gear. Each
 * section is a UIPanel whose child ViewModelItemSourceBinding components are collected once in
 * Awake. Opening a section first hides the lists of the section named by the view model's
 * StoreItemsFilter, then shows the new section's lists, brings its panel in and loads items of its
 * category. ItemsChanged then binds the list that matches the filter. On Start the view publishes
 * a DisplayStoreElementEvent, then either opens a section at once in a separate store scene or
 * waits for StoreSectionLoadedEvent index 5.
 */
using System;
using QuaraVio.Core;
using QuaraVio.Core.Binding;
using QuaraVio.NitroChimpWT.Adapters.Store;
using QuaraVio.NitroChimpWTCore.Events;
using QuaraVio.NitroChimpWTCore.Model;
using UnityEngine;
using QuaraVio.Contracts.Trace;


namespace QuaraVio.NitroChimpWT.UI
{
    [AddComponentMenu("NitroChimpWT/UI/Store accessories View")]
    public class StoreAccessoriesView : StorePanelBaseView
    {
        [SerializeField] private UIPanelManager panelManager;
        /// <summary>
        /// When assigned, each section panel supplies the binding array for its section in Awake.
        /// </summary>
        [SerializeField] private UIPanel panelCharacter;
        [SerializeField] private UIPanel panelHead;
        [SerializeField] private UIPanel panelNeck;
        [SerializeField] private UIPanel panelBody;

        public UIPanel bottomToolbar;

        /// <summary>
        /// Id of the character that was selected when ShowCharacters last ran. The gear sections
        /// compare it to the current selection, ignoring case, and clear their old lists when it
        /// differs; while it is empty, no clearing happens.
        /// </summary>
        private string cachedCharacterId;

        private ViewModelItemSourceBinding[] characterBindings { get; set; }
        private ViewModelItemSourceBinding[] headBindings { get; set; }
        private ViewModelItemSourceBinding[] neckBindings { get; set; }
        private ViewModelItemSourceBinding[] bodyBindings { get; set; }

        /// <summary>
        /// Shows the characters available for purchase
        /// </summary>
        public void ShowCharacters()
        {
            if (ViewModel != null)
            {
                // Runs before the new category loads, because it chooses the section to hide from
                // StoreItemsFilter.
                DisablePreviousSectionBindings();

                // Sets the reference character that the gear sections later compare against.
                this.cachedCharacterId = ViewModel.PlayerSelectedCharacter.Id;

                ToggleCharacterBindings(true);
                if (panelManager != null && panelCharacter != null)
                {
                    panelManager.BringIn(panelCharacter);
                }

                // Equipment is reloaded from the profile only outside a separate store scene, and
                // only when the player profile has both a character and a vehicle selected.
                if (ViewModel != null && !ViewModel.IsSeparateStoreScene && ViewModel.ProfileManager != null && !string.IsNullOrEmpty(ViewModel.ProfileManager.CurrentPlayerProfile.SelectedCharacterId) && !string.IsNullOrEmpty(ViewModel.ProfileManager.CurrentPlayerProfile.SelectedVehicleId))
                {
                    ViewModel.ReloadEquipmentFromProfile();
                }
                // The category load comes last, after this section's lists are switched on and its
                // panel is brought in.
                ViewModel.LoadStoreItemsFilteredByCategory(StoreCategory.Character);
            }
        }

        /// <summary>
        /// Only the bottom toolbar moves; the section panels are left as they are.
        /// </summary>
        public void BringIn()
        {
            bottomToolbar.BringIn();
        }

        public void Dismiss()
        {
            bottomToolbar.Dismiss();
        }

        /// <summary>
        /// Shows the head gear section of the accessories view
        /// </summary>
        public void ShowHeadGear()
        {
            if (ViewModel != null)
            {
                DisablePreviousSectionBindings();
                // For example, a cached "Rex" against a current "rex" compares equal and nothing
                // is cleared. A different id clears each head binding's display list, so items
                // from the earlier character don't stay on screen.
                if (!string.IsNullOrEmpty(cachedCharacterId) && string.Compare(this.cachedCharacterId, ViewModel.PlayerSelectedCharacter.Id, true) != 0)
                {
                    for(int i = 0; i < this.headBindings.Length; ++i)
                        this.headBindings[i].ClearDisplayList();
                }

                ToggleHeadBindings(true);
                if (panelManager != null && panelHead != null)
                {
                    panelManager.BringIn(panelHead);
                }

                if (ViewModel != null && !ViewModel.IsSeparateStoreScene && ViewModel.ProfileManager != null && !string.IsNullOrEmpty(ViewModel.ProfileManager.CurrentPlayerProfile.SelectedCharacterId) && !string.IsNullOrEmpty(ViewModel.ProfileManager.CurrentPlayerProfile.SelectedVehicleId))
                {
                    ViewModel.ReloadEquipmentFromProfile();

                }
                ViewModel.LoadStoreItemsFilteredByCategory(StoreCategory.CharacterGearHead);
            }
        }

        /// <summary>
        /// Shows the neck gear section of the garage view
        /// </summary>
        public void ShowNeckGear()
        {
            if (ViewModel != null)
            {
                DisablePreviousSectionBindings();

                // Same stale-list clearing as the head section, for the neck bindings.
                if (!string.IsNullOrEmpty(cachedCharacterId) && string.Compare(this.cachedCharacterId, ViewModel.PlayerSelectedCharacter.Id, true) != 0)
                {
                    for (int i = 0; i < this.neckBindings.Length; ++i)
                        this.neckBindings[i].ClearDisplayList();
                }

                ToggleNeckBindings(true);
                if (panelManager != null && panelNeck != null)
                {
                    panelManager.BringIn(panelNeck);
                }
                if (ViewModel != null && !ViewModel.IsSeparateStoreScene && ViewModel.ProfileManager != null && !string.IsNullOrEmpty(ViewModel.ProfileManager.CurrentPlayerProfile.SelectedCharacterId) && !string.IsNullOrEmpty(ViewModel.ProfileManager.CurrentPlayerProfile.SelectedVehicleId))
                {
                    ViewModel.ReloadEquipmentFromProfile();
                }
                ViewModel.LoadStoreItemsFilteredByCategory(StoreCategory.CharacterGearNeck);
            }
        }

        /// <summary>
        /// Shows the body gear section of the garage view
        /// </summary>
        public void ShowBodyGear()
        {
            if (ViewModel != null)
            {
                DisablePreviousSectionBindings();

                // Same stale-list clearing for the body bindings.
                if (!string.IsNullOrEmpty(cachedCharacterId) && string.Compare(this.cachedCharacterId, ViewModel.PlayerSelectedCharacter.Id, true) != 0)
                {
                    for (int i = 0; i < this.bodyBindings.Length; ++i)
                        this.bodyBindings[i].ClearDisplayList();
                }
                ToggleBodyBindings(true);
                if (panelManager != null && panelBody != null)
                {
                    panelManager.BringIn(panelBody);
                }
                if (ViewModel != null && !ViewModel.IsSeparateStoreScene && ViewModel.ProfileManager != null && !string.IsNullOrEmpty(ViewModel.ProfileManager.CurrentPlayerProfile.SelectedCharacterId) && !string.IsNullOrEmpty(ViewModel.ProfileManager.CurrentPlayerProfile.SelectedVehicleId))
                {
                    ViewModel.ReloadEquipmentFromProfile();
                }
                ViewModel.LoadStoreItemsFilteredByCategory(StoreCategory.CharacterGearBody);
            }
        }

        /// <summary>
        /// Binds only the section that matches the current filter, always with false as the second
        /// argument. Any other category binds nothing beyond the base handling.
        /// </summary>
        protected override void ItemsChanged()
        {
            base.ItemsChanged();

            if (ViewModel != null)
            {
                switch (ViewModel.StoreItemsFilter)
                {
                    case StoreCategory.Character:
                        Bind(this.characterBindings, false);
                        break;
                    case StoreCategory.CharacterGearNeck:
                        Bind(this.neckBindings, false);
                        break;
                    case StoreCategory.CharacterGearBody:
                        Bind(this.bodyBindings, false);
                        break;
                    case StoreCategory.CharacterGearHead:
                        Bind(this.headBindings, false);
                        break;
                }
            }
        }

        protected override void Awake()
        {
            base.Awake();

            if (panelCharacter != null)
            {
                // Passing true includes inactive children, so bindings under panels that are not
                // showing yet are collected too.
                this.characterBindings = panelCharacter.GetComponentsInChildren<ViewModelItemSourceBinding>(true);
            }

            if (panelHead != null)
            {
                this.headBindings = panelHead.GetComponentsInChildren<ViewModelItemSourceBinding>(true);
            }

            if (panelBody != null)
            {
                this.bodyBindings = panelBody.GetComponentsInChildren<ViewModelItemSourceBinding>(true);
            }

            if (panelNeck != null)
            {
                this.neckBindings = panelNeck.GetComponentsInChildren<ViewModelItemSourceBinding>(true);
            }
        }

        /// <summary>
        /// Hides the lists of whichever of the four sections the filter names; any other filter
        /// value hides nothing.
        /// </summary>
        protected override void DisablePreviousSectionBindings()
        {
            if (ViewModel != null)
            {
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

        protected override void OnDestroy()
        {
            // The subscription is made only when Start takes the non-separate-scene branch; the
            // unsubscribe step is skipped once this object is disposed.
            if (!IsDisposed)
            {
                Quavarel.EventAggregator.GetEvent<StoreSectionLoadedEvent>().Unsubscribe(this.OnStoreSectionLoaded);
            }
            base.OnDestroy();
        }

        private void Start()
        {    
            // Published with a default argument before any section opens; StoreCameraView answers
            // this event by choosing its camera target from LoadPreRaceDetail.
            var arguments = new DisplayStoreElementArgument();
            Quavarel.EventAggregator.GetEvent<DisplayStoreElementEvent>().Publish(arguments);
            // In a separate store scene the section comes straight from the current filter, and
            // any other value opens characters. Otherwise opening waits for the store to report
            // its loaded section.
            if (ViewModel != null && ViewModel.IsSeparateStoreScene)
            {
                switch (ViewModel.StoreItemsFilter)
                {
                    case StoreCategory.Character:
                        ShowCharacters();
                        break;
                    case StoreCategory.CharacterGearHead:
                        ShowHeadGear();
                        break;
                    case StoreCategory.CharacterGearNeck:
                        ShowNeckGear();
                        break;
                    case StoreCategory.CharacterGearBody:
                        ShowBodyGear();
                        break;
                    default:
                        ShowCharacters();
                        break; 
                }
            }
            else
            {
                Quavarel.EventAggregator.GetEvent<StoreSectionLoadedEvent>().Subscribe(this.OnStoreSectionLoaded);
            }
        }

        private void OnStoreSectionLoaded(int storeSectionIndex)
        {
                // Every other section index is ignored by this view.
                if (storeSectionIndex == 5 && ViewModel != null) // Accessories panel
                {                    
                    // The item list is emptied before a section is rebuilt from the filter.
                    ViewModel.ClearStoreItemsList();

                    string analyticsEvent = string.Empty;
                    // The filter decides both the section that reopens and the analytics tag.
                    // Character and any unlisted filter fall to the character tab.
                    switch (ViewModel.StoreItemsFilter)
                    {
                        case StoreCategory.CharacterGearHead:
                            analyticsEvent = "menu_garage_tab_helmets";
                            ShowHeadGear();
                            break;
                        case StoreCategory.CharacterGearNeck:
                            analyticsEvent = "menu_garage_tab_accessory";
                            ShowNeckGear();
                            break;
                        case StoreCategory.CharacterGearBody:
                            analyticsEvent = "menu_garage_tab_suits";
                            ShowBodyGear();
                            break;
                        default:
                            ShowCharacters();
                            analyticsEvent = "menu_garage_tab_character";
                            break;
                    }

                    Quavarel.LogAnalytic(analyticsEvent, null);
                }
        }
            
        /// <summary>
        /// Shows or hides the display-list objects of every character binding; the three Toggle
        /// methods below do the same for their own arrays.
        /// </summary>
        private void ToggleCharacterBindings(bool val)
        {
            //characters
            for (int itemPanelIndex = 0; itemPanelIndex < this.characterBindings.Length; itemPanelIndex++)
            {
                this.characterBindings[itemPanelIndex].ToggleDisplayListGameObjects(val);
            }
        }

        private void ToggleBodyBindings(bool val)
        {
            for (int itemPanelIndex = 0; itemPanelIndex < this.bodyBindings.Length; itemPanelIndex++)
            {
                this.bodyBindings[itemPanelIndex].ToggleDisplayListGameObjects(val);
            }
        }

        private void ToggleNeckBindings(bool val)
        {
            for (int itemPanelIndex = 0; itemPanelIndex < this.neckBindings.Length; itemPanelIndex++)
            {
                this.neckBindings[itemPanelIndex].ToggleDisplayListGameObjects(val);
            }
        }

        private void ToggleHeadBindings(bool val)
        {
            for (int itemPanelIndex = 0; itemPanelIndex < this.headBindings.Length; itemPanelIndex++)
            {
                this.headBindings[itemPanelIndex].ToggleDisplayListGameObjects(val);
            }
        }

    }
}
