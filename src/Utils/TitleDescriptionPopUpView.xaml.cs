namespace DralaNor.Utils;
using Microsoft.Maui.Controls;

#pragma warning disable XC0022 // Do not use both 'XamlCompilationAttribute' and 'XamlProcessingAttribute'
[XamlCompilation(XamlCompilationOptions.Compile)]
#pragma warning restore XC0022 // Do not use both 'XamlCompilationAttribute' and 'XamlProcessingAttribute'
public partial class TitleDescriptionPopUpView : ContentView
{
	public TitleDescriptionPopUpView()
	{
		InitializeComponent();
	}

    /// <summary>
    /// Requires a BindingContext implementing IAlertByVM, or tapping close throws
    /// InvalidCastException.
    /// </summary>
    private void closeView(object sender, EventArgs e)
    {
        ((IAlertByVM)BindingContext).closePopUpView();
    }
}
