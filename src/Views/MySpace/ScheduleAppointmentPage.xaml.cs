/*
 * Code-behind for an appointment scheduling page that hands nearly all work to a
 * ScheduleAppointmentViewModel, which is built with a reference to the page itself. The
 * constructor wires six pickers to that view model: by selected item on Android and by selected
 * index on iOS. Appearing runs the view model's initialization. Disappearing hides the loading
 * dialog and may call desbloquejaGaps. Back navigation goes through RequestPop, which asks for
 * confirmation when fields have changed.
 */
using DralaNor.Classes.UI;
using DralaNor.Services;
using DralaNor.Utils;
using DralaNor.ViewModels;
using DralaNor.Views.Shared;
using XCalendar.Maui.Views;

namespace DralaNor.Views.MySpace;

public partial class ScheduleAppointmentPage : ELNELORContentPage
{
    public ScheduleAppointmentViewModel vm { get; set; }
    public bool IsPopRequest { get; set; }

    public ScrollView getScrollView()
    {
        return scrollview;
    }

    /// <summary>
    /// Returns editButton while the view model is editing an existing appointment, otherwise
    /// confirmButton.
    /// </summary>
    public Button getSubmitButton()
    {
        if (!vm.isEdit)
            return confirmButton;
        else
            return editButton;
    }

    public ScheduleAppointmentPage(Models.Appointment _appointment = null)
    {
        vm = new ScheduleAppointmentViewModel( this, _appointment);


        // BindingContext is set before InitializeComponent, so the XAML bindings find vm as soon
        // as the controls are created.
        BindingContext = vm;
        InitializeComponent();

        // Only Android and iOS get picker bindings here; on any other platform the six pickers
        // stay unbound by this constructor.
        if(DeviceInfo.Platform == DevicePlatform.Android)
        {
            atPicker.SetBinding(BorderlessPicker.SelectedItemProperty, new Binding("appointmentType", BindingMode.TwoWay, source: vm));
            iPicker.SetBinding(BorderlessPicker.SelectedItemProperty, new Binding("insurance", BindingMode.TwoWay, source: vm));
            spPicker.SetBinding(BorderlessPicker.SelectedItemProperty, new Binding("specialty", BindingMode.TwoWay, source: vm));
            tPicker.SetBinding(BorderlessPicker.SelectedItemProperty, new Binding("team", BindingMode.TwoWay, source: vm));
            pPicker.SetBinding(BorderlessPicker.SelectedItemProperty, new Binding("professional", BindingMode.TwoWay, source: vm));
            sPicker.SetBinding(BorderlessPicker.SelectedItemProperty, new Binding("service", BindingMode.TwoWay, source: vm));
        }
        else if (DeviceInfo.Platform == DevicePlatform.iOS)
        {
            atPicker.SetBinding(BorderlessPicker.SelectedIndexProperty, new Binding("iAT", BindingMode.TwoWay, source: vm));
            iPicker.SetBinding(BorderlessPicker.SelectedIndexProperty, new Binding("iI", BindingMode.TwoWay, source: vm));
            spPicker.SetBinding(BorderlessPicker.SelectedIndexProperty, new Binding("iSP", BindingMode.TwoWay, source: vm));
            tPicker.SetBinding(BorderlessPicker.SelectedIndexProperty, new Binding("iT", BindingMode.TwoWay, source: vm));
            pPicker.SetBinding(BorderlessPicker.SelectedIndexProperty, new Binding("iP", BindingMode.TwoWay, source: vm));
            sPicker.SetBinding(BorderlessPicker.SelectedIndexProperty, new Binding("iS", BindingMode.TwoWay, source: vm));
        }
    }

    private void updateView(object sender, EventArgs e)
    {
        vm.UpdateView();
    }


    public async Task ConfigureCalendarAsync(
        DateTime initialDate,
        bool showSpinner = true)
    {
        await vm.LoadDays(initialDate, showSpinner);
    }

    protected async override void OnAppearing()
    {
        base.OnAppearing();
        await vm.InitializeAsync();
    }

    protected override void OnDisappearing()
    {
        Acr.UserDialogs.UserDialogs.Instance.HideLoading();
        base.OnDisappearing();

        // desbloquejaGaps is called only when secure storage holds no appointmentNoLogin key.
        if(!DependencyService.Get<SecureStorageService>().HasKey("appointmentNoLogin", false))
        {
            vm.desbloquejaGaps();
        }
    }

    /// <summary>
    /// Resolves to true when vm.modifiedFields is set after CheckIfAppointmentChanged, in which
    /// case the confirmation popup has been opened first; false means nothing changed and leaving
    /// can go ahead.
    /// </summary>
    public Task<bool> RequestPop()
    {
        vm.CheckIfAppointmentChanged();

        return Task.Run(() => {
            if (vm.modifiedFields)
            {
                vm.openConfirmPopUp(Translations.Translations.Alert, Translations.Translations.IfYouGoBackYouLoseYourChangesAreYouSure, Translations.Translations.Yes, Translations.Translations.No);
            }

            return vm.modifiedFields;
        });
    }

    protected override bool OnBackButtonPressed()
    {
        // Blocks on the task's result. Returning true tells MAUI the back press is handled, so the
        // page stays while the popup is shown.
        return RequestPop().Result;
    }

    public void tapStackLayout(object sender, EventArgs e)
    {
        DeviceUtils.focusInputClickedST(sender, e);
    }

    private async void BorderlessPickerUnfocused(object sender, FocusEventArgs e)
    {
        // Android returns early because its pickers are bound by SelectedItem in the constructor.
        // Only other platforms pass the chosen item to seleccionaObjecte here.
        if (DeviceInfo.Platform == DevicePlatform.Android)
            return;

        var picker = sender as BorderlessPicker;

        var selected = picker.SelectedItem;

        // An unfocus with no selection leaves the view model untouched.
        if (selected == null)
            return;

        vm.seleccionaObjecte(selected);

    }
}
