/*
 * Content view whose close handler hands the close request to its binding context.
 */
using Microsoft.Maui.Controls.Xaml;

namespace DralaNor.Utils;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class SimpleMessagePopUpView : ContentView
{
    public SimpleMessagePopUpView()
    {
        InitializeComponent();
    }
    /// <summary>
    /// The cast throws if the binding context does not implement IAlertByVM.
    /// </summary>
    void closeView(object sender, EventArgs e)
    {
        ((IAlertByVM)BindingContext).closePopUpView();
    }

}
