#region Dependencies

using Microsoft.Maui.Controls;
using System;

#endregion Dependencies

namespace DralaNor.Views
{
    /// <summary>
    /// Carries the appointment, reference and navigation to use after unlocking; all of them may be
    /// null.
    /// </summary>
    public class OnUnlockCallbackEventArgs : System.EventArgs
    {
        public string AppointmentId { get; set; }
        public string ReferenceId { get; set; }

        public NavigationPage NavigationPage { get; set; }
    }
}
