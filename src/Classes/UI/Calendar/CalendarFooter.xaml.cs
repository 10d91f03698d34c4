/*
 * Code-behind for a DataTemplate whose constructor loads its content from the matching XAML
 * through InitializeComponent.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace DralaNor.Classes.UI.Calendar
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CalendarFooter : DataTemplate
    {
        public CalendarFooter()
        {
            InitializeComponent();
        }
    }
}
