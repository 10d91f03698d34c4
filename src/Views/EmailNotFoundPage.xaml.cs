#region Dependencies

using DralaNor.Views.Shared;
using Microsoft.Maui.Controls;
using System;

#endregion Dependencies

namespace DralaNor.Views
{
	public partial class EmailNotFoundPage: ELNELORContentPage
	{
		public EmailNotFoundPage()
		{
			InitializeComponent();
			NavigationPage.SetHasNavigationBar(this, false);
		}

		void showSignUp(object sender, EventArgs e)
		{
            // Sent as ELNELORContentPage, so subscribers have to register for that type, not for
            // EmailNotFoundPage.
            MessagingCenter.Instance.Send<ELNELORContentPage>(this, "SessionClosedAndSignUp");
        }

		async void goBack(object sender, EventArgs e)
		{
			// Pops the main page's navigation stack, so this page has to have been pushed onto it
			// and not shown modally.
			await Application.Current.MainPage.Navigation.PopAsync();
		}
	}
}
