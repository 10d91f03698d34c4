/*
 * Builds the appointment scheduling page in code: a scrolling column of labelled pickers, a
 * calendar, an hour picker and two action buttons, with four pop-up views stacked above it in an
 * absolute layout. The view model behind the page's binding context decides, through bindings,
 * which fields and overlays show, which controls are enabled and what the pickers list. Shared
 * helpers give the pickers, fields and buttons a common look and common bindings.
 */
namespace DralaNor.Views.MySpace;

using DralaNor.Classes.UI;
using DralaNor.Classes.UI.Calendar;
using DralaNor.Translations;
using DralaNor.Utils;
using DralaNor.Views.Shared;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;
using XCalendar.Maui.Views;

public partial class ScheduleAppointmentPage : ELNELORContentPage
{
    private static readonly Color FieldBackgroundColor = Color.FromRgb(250, 248, 247);

    private ScrollView scrollview;
    private StackLayout stack;
    private BorderlessPicker atPicker;
    private BorderlessPicker iPicker;
    private BorderlessPicker spPicker;
    private BorderlessPicker tPicker;
    private BorderlessPicker pPicker;
    private BorderlessPicker sPicker;
    private CalendarView calendariXAML;
    private Button confirmButton;
    private Button editButton;
    private ConfirmAppointmentScheduleView popUpConfirm;
    private CancelAppointmentScheduleView popUpCancel;

    /// <summary>
    /// Overlays are added after the scroll view so they draw on top of it. The calendar's
    /// BindingContext is rebound to calendarVM, so its other paths resolve against that object, and
    /// its visibility binding uses the stack as source to read ShowDays from the page's own context
    /// instead.
    /// </summary>
    private void InitializeComponent()
    {
        Title = Translations.ScheduleAppointment;

        stack = new StackLayout { Margin = new Thickness(20) };

        var titleLabel = new Label
        {
            VerticalOptions = LayoutOptions.Start,
            TextColor = (Color)FindStaticResource("PrimaryColor"),
            Text = Translations.ScheduleAppointment,
            Style = (Style)FindStaticResource("formatTitol"),
            FontAttributes = FontAttributes.Bold
        };
        stack.Children.Add(titleLabel);

        var patientLabel = new Label
        {
            TextColor = Colors.Gray,
            Margin = new Thickness(0, 0, 0, 28),
            FontSize = 14
        };
        patientLabel.SetBinding(Label.TextProperty, "patientFullName");
        stack.Children.Add(patientLabel);

        atPicker = CreateSelectionPicker("AppointmentTypes");
        stack.Children.Add(CreatePickerField(Translations.AppointmentType, atPicker, null));

        iPicker = CreateSelectionPicker("Insurances");
        stack.Children.Add(CreatePickerField(Translations.SignUpPageMutualHealthChoice, iPicker, "IsInsurance"));

        spPicker = CreateSelectionPicker("Specialties");
        stack.Children.Add(CreatePickerField(Translations.MedicalSpecialty, spPicker, "ShowProfessionalAndSpecialty"));

        tPicker = CreateSelectionPicker("Teams");
        stack.Children.Add(CreatePickerField(Translations.Team, tPicker, "SpecialtyHasTeams"));

        pPicker = CreateSelectionPicker("Professionals");
        stack.Children.Add(CreatePickerField(Translations.Professional, pPicker, "ShowProfessionalAndSpecialty"));

        sPicker = CreateSelectionPicker("Services");
        stack.Children.Add(CreatePickerField(Translations.Service, sPicker, "ShowServices"));

        calendariXAML = new CalendarView { Margin = new Thickness(0, 10, 0, 0) };
        calendariXAML.SetBinding(BindableObject.BindingContextProperty, "calendarVM");
        calendariXAML.SetBinding(VisualElement.BackgroundColorProperty, "CalendarBackgroundColor");
        calendariXAML.SetBinding(CalendarView.RightArrowCommandProperty, "NavigateCalendarCommand");
        calendariXAML.SetBinding(CalendarView.LeftArrowCommandProperty, "NavigateCalendarCommand");
        calendariXAML.SetBinding(CalendarView.RightArrowCommandParameterProperty, "ForwardsNavigationAmount");
        calendariXAML.SetBinding(CalendarView.LeftArrowCommandParameterProperty, "BackwardsNavigationAmount");
        calendariXAML.SetBinding(CalendarView.DayNamesHeightRequestProperty, "DayNamesHeightRequest");
        calendariXAML.SetBinding(CalendarView.DaysProperty, "Calendar.Days");
        calendariXAML.SetBinding(VisualElement.IsVisibleProperty, new Binding("BindingContext.ShowDays", source: stack));
        calendariXAML.SetBinding(CalendarView.DaysOfWeekProperty, "Calendar.DayNamesOrder");
        calendariXAML.SetBinding(CalendarView.DaysViewHeightRequestProperty, "DaysViewHeightRequest");
        calendariXAML.SetBinding(CalendarView.NavigatedDateProperty, "Calendar.NavigatedDate");
        calendariXAML.SetValue(CalendarView.NavigationViewTemplateProperty, new ControlTemplate(CreateNavigationView));
        calendariXAML.SetValue(CalendarView.DayTemplateProperty, new DataTemplate(CreateDayView));
        stack.Children.Add(calendariXAML);

        var hourPicker = new BorderlessPicker
        {
            FontSize = 18,
            ItemDisplayBinding = new Binding("HourString")
        };
        hourPicker.SetBinding(Picker.SelectedItemProperty, new Binding("SelectedGap", BindingMode.TwoWay));
        hourPicker.Unfocused += BorderlessPickerUnfocused;
        hourPicker.SetBinding(Picker.ItemsSourceProperty, "Gaps");
        hourPicker.SelectedIndexChanged += updateView;
        stack.Children.Add(CreatePickerField(Translations.Hour, hourPicker, "ShowGaps"));

        confirmButton = CreateAppointmentButton(Translations.ConfirmAppointment, "notEdit");
        stack.Children.Add(confirmButton);

        editButton = CreateAppointmentButton(Translations.ModifyAppointment, "isEdit");
        stack.Children.Add(editButton);

        scrollview = new ScrollView { Content = stack };
        AbsoluteLayout.SetLayoutFlags(scrollview, AbsoluteLayoutFlags.All);
        AbsoluteLayout.SetLayoutBounds(scrollview, new Rect(0, 0, 1, 1));

        var root = new AbsoluteLayout();
        root.Children.Add(scrollview);

        popUpConfirm = new ConfirmAppointmentScheduleView();
        PlaceOverlay(popUpConfirm, "confirmAppointmentClicked");
        root.Children.Add(popUpConfirm);

        var errorPopUp = new TitleDescriptionPopUpView();
        PlaceOverlay(errorPopUp, "ShowErrorPopUp");
        root.Children.Add(errorPopUp);

        var confirmPopUp = new TitleDescriptionConfirmPopUpView();
        PlaceOverlay(confirmPopUp, "ShowPopUp");
        root.Children.Add(confirmPopUp);

        popUpCancel = new CancelAppointmentScheduleView();
        PlaceOverlay(popUpCancel, "cancelAppointmentClicked");
        root.Children.Add(popUpCancel);

        Content = root;
    }

    /// <summary>
    /// Page resources win over application resources. If neither holds the key, the application
    /// dictionary's indexer throws.
    /// </summary>
    private object FindStaticResource(string key)
    {
        if (Resources.TryGetValue(key, out var value))
        {
            return value;
        }

        return Application.Current.Resources[key];
    }

    /// <summary>
    /// Each selection picker shows an item's Name, lists the items at the given path, and is
    /// disabled whenever notEdit is false.
    /// </summary>
    private BorderlessPicker CreateSelectionPicker(string itemsSourcePath)
    {
        var picker = new BorderlessPicker
        {
            FontSize = 18,
            ItemDisplayBinding = new Binding("Name")
        };
        picker.Unfocused += BorderlessPickerUnfocused;
        picker.SetBinding(VisualElement.IsEnabledProperty, "notEdit");
        picker.SetBinding(Picker.ItemsSourceProperty, itemsSourcePath);
        return picker;
    }

    /// <summary>
    /// A tap anywhere on the row goes to tapStackLayout. A null visibilityPath leaves the field's
    /// visibility unbound, as for the appointment type.
    /// </summary>
    private StackLayout CreatePickerField(string title, Picker picker, string visibilityPath)
    {
        var row = new StackLayout
        {
            Orientation = StackOrientation.Vertical,
            Padding = new Thickness(15, 10, 15, 0)
        };
        var tap = new TapGestureRecognizer();
        tap.Tapped += tapStackLayout;
        row.GestureRecognizers.Add(tap);
        row.Children.Add(new Label
        {
            BackgroundColor = Colors.Transparent,
            FontSize = 12,
            Text = title
        });
        row.Children.Add(picker);

        var field = new StackLayout
        {
            Orientation = StackOrientation.Vertical,
            BackgroundColor = FieldBackgroundColor
        };
        field.Children.Add(row);
        field.Children.Add(new BoxView
        {
            Color = Colors.Gray,
            Margin = new Thickness(0),
            HeightRequest = 1,
            HorizontalOptions = LayoutOptions.Fill
        });

        var container = new StackLayout
        {
            Orientation = StackOrientation.Vertical,
            Spacing = 5,
            Margin = new Thickness(0, 0, 0, 5)
        };
        if (visibilityPath != null)
        {
            container.SetBinding(VisualElement.IsVisibleProperty, visibilityPath);
        }
        container.Children.Add(field);
        container.Children.Add(new Label
        {
            Text = Translations.SignUpPageMandatoryField,
            FontSize = 10
        });
        return container;
    }

    private Button CreateAppointmentButton(string text, string visibilityPath)
    {
        var button = new Button
        {
            Text = text,
            Style = (Style)FindStaticResource("formatBotoOpacity"),
            TextColor = (Color)FindStaticResource("SecondaryColor"),
            BackgroundColor = (Color)FindStaticResource("PrimaryColor"),
            Margin = new Thickness(0, 20, 0, 20),
            CornerRadius = 4,
            VerticalOptions = LayoutOptions.End
        };
        Grid.SetRow(button, 1);
        button.SetBinding(VisualElement.IsEnabledProperty, "ShowSaveAppointmentButton");
        button.SetBinding(VisualElement.IsVisibleProperty, visibilityPath);
        // Both buttons run ConfirmAppointmentCommand. They differ only in text and in whether
        // notEdit or isEdit shows them.
        button.SetBinding(Button.CommandProperty, "ConfirmAppointmentCommand");

        // Sets opacity back to 1 whenever the button is enabled.
        var enabledTrigger = new Trigger(typeof(Button))
        {
            Property = VisualElement.IsEnabledProperty,
            Value = true
        };
        enabledTrigger.Setters.Add(new Setter { Property = VisualElement.OpacityProperty, Value = 1d });
        button.Triggers.Add(enabledTrigger);
        return button;
    }

    private static void PlaceOverlay(View overlay, string visibilityPath)
    {
        // With SizeProportional, the bounds (0, 0, 1, 1) pin the overlay to the top-left corner
        // and size it to the root's full width and height.
        AbsoluteLayout.SetLayoutBounds(overlay, new Rect(0, 0, 1, 1));
        overlay.Margin = new Thickness(0);
        AbsoluteLayout.SetLayoutFlags(overlay, AbsoluteLayoutFlags.SizeProportional);
        overlay.HorizontalOptions = LayoutOptions.FillAndExpand;
        overlay.VerticalOptions = LayoutOptions.FillAndExpand;
        // The binding is two-way, so an overlay that hides itself writes false back to the flag
        // that showed it.
        overlay.SetBinding(VisualElement.IsVisibleProperty, new Binding(visibilityPath, BindingMode.TwoWay));
    }
}
