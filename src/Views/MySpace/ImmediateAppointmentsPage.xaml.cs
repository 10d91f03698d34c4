/*
 * Shows a loading dialog when the page appears, loads appointments through the view model on a
 * background task, then hides the dialog on the main thread.
 */
using Acr.UserDialogs;
using DralaNor.ViewModels.MySpace;
using DralaNor.Views.MySpace;
using DralaNor.Views.Shared;

namespace DralaNor.Views.MySpace;

public partial class ImmediateAppointmentsPage : ELNELORContentPage
{
	ImmediateAppointmentsViewModel vm { get; set; }

	public ImmediateAppointmentsPage()
	{
		vm = new ImmediateAppointmentsViewModel();
		// The binding context is set before InitializeComponent, so XAML bindings resolve against
		// vm.
		BindingContext = vm;
		InitializeComponent();
	}
	protected override void OnAppearing()
	{
		base.OnAppearing();
		MainThread.BeginInvokeOnMainThread(() =>
		{
			UserDialogs.Instance.ShowLoading("Carregant cites immediates...");
		});

		// Not awaited, so OnAppearing returns at once.
		_ = Task.Run(async () =>
		{
			await vm.ExecuteLoadAppointmentsCommand();
			MainThread.BeginInvokeOnMainThread(() =>
			{
				UserDialogs.Instance.HideLoading();
			});

		});

	}
}
