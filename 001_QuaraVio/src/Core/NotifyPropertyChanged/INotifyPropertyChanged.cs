/*
 * Lets an object raise a property-change notification and expose IsNotifyngPropertyChange and
 * IsDisposed flags.
 */
using UnityEngine;

namespace QuaraVio.Core.NotifyPropertyChanged
{
    public interface INotifyPropertyChanged
    {
        bool IsNotifyngPropertyChange { get; }
        void NotifyPropertyChanged();
        bool IsDisposed { get; }
    }
}
