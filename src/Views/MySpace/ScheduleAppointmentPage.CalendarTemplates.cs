/*
 * Builds in code the two views the schedule page's calendar uses as templates: the month header
 * and each day cell. The header takes its commands and text from the templated parent, and its
 * colours and height from the BindingContext it copies from that parent. Each day cell takes its
 * date and state from its own binding context, and its sizes, colours and tap command from the
 * view model in calendariXAML's BindingContext. The day methods capture calendariXAML as a binding
 * source when they run, so that field must already hold the calendar by then.
 */
using DralaNor.Views.Shared;
using Microsoft.Maui.Controls;
using XCalendar.Maui.Views;

namespace DralaNor.Views.MySpace
{
    public partial class ScheduleAppointmentPage : ELNELORContentPage
    {
        /// <summary>
        /// Builds the calendar's month header (the NavigationViewTemplate's content), bound as in
        /// CustomCalendar.xaml.
        /// </summary>
        private static object CreateNavigationView()
        {
                NavigationView navigationView = new NavigationView();

                // These paths have no source, so they resolve against the BindingContext copied
                // from the templated parent further down, not against a calendar day.
                navigationView.SetBinding(NavigationView.ArrowBackgroundColorProperty, new Binding("NavigationArrowBackgroundColor"));
                navigationView.SetBinding(NavigationView.ArrowColorProperty, new Binding("NavigationArrowColor"));
                navigationView.SetBinding(VisualElement.BackgroundColorProperty, new Binding("NavigationBackgroundColor"));
                navigationView.SetBinding(NavigationView.LeftArrowCommandProperty, new Binding("LeftArrowCommand", source: RelativeBindingSource.TemplatedParent));
                navigationView.SetBinding(NavigationView.LeftArrowCommandParameterProperty, new Binding("LeftArrowCommandParameter", source: RelativeBindingSource.TemplatedParent));
                navigationView.SetBinding(BindableObject.BindingContextProperty, new Binding("BindingContext", source: RelativeBindingSource.TemplatedParent));
                navigationView.SetBinding(NavigationView.RightArrowCommandProperty, new Binding("RightArrowCommand", source: RelativeBindingSource.TemplatedParent));
                navigationView.SetBinding(NavigationView.RightArrowCommandParameterProperty, new Binding("RightArrowCommandParameter", source: RelativeBindingSource.TemplatedParent));
                navigationView.SetBinding(VisualElement.HeightRequestProperty, new Binding("NavigationHeightRequest"));
                navigationView.SetBinding(NavigationView.TextProperty, new Binding("Text", source: RelativeBindingSource.TemplatedParent));
                navigationView.SetBinding(NavigationView.TextColorProperty, new Binding("NavigationTextColor"));

                return navigationView;
        }

        /// <summary>
        /// Builds one day cell of the calendar (the DayTemplate's content), bound to its CalendarDay
        /// and styled from the calendar's view model as in CustomCalendar.xaml.
        /// </summary>
        private object CreateDayView()
        {
            DayView dayView = new DayView();
            dayView.SetBinding(DayView.AutoSetStyleBasedOnDayStateProperty, new Binding("BindingContext.DayAutoSetStyleBasedOnDayState", source: calendariXAML));
            // Paths with no source, such as DateTime and the Is flags, resolve against the cell's
            // own binding context, which holds one calendar day per cell.
            dayView.SetBinding(DayView.DateTimeProperty, new Binding("DateTime"));
            dayView.SetBinding(VisualElement.HeightRequestProperty, new Binding("BindingContext.DayHeightRequest", source: calendariXAML));
            dayView.SetBinding(DayView.IsCurrentMonthProperty, new Binding("IsCurrentMonth"));
            dayView.SetBinding(DayView.IsInvalidProperty, new Binding("IsInvalid"));
            dayView.SetBinding(DayView.IsSelectedProperty, new Binding("IsSelected"));
            dayView.SetBinding(DayView.IsTodayProperty, new Binding("IsToday"));
            dayView.SetBinding(VisualElement.WidthRequestProperty, new Binding("BindingContext.DayWidthRequest", source: calendariXAML));
            // Each state gets its own Style object, which AndroidHost.Walk compares by reference
            // to report a day as selected, marked, today or unmarked.
            dayView.CurrentMonthStyle = CreateDayStyle("DayCurrentMonthBackgroundColor", "DayCurrentMonthTextColor");
            dayView.TodayStyle = CreateDayStyle("DayTodayBackgroundColor", "DayTodayTextColor");
            dayView.SelectedStyle = CreateDayStyle("DaySelectedBackgroundColor", "DaySelectedTextColor");
            dayView.InvalidStyle = CreateDayStyle("DayInvalidBackgroundColor", "DayInvalidTextColor");

            // A margin of 2.5 on every side leaves 5 units between neighbouring cells, and a
            // corner radius of 100 rounds any cell under 200 units across into a circle or pill.
            return new Border
            {
                Margin = new Thickness(2.5),
                BackgroundColor = Colors.Transparent,
                StrokeShape = new Microsoft.Maui.Controls.Shapes.RoundRectangle { CornerRadius = 100 },
                Content = dayView
            };
        }

        private Style CreateDayStyle(string backgroundColorPath, string textColorPath)
        {
            // Every state style sets the same command, so a day in any of the four states runs
            // ChangeDateSelectionCommand when tapped. For example, the today style binds its
            // background to BindingContext.DayTodayBackgroundColor on calendariXAML.
            var style = new Style(typeof(DayView));
            style.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = new Binding("BindingContext." + backgroundColorPath, source: calendariXAML) });
            style.Setters.Add(new Setter { Property = DayView.TextColorProperty, Value = new Binding("BindingContext." + textColorPath, source: calendariXAML) });
            style.Setters.Add(new Setter { Property = DayView.CommandProperty, Value = new Binding("BindingContext.ChangeDateSelectionCommand", source: calendariXAML) });
            // This binding has no source, so the parameter is the DateTime of the cell's own
            // calendar day, not a value from the view model.
            style.Setters.Add(new Setter { Property = DayView.CommandParameterProperty, Value = new Binding("DateTime") });
            return style;
        }
    }
}
