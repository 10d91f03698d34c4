/*
 * Forwards each PIN-pad handler to a SignInPINViewModel built with this view and the hosting
 * MySpacePage. NavigateToTramits asks that page to show the dashboard, passing the appointment id
 * stored at construction.
 */
#region Dependencies

using DralaNor.ViewModels;
using Microsoft.Maui.Controls;
using System;
using System.Threading.Tasks;

#endregion Dependencies

namespace DralaNor.Views
{
    /// <summary>
    /// PIN pad shown in MySpacePage while the app is locked; a valid PIN opens the dashboard, and
    /// the appointment passed in when a notification or link gave one.
    /// </summary>
    public partial class SignInPINView : ContentView
    {
        private MySpacePage ContentPageDelegate;
        private string OpenAppointmentId;
        private SignInPINViewModel vm;

        /// <summary>
        /// The view model gets both this view and the page. BindingContext is set before
        /// InitializeComponent so bindings resolve against it.
        /// </summary>
        public SignInPINView(MySpacePage contentPageDelegate, string openAppointmentId)
        {
            ContentPageDelegate = contentPageDelegate;
            OpenAppointmentId = openAppointmentId;
            vm = new SignInPINViewModel(this, contentPageDelegate);
            BindingContext = vm;
            InitializeComponent();
        }

        /// <summary>
        /// Completes at once after the page has swapped its content to the dashboard.
        /// </summary>
        public Task NavigateToTramits()
        {
            ContentPageDelegate.ShowTramits(OpenAppointmentId);
            return Task.CompletedTask;
        }

        /// <summary>
        /// The handlers only forward to the view model, so PIN handling lives there.
        /// </summary>
        void BackspacePressed(object sender, EventArgs args)
        {
            vm.BackspacePressed();
        }

        void EnterPressed(object sender, EventArgs args)
        {
            vm.EnterPressed();
        }

        void ForgotPIN(object sender, EventArgs args)
        {
            vm.showForgotPinPopUp();
        }
    }

    /// <summary>
    /// Carries an appointment id, a reference id and a NavigationPage; nothing in this view reads
    /// them.
    /// </summary>
    public class OnUnlockCallbackEventArgs : System.EventArgs
    {
        public string AppointmentId { get; set; }
        public string ReferenceId { get; set; }

        public NavigationPage NavigationPage { get; set; }
    }
}
