/*
 * Test buttons that open dialogs through an IDialogBox resolved from Quavarel, using literal or
 * localized titles, messages and button labels. The title tests route the dialog's outcome to
 * Confirm.
 */
using UnityEngine;

using QuaraVio.Contracts.UI;
using QuaraVio.Core;

public class TestDialogBox : MonoBehaviour
{
    IDialogBox dialogBox;

    /// <summary>
    /// Resolved on first use, then cached. The buttons dereference it directly, so an IDialogBox
    /// must be registered with Quavarel.
    /// </summary>
    public IDialogBox DialogBox
    {
        get
        {
            if (dialogBox == null && Quavarel.CanResolve<IDialogBox>())
            {
                dialogBox = Quavarel.Resolve<IDialogBox>();
            }
            return dialogBox;
        }
    }

    public void Button1()
    {
        DialogBox.ShowDialog("Alert", "Hola Mundo", true, true, Quavarel.Language.Get("OK", "General"), true, Quavarel.Language.Get("CANCEL", "General"), false, true, null); //null is the same as a 'do nothing'
    }

    public void Button2()
    {
        // The title and message come from the EndgameM1 localization section, while the button
        // labels come from General.
        DialogBox.ShowDialog(
            Quavarel.Language.Get("EGM1_ALERT_TITLE", "EndgameM1"),
            Quavarel.Language.Get("EGM1_ALERT_MSG", "EndgameM1"),
            false, true,
            Quavarel.Language.Get("OK", "General"), true,
            Quavarel.Language.Get("CANCEL", "General"), false, true, null);
    }

    public void TitleButton()
    {
        // The callback is an Action<bool>, so Confirm receives the dialog's boolean outcome.
        DialogBox.ShowDialog("title test", "Hola Mundo", true, true, Quavarel.Language.Get("OK", "General"), true, Quavarel.Language.Get("CANCEL", "General"), false, true, new System.Action<bool>(Confirm));
    }

    public void NoTitleButton()
    {
        // An empty title exercises the dialog without a title, for comparison with TitleButton.
        DialogBox.ShowDialog(string.Empty, "Hola Mundo", true, true, Quavarel.Language.Get("OK", "General"), true, Quavarel.Language.Get("CANCEL", "General"), false, true, new System.Action<bool>(Confirm));
    }

    void Confirm(bool confirm)
    {
        if (confirm)
        {
        }
    }

}
