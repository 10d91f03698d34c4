/*
 * Confirmation page shown without a navigation bar. Its back action returns two levels by removing
 * the page beneath it and then popping itself.
 */
using DralaNor.Views.Shared;
using Microsoft.Maui.Controls.Xaml;

namespace DralaNor.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class SuccessContactMessageSend : ELNELORContentPage
{
	public SuccessContactMessageSend()
    {
        NavigationPage.SetHasNavigationBar(this, false);
        InitializeComponent ();
    }

    private async void goBack(object sender, EventArgs e) {
        // With stack [A, B, this], index 1 removes B, then PopAsync lands on A.
        int penultimateIndex = (Application.Current.MainPage.Navigation.NavigationStack.Count - 2);
        Application.Current.MainPage.Navigation.RemovePage(Application.Current.MainPage.Navigation.NavigationStack[penultimateIndex]);
        await Application.Current.MainPage.Navigation.PopAsync();
    }
}
