using UnityEngine;

namespace QuaraVio.Core.Binding
{
    /// <summary>
    /// Fills a text target once with a localized value looked up by key and optional sheet title.
    /// </summary>
    public abstract class LocalizedBaseBinding : MonoBehaviour
    {
        [SerializeField]
        private string key;
        [SerializeField]
        private string sheetTitle;

        /// <summary>
        /// Guards so the lookup runs exactly once, whichever of Start or Update gets there first.
        /// </summary>
        private bool textUpdated;

        // Lifecycle methods -----------------------------------------------------

        protected virtual void SetValue(string value)
        {

        }

        // Update immediately once. This can't be done in Awake since
        // text hasn't need a chance to parse itself yet.
        protected virtual void Start()
        {
            if (!textUpdated)
            {
                UpdateText();
                textUpdated = true;
            }
        }

        // 'Reset' is only called in the editor. It is used as a sort of
        // "constructor" to get useful defaults.
        protected virtual void Reset()
        {
        }

        // Also run the update in an Update call. This ensures that it
        // is run at least once, since we don't know if Start will be called first.
        protected virtual void Update()
        {
            if (!textUpdated)
            {
                UpdateText();
                textUpdated = true;
            }
        }

        protected void UpdateText()
        {
            // With no key nothing is set and a message is logged each time this runs.
            if (string.IsNullOrEmpty(key))
            {
                Quavarel.Log(string.Format("No key definded for GameObject {0}.", gameObject.name));
                return;
            }

            // Empty sheet title falls back to the single-argument lookup.
            if (string.IsNullOrEmpty(sheetTitle))
            {
                SetValue(Quavarel.Language.Get(key));
            }
            else
            {
                SetValue(Quavarel.Language.Get(key, sheetTitle));
            }
        }
    }
}
