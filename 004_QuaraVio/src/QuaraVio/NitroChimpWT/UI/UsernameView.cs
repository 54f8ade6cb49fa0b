/*
 * Shows and hides the username prompt, switching a background object and an integration panel
 * together with the main panel. Hiding saves the name through the shared map view model at most
 * once, tracked by the ShowUsername player preference. The view registers itself as a singleton in
 * Awake, so other code can resolve it and open the prompt.
 */
using QuaraVio.Core;
using QuaraVio.NitroChimpWTCore.Model;
using UnityEngine;
using QuaraVio.ObmeZaWT;
using QuaraVio.ObmeZaWT.UI;

namespace QuaraVio.NitroChimpWT.UI
{
    public class UsernameView : BaseView
    {
        [SerializeField]
        private UIPanel panel;
        
        [SerializeField]
        private GameObject background;

        public UserNamePanelIntegration userNamePanelIntegration;

        UsernameViewModel usernameViewModel = null;
        /// <summary>
        /// Re-resolves when the cached model is missing or disposed. A model that is disposed at
        /// resolve time is discarded and null is returned.
        /// </summary>
        public UsernameViewModel UsernameViewModel
        {
            get {
                if (usernameViewModel == null || (usernameViewModel != null && usernameViewModel.IsDisposed))
                {

                    if (Quavarel.CanResolve<UsernameViewModel>())
                    {
                        usernameViewModel = Quavarel.Resolve<UsernameViewModel>();

                        if (usernameViewModel != null && usernameViewModel.IsDisposed)
                        {
                            usernameViewModel = null;
                        }
                    }
                    else
                    {
                        usernameViewModel = null;
                    }
                }
                return usernameViewModel;
            }
        }

        ObmeZaWT.UI.MapView mapView;
        /// <summary>
        /// Returns the static MapView.Instance on every read rather than caching it.
        /// </summary>
        public MapView MapView
        {
            get { 
                return MapView.Instance;
            }
        }

        MapViewModel mapViewmodel;
        /// <summary>
        /// Returns the static MapViewModel.Instance on every read. HidePanel relies on it being
        /// non-null before saving.
        /// </summary>
        public MapViewModel MapViewmodel
        {
            get { 
                return MapViewModel.Instance;
            }
        }
        protected override void Awake()
        {
            base.Awake();
            Quavarel.RegisterSingleton<UsernameView>(this);
        }
        /// <summary>
        /// The panel and the integration frame are both brought in. The background is switched on
        /// only if one is assigned.
        /// </summary>
        public void ShowPanel()
        {
            panel.BringIn();
            if (background != null)
            {
                background.SetActive(true);
            }

            if (UsernameViewModel != null)
            {
                this.UsernameViewModel.Pause();
                this.UsernameViewModel.Unpause();
            }

            userNamePanelIntegration.BringIn();
        }

        public void HidePanel()
        {
            panel.Dismiss();
            if (background != null)
            {
                background.SetActive(false);
            }

            if (UsernameViewModel != null)
            {
                this.UsernameViewModel.Unpause();
            }
            // The name is saved only once, on the first hide with a network connection and a map
            // view model present.
            if (PlayerPrefs.GetInt("ShowUsername", 0) == 0 && Application.internetReachability != NetworkReachability.NotReachable && MapViewmodel != null)
            {
                MapViewmodel.SaveName();
                // Set only when the save was made, so a prompt closed offline is saved by a later
                // hide.
                PlayerPrefs.SetInt("ShowUsername", 1);
            }

            userNamePanelIntegration.Dismiss();
        }

        void ShowTutorialFirstTime()
        {
            MapView.ShowTutorial();
        }

        /// <summary>
        /// Asks the username view model to open the on-screen keyboard. Nothing happens if no model
        /// resolves.
        /// </summary>
        public void Keyboard()
        {
            if (this.UsernameViewModel != null)
            {
                this.UsernameViewModel.CallKeyboard();
            }
        }
    }
}
