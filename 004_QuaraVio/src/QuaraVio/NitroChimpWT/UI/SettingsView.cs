using QuaraVio.Core;
using UnityEngine;

namespace QuaraVio.NitroChimpWT.UI
{
    /// <summary>
    /// The settings panel, opened from the map and from the race's pause menu; registered as the
    /// container's SettingsView singleton.
    /// </summary>
    public class SettingsView : BaseView
    {
        [SerializeField]
        private SettingsIntegration settingsIntegration;

        protected override void Awake()
        {
            base.Awake();

            if (settingsIntegration == null)
            {
                settingsIntegration = GetComponentInChildren<SettingsIntegration>(true);
            }

            Quavarel.RegisterSingleton<SettingsView>(this);
        }

        protected override void OnDestroy()
        {
            if (!IsDisposed && ReferenceEquals(Quavarel.GetSingleton<SettingsView>(), this))
            {
                Quavarel.UnregisterSingleton<SettingsView>();
            }

            base.OnDestroy();
        }

        /// <summary>
        /// Brings the panel in with the current settings.
        /// </summary>
        public void ShowPanel()
        {
            Bind();

            if (settingsIntegration != null)
            {
                settingsIntegration.BringIn();
            }
        }
    }
}
