using DralaNor.ViewModels;
using DralaNor.Views.Shared;

namespace DralaNor.Views.MySpace;

/// <summary>
/// Shown modally from the sign-in form: asks for the e-mail and sends the recovery request.
/// </summary>
public partial class RecoverPasswordPage : ELNELORContentPage
{
    public RecoverPasswordPage()
    {
        BindingContext = new RecoverPasswordPageViewModel(this);
        InitializeComponent();
    }

    private async void Close(object sender, EventArgs e)
    {
        await Navigation.PopModalAsync();
    }
}
