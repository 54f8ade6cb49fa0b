/*
 * Opens the level-up panel when a bound view-model value converts to true.
 */
using QuaraVio.Core;
using QuaraVio.Core.Binding;
using QuaraVio.Contracts.UI;
using UnityEngine;

namespace QuaraVio.NitroChimpWT
{
    /// <summary>
    /// Binds a property through an optional converter and, on a true result, tells the assigned
    /// LevelUpView to bring in its panel.
    /// </summary>
    public class ViewModelExecuteLevelUpBinding : ViewModelPropertyBaseBinding
    {
        #region Private Variables
        [SerializeField]
        private LevelUpView levelUpView;
        [SerializeField]
        private ValueConverterBase valueConverter;
        #endregion
        
        #region Protected Properties
        protected override IValueConverter ValueConverter
        {
            get
            {
                return valueConverter;
            }
        }

        protected override bool IsUpdateable
        {
            get
            {
                // Without a view assigned, AssignValue does nothing.
                return this.levelUpView != null;
            }
        }
        #endregion

        #region Main Methods
        protected override void AssignValue(object result)
        {
            if (IsUpdateable && result is bool)
            {
                bool resultBool = (bool)result;

                // Only true acts; false leaves the panel as it is, so this binding never hides it.
                if (resultBool)
                {
                    this.levelUpView.BringInLevelUpPanel();
                }
            }
        }
        protected override void OnDestroy()
        {
            // Only forwards to the base cleanup.
            base.OnDestroy();
        }
        #endregion
    }
}
