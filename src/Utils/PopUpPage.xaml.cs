/*
 * Modal page showing a title, one or two descriptions and an error or non-error style; its dismiss
 * handler pops the main page's topmost modal.
 */
using DralaNor.Views.Shared;
using Microsoft.Maui.Controls.Xaml;

namespace DralaNor.Utils;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class PopUpPage : ELNELORContentPage
{
    public bool IsError { get; set; } = false;

    /// <summary>
    /// Computed from IsError so the markup can bind to the non-error layout.
    /// </summary>
    public bool IsNotError { get { return !IsError; } }
    public string TitleText { get; set; } = null;
    public string Description { get; set; } = null;

    public string Description2 { get; set; } = null;
    public ImageSource AdditionalImage { get; set; } = null;

    public PopUpPage(bool _isError, string _title, string _descrip, string _descrip2 = null)
    {
        IsError = _isError;
        TitleText = _title;
        Description = _descrip;
        Description2 = _descrip2;

        // The context is set before InitializeComponent so the markup's bindings read these
        // properties when it loads.
        BindingContext = this;

        InitializeComponent();
    }

    private async void skipPage(object sender, EventArgs e)
    {
        // This pops whatever modal is on top of the main page's stack, which is this page only if
        // it was pushed modally and is still on top.
        await Application.Current.MainPage.Navigation.PopModalAsync();
    }

}
