/*
 * Popup view that sizes its height to fill the device screen when it is constructed.
 */
using DralaNor.Translations;

namespace DralaNor.Views.MySpace;

public partial class ForgotPinPopUp : ContentView
{
	public ForgotPinPopUp()
	{
        InitializeComponent();
        // Pixels divided by density give device-independent units, e.g. 2400 at density 3 is 800.
        HeightRequest = DeviceDisplay.MainDisplayInfo.Height / DeviceDisplay.MainDisplayInfo.Density;
    }
}
