using DralaNor.Views.Shared;
using Microsoft.Maui.Controls.Xaml;
using System;

namespace DralaNor.Utils;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class SuccessfulConfirmPopUpPage : ELNELORContentPage
{
    public string TitleText { get; set; }
    public string Description { get; set; }
    public string AcceptText { get; set; }
    public string CancelText { get; set; }
    private Action AcceptAction { get; set; }
    private Action CancelAction { get; set; }

    /// <summary>
    /// Set by the first tap on either button and never reset, so at most one action ever runs.
    /// </summary>
    private bool clicked { get; set; }
    public SuccessfulConfirmPopUpPage(string _title, string _description, string _acceptText, string _cancelText, bool isWarning, Action _acceptAction, Action _cancelAction)
    {
        this.TitleText = _title;
        this.Description = _description;
        this.AcceptText = _acceptText;
        this.CancelText = _cancelText;
        this.AcceptAction = _acceptAction;
        this.CancelAction = _cancelAction;

        // The context is set before InitializeComponent so that the XAML bindings pick up the
        // texts.
        BindingContext = this;

        InitializeComponent();

        // img exists only after InitializeComponent, so the icon is chosen here.
        if (isWarning)
            img.Source = ImageSource.FromFile("error_alert");
        else img.Source = ImageSource.FromFile("check_ok");
    }

    private void acceptAction(object sender, EventArgs e)
    {
        if (clicked) return;

        // The flag is set before invoking, so a repeated tap during the action does nothing.
        clicked = true;
        AcceptAction.Invoke();
    }

    private void cancelAction(object sender, EventArgs e)
    {
        if (clicked) return;

        clicked = true;
        CancelAction.Invoke();
    }
}
