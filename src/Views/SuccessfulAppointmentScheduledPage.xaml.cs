/*
 * Confirms a scheduled appointment, trims the navigation history, and returns to the root page on
 * skip.
 */
using DralaNor.Views.Shared;

namespace DralaNor.Views;

public partial class SuccessfulAppointmentScheduledPage : ELNELORContentPage
{
    public SuccessfulAppointmentScheduledPage()
	{
		InitializeComponent();
        NavigationPage.SetHasNavigationBar(this, false);
        MainThread.BeginInvokeOnMainThread(() =>
        {
            // Walks from index Count-2 down to 1, so the root and the top page stay; with four
            // pages, indexes 2 and 1 are removed.
            for (int i = Application.Current.MainPage.Navigation.NavigationStack.Count - 2; i > 0; i--)
                Application.Current.MainPage.Navigation.RemovePage(Application.Current.MainPage.Navigation.NavigationStack[i]);
        });
    }

    private async void skipPage(object sender, EventArgs e)
    {
        principalGrid.GestureRecognizers.Clear();
        await Application.Current.MainPage.Navigation.PopToRootAsync();
    }
}
