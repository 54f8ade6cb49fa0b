/*
 * Popup contract: Prepare takes a string-keyed configuration, then Show and Close display and
 * remove the popup. Before and after events surround those stages, while Dismiss and Action carry
 * PopupEventArgs.
 */
using System;
using System.Collections.Generic;

namespace DeltaDNA {
    public interface IPopup {
        // Events
        event EventHandler BeforePrepare;
        event EventHandler AfterPrepare;
        event EventHandler BeforeShow;
        event EventHandler BeforeClose;
        event EventHandler AfterClose;
        event EventHandler<PopupEventArgs> Dismiss;
        event EventHandler<PopupEventArgs> Action;

        // Methods
        void Prepare(Dictionary<string, object> configuration);
        void Show();
        void Close();
        void OnDismiss(PopupEventArgs eventArgs);
        void OnAction(PopupEventArgs eventArgs);
    }
}
