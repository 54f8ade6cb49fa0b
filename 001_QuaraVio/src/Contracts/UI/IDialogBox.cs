/*
 * Contract for the confirm dialog. Its overloads range from a message alone to full control over
 * the title, the captions, which buttons show and dismissal. Each overload takes unpauseOnHide and
 * hands the user's choice back as a bool through confirmAction.
 */
using System;

namespace QuaraVio.Contracts.UI
{
    /// <summary>
    /// The confirm dialog: shows a message with ok and cancel buttons and reports the choice.
    /// </summary>
    public interface IDialogBox
    {
        bool IsDisposed { get; }
        void ShowDialog(string title, string message, string okCaption, string cancelCaption, bool unpauseOnHide, Action<bool> confirmAction);
        void ShowDialog(string title, string message, bool onlyOneButton, bool okButton, string okCaption, bool cancelButton, string cancelCaption, bool unpauseOnHide, Action<bool> confirmAction);
        /// <summary>
        /// Same as the overload above, plus dismissPanel.
        /// </summary>
        void ShowDialog(string title, string message, bool onlyOneButton, bool okButton, string okCaption, bool cancelButton, string cancelCaption, bool unpauseOnHide, bool dismissPanel, Action<bool> confirmAction);
        void ShowDialog(string message, bool unpauseOnHide, Action<bool> confirmAction);
        void ShowDialog(string message, bool unpauseOnHide, bool onlyOneButton, Action<bool> confirmAction);
        void CancelDialog();
        void HideDialog();
    }
}
