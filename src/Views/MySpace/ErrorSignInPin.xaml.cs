/*
 * Full-screen error view for PIN sign-in that passes its forgot-PIN action to whichever view model
 * is bound.
 */
using DralaNor.ViewModels;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Graphics;
using CommunityToolkit.Maui.Alerts;

namespace DralaNor.Views.MySpace;

public partial class ErrorSignInPin : ContentView
{
	public ErrorSignInPin()
	{
        InitializeComponent();
        // Divides the main display's pixel height by its density to get device-independent units,
        // so the view's height matches the screen.
        HeightRequest = DeviceDisplay.MainDisplayInfo.Height / DeviceDisplay.MainDisplayInfo.Density;
    }

    public async void ForgotPIN(object sender, EventArgs args)
    {
        // Any binding context that is not SignInPINViewModel is cast to LockScreenViewModel.
        if (BindingContext.GetType().ToString() == "DralaNor.ViewModels.SignInPINViewModel")
        {
            ((SignInPINViewModel)BindingContext).showForgotPinPopUp();
        }
        else 
        {
            ((LockScreenViewModel)BindingContext).showForgotPinPopUp();
        }
    }
}
