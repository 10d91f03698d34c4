namespace DralaNor.Views.MySpace
{
    [global::Microsoft.Maui.Controls.Xaml.XamlCompilationAttribute(global::Microsoft.Maui.Controls.Xaml.XamlCompilationOptions.Compile)]
    public partial class ErrorSetupPin : global::Microsoft.Maui.Controls.ContentView
    {
        
        /// <summary>
        /// Code-behind for the PIN-setup error popup; closing is driven by ClosePopUpCommand from
        /// the inherited binding context.
        /// </summary>
        public ErrorSetupPin()
        {
            // Builds the XAML tree, including the background tap and back button bindings.
            InitializeComponent();
        }
    }
}
