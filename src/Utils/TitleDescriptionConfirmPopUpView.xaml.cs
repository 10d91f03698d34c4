/*
 * Code-behind for a confirm pop-up whose close, accept and cancel handlers forward to an
 * IConfirmByVM binding context.
 */
namespace DralaNor.Utils;
using Microsoft.Maui.Controls;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class TitleDescriptionConfirmPopUpView : ContentView
{
	public TitleDescriptionConfirmPopUpView()
	{
		InitializeComponent();
	}

    /// <summary>
    /// A binding context that does not implement the interface throws InvalidCastException here,
    /// and a null one throws NullReferenceException.
    /// </summary>
    private void closeView(object sender, EventArgs e)
    {
        ((IConfirmByVM)BindingContext).closePopUpView();
    }

    private void acceptAction(object sender, EventArgs e)
    {
        ((IConfirmByVM)BindingContext).acceptPopUpAction();
    }

    private void cancelAction(object sender, EventArgs e)
    {
        ((IConfirmByVM)BindingContext).cancelPopUpAction();
    }
}
