namespace DralaNor.Utils;
using Microsoft.Maui.Controls;

#pragma warning disable XC0022 // Do not use both 'XamlCompilationAttribute' and 'XamlProcessingAttribute'
[XamlCompilation(XamlCompilationOptions.Compile)]
#pragma warning restore XC0022 // Do not use both 'XamlCompilationAttribute' and 'XamlProcessingAttribute'
public partial class TitleDescriptionConfirmPopUpView : ContentView
{
	public TitleDescriptionConfirmPopUpView()
	{
		InitializeComponent();
	}

    /// <summary>
    /// The BindingContext must implement IConfirmByVM, or tapping any button throws
    /// InvalidCastException.
    /// </summary>
    private void closeView(object sender, EventArgs e)
    {
        ((IConfirmByVM)BindingContext).closePopUpView();
    }

    /// <summary>
    /// Accept and cancel are separate view-model actions from closing.
    /// </summary>
    private void acceptAction(object sender, EventArgs e)
    {
        ((IConfirmByVM)BindingContext).acceptPopUpAction();
    }

    private void cancelAction(object sender, EventArgs e)
    {
        ((IConfirmByVM)BindingContext).cancelPopUpAction();
    }
}
