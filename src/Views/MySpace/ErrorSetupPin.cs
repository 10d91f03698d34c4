/*
 * A XAML-compiled content view with no behavior beyond loading its markup.
 */
namespace DralaNor.Views.MySpace
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ErrorSetupPin : ContentView
    {
        
        public ErrorSetupPin()
        {
            InitializeComponent();
        }
    }
}
