/*
 * A calendar control built on the XCalendar MAUI CalendarView that loads its paired XAML and keeps
 * the base behaviour.
 */
using XCalendar.Core.Models;
using XCalendar.Maui.Views;

namespace DralaNor.Classes.UI.Calendar
{
    public partial class CustomCalendar : CalendarView
    {
        #region constructor
        public CustomCalendar()
        {
            // Builds the elements declared in the paired XAML file.
            InitializeComponent();
        }
        #endregion

        #region methods

        protected override void OnBindingContextChanged()
        {
            // Keeps CalendarView's own binding-context handling running.
            base.OnBindingContextChanged();
        }

        #endregion methods




    }

}
