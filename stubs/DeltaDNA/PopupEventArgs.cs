// Stand-in for the DeltaDNA SDK's PopupEventArgs: the argument of a popup's Dismiss and Action
// events (IPopup, in the project's DeltaDNA folder).
using System;

namespace DeltaDNA
{
    public class PopupEventArgs : EventArgs
    {
    }
}
