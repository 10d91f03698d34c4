/*
 * Code-behind for an alert pop-up whose close handler forwards to an IAlertByVM binding context,
 * which must be set before the handler fires.
 */
namespace DralaNor.Utils;
using Microsoft.Maui.Controls;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class TitleDescriptionPopUpView : ContentView
{
	public TitleDescriptionPopUpView()
	{
		InitializeComponent();
	}

    private void closeView(object sender, EventArgs e)
    {
        ((IAlertByVM)BindingContext).closePopUpView();
    }
}
