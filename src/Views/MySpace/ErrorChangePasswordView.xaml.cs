/*
 * A compiled XAML view whose event handler pushes a new contact page onto the current main page's
 * navigation stack.
 */
using Microsoft.Maui.Controls.Xaml;

namespace DralaNor.Views.MySpace;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class ErrorChangePasswordView : ContentView
{
	public ErrorChangePasswordView()
	{
		InitializeComponent();
	}

	/// <summary>
	/// Being async void, any exception from the push cannot be awaited or caught by the caller.
	/// </summary>
	public async void obreFormulariContacte(object sender, EventArgs args)
	{
		await Application.Current.MainPage.Navigation.PushAsync(new ContactPage(true));
	}
}
