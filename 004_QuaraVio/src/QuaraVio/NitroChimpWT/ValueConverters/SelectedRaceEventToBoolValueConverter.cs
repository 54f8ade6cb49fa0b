/*
 * Converts a bound value to true only when it is the same RaceEvent object that the event view
 * model currently has selected. Any other input, a null selection, or a missing view model gives
 * false.
 */
using QuaraVio.Core;
using QuaraVio.Core.Binding;
using QuaraVio.NitroChimpWTCore.Model;
using UnityEngine;

namespace QuaraVio.NitroChimpWT.ValueConverters
{
    [AddComponentMenu("NitroChimpWT/Value Converters/Selected Race Event to Bool")]
    public class SelectedRaceEventToBoolValueConverter : ValueConverterBase
    {
        EventViewModel dataContext;
        /// <summary>
        /// Resolved once and then cached for the converter's lifetime. Unlike the views' accessors,
        /// it does not check whether the model has been disposed.
        /// </summary>
        protected EventViewModel DataContext
        {
            get
            {
                if (dataContext == null)
                {
                    if (Quavarel.CanResolve<EventViewModel>())
                    {
                        dataContext = Quavarel.Resolve<EventViewModel>();
                    }
                }

                return dataContext;
            }
        }


        public override object ConvertTo(object originalValue)
        {
            if (this.DataContext != null)
            {
                if (originalValue is RaceEvent)
                {
                    if (DataContext.RaceEvent != null)
                    {
                        // One side is typed as object, so this is a reference comparison. A
                        // distinct RaceEvent with equal contents still gives false.
                        if (DataContext.RaceEvent == originalValue)
                        {
                            return true;
                        }
                        return false;
                    }
                    return false;
                }
                return false;
            }

            return false;
        }
    }
}
