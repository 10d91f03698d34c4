/*
 * Base page for the app's views: it loads its XAML, carries a public Section field, and reports
 * content as unrestricted unless a derived page overrides ContentIsRestricted.
 */
using DralaNor.Models;
using System;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace DralaNor.Views.Shared
{
	public partial class ELNELORContentPage : ContentPage
	{
		public DralaNor.Models.Section Section;

		public ELNELORContentPage()
		{
			InitializeComponent ();
		}

        public virtual bool ContentIsRestricted()
        {
            return false;
        }
        
		private void OnDismissAppointmentSuccessConfirmationModal(object sender, EventArgs args)
		{
		}

		public virtual async void AnimateSideMenu(object sender, EventArgs e)
		{
		}
	}
}
