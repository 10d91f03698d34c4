// Stand-in for XCalendar.Maui: the calendar views. CalendarView shows its navigation view (from
// NavigationViewTemplate, whose templated parent it is), a row of day names (DaysOfWeek) and its
// Days in a seven-column grid, each through DayTemplate. DayView is a day's button: its style
// follows the day's state, and the style gives it its colours and command.
using System.Collections;
using System.Collections.Specialized;
using System.Globalization;
using System.Windows.Input;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace XCalendar.Maui.Views
{
    public class DayView : Button
    {
        public static readonly BindableProperty DateTimeProperty = BindableProperty.Create(nameof(DateTime), typeof(DateTime), typeof(DayView), propertyChanged: (b, o, n) => ((DayView)b).Text = ((DateTime)n).Day.ToString());
        public static readonly BindableProperty IsCurrentMonthProperty = StateProperty(nameof(IsCurrentMonth), false);
        public static readonly BindableProperty IsTodayProperty = StateProperty(nameof(IsToday), false);
        public static readonly BindableProperty IsSelectedProperty = StateProperty(nameof(IsSelected), false);
        public static readonly BindableProperty IsInvalidProperty = StateProperty(nameof(IsInvalid), false);
        public static readonly BindableProperty AutoSetStyleBasedOnDayStateProperty = StateProperty(nameof(AutoSetStyleBasedOnDayState), true);
        public static readonly BindableProperty CurrentMonthStyleProperty = StateProperty(nameof(CurrentMonthStyle), null, typeof(Style));
        public static readonly BindableProperty TodayStyleProperty = StateProperty(nameof(TodayStyle), null, typeof(Style));
        public static readonly BindableProperty SelectedStyleProperty = StateProperty(nameof(SelectedStyle), null, typeof(Style));
        public static readonly BindableProperty InvalidStyleProperty = StateProperty(nameof(InvalidStyle), null, typeof(Style));

        private static BindableProperty StateProperty(string name, object defaultValue, Type type = null)
            => BindableProperty.Create(name, type ?? typeof(bool), typeof(DayView), defaultValue, propertyChanged: (b, o, n) => ((DayView)b).UpdateStyle());

        public DateTime DateTime { get => (DateTime)GetValue(DateTimeProperty); set => SetValue(DateTimeProperty, value); }
        public bool IsCurrentMonth { get => (bool)GetValue(IsCurrentMonthProperty); set => SetValue(IsCurrentMonthProperty, value); }
        public bool IsToday { get => (bool)GetValue(IsTodayProperty); set => SetValue(IsTodayProperty, value); }
        public bool IsSelected { get => (bool)GetValue(IsSelectedProperty); set => SetValue(IsSelectedProperty, value); }
        public bool IsInvalid { get => (bool)GetValue(IsInvalidProperty); set => SetValue(IsInvalidProperty, value); }
        public bool AutoSetStyleBasedOnDayState { get => (bool)GetValue(AutoSetStyleBasedOnDayStateProperty); set => SetValue(AutoSetStyleBasedOnDayStateProperty, value); }
        public Style CurrentMonthStyle { get => (Style)GetValue(CurrentMonthStyleProperty); set => SetValue(CurrentMonthStyleProperty, value); }
        public Style TodayStyle { get => (Style)GetValue(TodayStyleProperty); set => SetValue(TodayStyleProperty, value); }
        public Style SelectedStyle { get => (Style)GetValue(SelectedStyleProperty); set => SetValue(SelectedStyleProperty, value); }
        public Style InvalidStyle { get => (Style)GetValue(InvalidStyleProperty); set => SetValue(InvalidStyleProperty, value); }

        // The strongest state wins: invalid, selected, today, then a day of the month; a day of
        // another month has no style.
        private void UpdateStyle()
        {
            if (AutoSetStyleBasedOnDayState)
                Style = IsInvalid ? InvalidStyle : IsSelected ? SelectedStyle : IsToday ? TodayStyle : IsCurrentMonth ? CurrentMonthStyle : null;
        }
    }

    public class NavigationView : ContentView
    {
        public static readonly BindableProperty ArrowBackgroundColorProperty = BindableProperty.Create(nameof(ArrowBackgroundColor), typeof(Color), typeof(NavigationView));
        public static readonly BindableProperty ArrowColorProperty = BindableProperty.Create(nameof(ArrowColor), typeof(Color), typeof(NavigationView));
        public static readonly BindableProperty LeftArrowCommandProperty = BindableProperty.Create(nameof(LeftArrowCommand), typeof(ICommand), typeof(NavigationView));
        public static readonly BindableProperty LeftArrowCommandParameterProperty = BindableProperty.Create(nameof(LeftArrowCommandParameter), typeof(object), typeof(NavigationView));
        public static readonly BindableProperty RightArrowCommandProperty = BindableProperty.Create(nameof(RightArrowCommand), typeof(ICommand), typeof(NavigationView));
        public static readonly BindableProperty RightArrowCommandParameterProperty = BindableProperty.Create(nameof(RightArrowCommandParameter), typeof(object), typeof(NavigationView));
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(NavigationView));
        public static readonly BindableProperty TextColorProperty = BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(NavigationView));

        public NavigationView()
        {
            var grid = new Grid { ColumnDefinitions = { new ColumnDefinition(GridLength.Auto), new ColumnDefinition(GridLength.Star), new ColumnDefinition(GridLength.Auto) } };
            grid.Add(Arrow("<", LeftArrowCommandProperty, LeftArrowCommandParameterProperty), 0);
            var label = new Label { HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center };
            label.SetBinding(Label.TextProperty, new Binding(nameof(Text), source: this));
            label.SetBinding(Label.TextColorProperty, new Binding(nameof(TextColor), source: this));
            grid.Add(label, 1);
            grid.Add(Arrow(">", RightArrowCommandProperty, RightArrowCommandParameterProperty), 2);
            Content = grid;
        }

        private Button Arrow(string text, BindableProperty command, BindableProperty parameter)
        {
            var button = new Button { Text = text };
            button.SetBinding(Button.CommandProperty, new Binding(command.PropertyName, source: this));
            button.SetBinding(Button.CommandParameterProperty, new Binding(parameter.PropertyName, source: this));
            button.SetBinding(BackgroundColorProperty, new Binding(nameof(ArrowBackgroundColor), source: this));
            button.SetBinding(Button.TextColorProperty, new Binding(nameof(ArrowColor), source: this));
            return button;
        }

        public Color ArrowBackgroundColor { get => (Color)GetValue(ArrowBackgroundColorProperty); set => SetValue(ArrowBackgroundColorProperty, value); }
        public Color ArrowColor { get => (Color)GetValue(ArrowColorProperty); set => SetValue(ArrowColorProperty, value); }
        public ICommand LeftArrowCommand { get => (ICommand)GetValue(LeftArrowCommandProperty); set => SetValue(LeftArrowCommandProperty, value); }
        public object LeftArrowCommandParameter { get => GetValue(LeftArrowCommandParameterProperty); set => SetValue(LeftArrowCommandParameterProperty, value); }
        public ICommand RightArrowCommand { get => (ICommand)GetValue(RightArrowCommandProperty); set => SetValue(RightArrowCommandProperty, value); }
        public object RightArrowCommandParameter { get => GetValue(RightArrowCommandParameterProperty); set => SetValue(RightArrowCommandParameterProperty, value); }
        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
    }

    public class CalendarView : ContentView
    {
        public static readonly BindableProperty DaysProperty = Create(nameof(Days), typeof(IEnumerable), (v, o, n) => v.OnDaysChanged((IEnumerable)o, (IEnumerable)n));
        public static readonly BindableProperty DaysOfWeekProperty = Create(nameof(DaysOfWeek), typeof(IList<DayOfWeek>), (v, o, n) => v.ShowDayNames());
        public static readonly BindableProperty NavigatedDateProperty = Create(nameof(NavigatedDate), typeof(DateTime), (v, o, n) => v.Text = ((DateTime)n).ToString("MMMM yyyy", CultureInfo.CurrentCulture));
        public static readonly BindableProperty TextProperty = Create(nameof(Text), typeof(string));
        public static readonly BindableProperty DayTemplateProperty = Create(nameof(DayTemplate), typeof(DataTemplate), (v, o, n) => v.ShowDays());
        public static readonly BindableProperty NavigationViewTemplateProperty = Create(nameof(NavigationViewTemplate), typeof(ControlTemplate), (v, o, n) => v.ShowNavigationView());
        public static readonly BindableProperty LeftArrowCommandProperty = Create(nameof(LeftArrowCommand), typeof(ICommand));
        public static readonly BindableProperty LeftArrowCommandParameterProperty = Create(nameof(LeftArrowCommandParameter), typeof(object));
        public static readonly BindableProperty RightArrowCommandProperty = Create(nameof(RightArrowCommand), typeof(ICommand));
        public static readonly BindableProperty RightArrowCommandParameterProperty = Create(nameof(RightArrowCommandParameter), typeof(object));
        public static readonly BindableProperty DayNamesHeightRequestProperty = Create(nameof(DayNamesHeightRequest), typeof(double), (v, o, n) => v.dayNames.HeightRequest = (double)n, -1d);
        public static readonly BindableProperty DaysViewHeightRequestProperty = Create(nameof(DaysViewHeightRequest), typeof(double), (v, o, n) => v.daysView.HeightRequest = (double)n, -1d);

        private static BindableProperty Create(string name, Type type, Action<CalendarView, object, object> changed = null, object defaultValue = null)
            => BindableProperty.Create(name, type, typeof(CalendarView), defaultValue ?? (type.IsValueType ? Activator.CreateInstance(type) : null),
                propertyChanged: changed == null ? null : (b, o, n) => changed((CalendarView)b, o, n));

        private readonly ContentView navigationHost = new ContentView();
        private readonly Grid dayNames = new Grid();
        private readonly Grid daysView = new Grid();

        public CalendarView()
        {
            foreach (var grid in new[] { dayNames, daysView })
                for (int i = 0; i < 7; i++)
                    grid.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Star));
            // Its parts are the content of its own template, so it is the templated parent of the
            // navigation view.
            var layout = new VerticalStackLayout { navigationHost, dayNames, daysView };
            ControlTemplate = new ControlTemplate(() => layout);
        }

        public IEnumerable Days { get => (IEnumerable)GetValue(DaysProperty); set => SetValue(DaysProperty, value); }
        public IList<DayOfWeek> DaysOfWeek { get => (IList<DayOfWeek>)GetValue(DaysOfWeekProperty); set => SetValue(DaysOfWeekProperty, value); }
        public DateTime NavigatedDate { get => (DateTime)GetValue(NavigatedDateProperty); set => SetValue(NavigatedDateProperty, value); }
        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public DataTemplate DayTemplate { get => (DataTemplate)GetValue(DayTemplateProperty); set => SetValue(DayTemplateProperty, value); }
        public ControlTemplate NavigationViewTemplate { get => (ControlTemplate)GetValue(NavigationViewTemplateProperty); set => SetValue(NavigationViewTemplateProperty, value); }
        public ICommand LeftArrowCommand { get => (ICommand)GetValue(LeftArrowCommandProperty); set => SetValue(LeftArrowCommandProperty, value); }
        public object LeftArrowCommandParameter { get => GetValue(LeftArrowCommandParameterProperty); set => SetValue(LeftArrowCommandParameterProperty, value); }
        public ICommand RightArrowCommand { get => (ICommand)GetValue(RightArrowCommandProperty); set => SetValue(RightArrowCommandProperty, value); }
        public object RightArrowCommandParameter { get => GetValue(RightArrowCommandParameterProperty); set => SetValue(RightArrowCommandParameterProperty, value); }
        public double DayNamesHeightRequest { get => (double)GetValue(DayNamesHeightRequestProperty); set => SetValue(DayNamesHeightRequestProperty, value); }
        public double DaysViewHeightRequest { get => (double)GetValue(DaysViewHeightRequestProperty); set => SetValue(DaysViewHeightRequestProperty, value); }

        private void OnDaysChanged(IEnumerable oldDays, IEnumerable newDays)
        {
            if (oldDays is INotifyCollectionChanged oldCollection)
                oldCollection.CollectionChanged -= OnDaysCollectionChanged;
            if (newDays is INotifyCollectionChanged newCollection)
                newCollection.CollectionChanged += OnDaysCollectionChanged;
            ShowDays();
        }

        private void OnDaysCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => ShowDays();

        private void ShowNavigationView() => navigationHost.Content = NavigationViewTemplate?.CreateContent() as View;

        private void ShowDayNames()
        {
            dayNames.Clear();
            var names = CultureInfo.CurrentCulture.DateTimeFormat.AbbreviatedDayNames;
            for (int i = 0; i < (DaysOfWeek?.Count ?? 0); i++)
                dayNames.Add(new Label { Text = names[(int)DaysOfWeek[i]], HorizontalTextAlignment = TextAlignment.Center }, i % 7, i / 7);
        }

        private void ShowDays()
        {
            daysView.Clear();
            daysView.RowDefinitions.Clear();
            if (Days == null || DayTemplate == null)
                return;
            int i = 0;
            foreach (var day in Days)
            {
                if (i % 7 == 0)
                    daysView.RowDefinitions.Add(new RowDefinition(GridLength.Star));
                var view = (View)(DayTemplate is DataTemplateSelector selector ? selector.SelectTemplate(day, this) : DayTemplate).CreateContent();
                view.BindingContext = day;
                daysView.Add(view, i % 7, i / 7);
                i++;
            }
        }
    }
}
