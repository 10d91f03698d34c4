/*
 * Item view for a clinical report or diagnostic test held in BindingContext: one handler sends the
 * bound item as an "openFile" message, and the other opens the item's related image URL with the
 * system launcher.
 */
#region Dependencies

using DralaNor.Models;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using System;

#endregion Dependencies

namespace DralaNor.Views
{
	public partial class ClinicalReportItemView: ContentView
	{
		public ClinicalReportItemView()
		{
			InitializeComponent();
		}

		private async void openFile(object sender, EventArgs e)
		{
			MessagingCenter.Send<ClinicalReportItemView, Object>(this, "openFile", this.BindingContext);
		}

        private async void openRelatedImage(object sender, EventArgs e)
        {
			string url;
			// Chooses the model by whether the runtime type name contains "ClinicalReport"; any
			// other context is cast to DiagnosticTest.
			if(this.BindingContext.GetType().ToString().Contains("ClinicalReport"))
            {
				ClinicalReport cr = (ClinicalReport)this.BindingContext;
				url = cr.RelatedImageURL;
			} else
            {
				DiagnosticTest dt = (DiagnosticTest)this.BindingContext;
				url = dt.RelatedImageURL;
			}
			await Launcher.OpenAsync(url);
        }
    }
}
