using Microsoft.Maui.Controls;
using XCalendar.Maui.Views;

namespace DralaNor.Views.MySpace
{
    public partial class ScheduleAppointmentPage : global::DralaNor.Views.Shared.ELNELORContentPage
    {
        private static DataTemplate CreateNavigationViewTemplate()
        {
            return new DataTemplate(() =>
            {
                NavigationView navigationView = new NavigationView();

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
            });
        }
    }
}
