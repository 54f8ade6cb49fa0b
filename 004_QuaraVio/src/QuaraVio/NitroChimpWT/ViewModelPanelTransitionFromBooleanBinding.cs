/*
 * Shows or hides a UIPanel from a bound boolean, optionally inverted. Start dismisses the panel.
 * AssignValue tracks PanelBroughtIn and starts a transition only when the value changes, stopping
 * any pending one first, so repeated equal values do nothing. Both transitions wait one frame, and
 * dismissing waits transitionDelay seconds more.
 */
using QuaraVio.Contracts.UI;
using QuaraVio.Core;
using QuaraVio.Core.Binding;
using System.Collections;
using UnityEngine;

namespace QuaraVio.NitroChimpWT
{
    [AddComponentMenu("NitroChimpWT/UI/ViewModel Panel transitions binding")]
    public class ViewModelPanelTransitionFromBooleanBinding : ViewModelPropertyBaseBinding
    {
        #region FieldsNotSerialized

        [SerializeField]
        private UIPanel targetObject;

        [SerializeField]
        private float transitionDelay;

        [SerializeField]
        private ValueConverterBase valueConverter;

        [SerializeField]
        private bool inverse;

        private Coroutine transitionRoutine;

        #endregion FieldsNotSerialized

        #region Properties

        /// <summary>
        /// Records the last requested state and is set at once, before the coroutine runs, so it
        /// can lead the panel's visible state by a frame or more. It starts false, matching the
        /// Dismiss in Start.
        /// </summary>
        public bool PanelBroughtIn { get; protected set; }

        protected override IValueConverter ValueConverter => this.valueConverter;

        protected override bool IsUpdateable
        {
            get { return targetObject != null; }
        }

        #endregion Properties

        #region Methods

        protected override void AssignValue(object result)
        {
            if (!this.IsUpdateable)
            {
                return;
            }

            // Non-bool results, null included, are ignored, so any converter used must produce a
            // bool.
            if (result is bool)
            {
                bool convertedValue = (bool)result;

                if (this.inverse) convertedValue = !convertedValue;

                if (convertedValue == true)
                {
                    if (this.PanelBroughtIn == false)
                    {
                        Quavarel.Log("Panel Transition From Boolean Binding bring in");
                        PanelBroughtIn = true;
                        // Any pending transition is stopped before the new one starts.
                        if (transitionRoutine != null) StopCoroutine(transitionRoutine);
                        transitionRoutine = StartCoroutine(BringInPanelDelayed());
                    }
                }
                else
                {
                    if (this.PanelBroughtIn == true)
                    {
                        Quavarel.Log("Panel Transition From Boolean Binding dismiss");
                        PanelBroughtIn = false;
                        if (transitionRoutine != null) StopCoroutine(transitionRoutine);
                        transitionRoutine = StartCoroutine(DismissPanelDelayed());
                    }
                }
            }
        }

        private void Start()
        {
            // PanelBroughtIn is not changed here, so it stays false.
            if (targetObject) targetObject.Dismiss();
        }

        private IEnumerator DismissPanelDelayed()
        {
            yield return null;

            // Checked again after the first frame, since the panel may have been destroyed in the
            // meantime.
            if (targetObject != null)
            {
                // Only dismissing uses transitionDelay; bringing the panel in happens after a
                // single frame.
                yield return new WaitForSeconds(transitionDelay);

                targetObject.Dismiss();
            }
        }

        private IEnumerator BringInPanelDelayed()
        {
            yield return null;

            if (targetObject != null)
            {
                targetObject.BringIn();
            }
        }

        #endregion Methods
    }
}
