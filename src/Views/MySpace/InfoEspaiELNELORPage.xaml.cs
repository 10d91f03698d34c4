/*
 * Code-behind for a page listing clinical reports and diagnostic tests, where two checkboxes
 * choose the list and tapped items are opened through the patients REST client. While visible, the
 * page listens for "hideLoading" from the App to dismiss the spinner and for "openFile" from item
 * views; both subscriptions are removed on disappearing.
 */
using System;
using Acr.UserDialogs;
using DralaNor.Classes.UI;
using DralaNor.Services;
using DralaNor.Translations;
using DralaNor.ViewModels.MySpace;
using DralaNor.Views.Shared;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace DralaNor.Views.MySpace;
[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class InfoEspaiELNELORPage : ELNELORContentPage
{
	InfoEspaiELNELORViewModel vm { get; set; }

	public InfoEspaiELNELORPage()
	{
		vm = new InfoEspaiELNELORViewModel();
		NavigationPage.SetBackButtonTitle(this, "");
		// The binding context is set before InitializeComponent, so XAML bindings resolve against
		// this view model as soon as the page loads.
		BindingContext = vm;
		InitializeComponent ();
	}

    void canviCheckbox(System.Object sender, CheckedChangedEventArgs e)
    {
        var checkbox = (CheckBox)sender;
        // Checking a box selects its own list, and unchecking it selects the other one, so
        // ChecboxChecked always names one of the two lists.
        if (e.Value)
        {

            if (reportsCheckbox == checkbox)
            {
                vm.ChecboxChecked = "Reports";
            }
            else if (diagnosticsCheckbox == checkbox)
            {
                vm.ChecboxChecked = "Diagnostics";
            }
        }
        else
        {
            if(reportsCheckbox == checkbox)
            {
                vm.ChecboxChecked = "Diagnostics";
            }
            else if(diagnosticsCheckbox== checkbox)
            {
                vm.ChecboxChecked = "Reports";
            }
        }
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        // Unsubscribing first keeps repeated appearances from stacking duplicate handlers.
        MessagingCenter.Unsubscribe<App>(Application.Current, "hideLoading");
        MessagingCenter.Subscribe<App>(Application.Current, "hideLoading", (obj) =>
        {
            UserDialogs.Instance.HideLoading();
        });
        MessagingCenter.Unsubscribe<ClinicalReportItemView, Object>(this, "openFile");
        MessagingCenter.Subscribe<ClinicalReportItemView, Object>(this, "openFile", async (view, obj) =>
        {
            // The payload is cast by the current selection, so an item from the other list would
            // throw InvalidCastException.
            if (vm.ReportsChecked)
            {
                UserDialogs.Instance.ShowLoading(Translations.Translations.GettingClinicalReport);
                var report = (DralaNor.Models.ClinicalReport)obj;
                DependencyService.Get<PatientsRestAPIClientService>().OpenClinicalReport(App.deviceId, report.UUID);
            }
            else
            {
				UserDialogs.Instance.ShowLoading(Translations.Translations.GettingDiagnosticTest);
				var diagnosticTest = (DralaNor.Models.DiagnosticTest)obj;
				DependencyService.Get<PatientsRestAPIClientService>().OpenDiagnosticTest(App.deviceId, diagnosticTest.UUID);
			}
        });
    }
	protected override void OnDisappearing()
	{
		base.OnDisappearing();
		MessagingCenter.Unsubscribe<App>(Application.Current, "hideLoading");
		MessagingCenter.Unsubscribe<ClinicalReportItemView, Object>(this, "openFile");
	}

    void FilterReports(System.Object sender, Microsoft.Maui.Controls.TextChangedEventArgs e)
    {
        // Each search box filters only its own list, keyed "Reports" here and "Tests" below.
        vm.ExecuteFilter("Reports");
    }


    void FilterDiagnosticTests(System.Object sender, Microsoft.Maui.Controls.TextChangedEventArgs e)
    {
		vm.ExecuteFilter("Tests");

	}

    /// <summary>
    /// Always true, marking this page's content as restricted to the base page.
    /// </summary>
    public override bool ContentIsRestricted()
    {
        return true;
    }
}
