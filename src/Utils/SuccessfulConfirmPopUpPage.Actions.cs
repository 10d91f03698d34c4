/*
 * Holds the texts and accept or cancel callbacks of a confirmation popup, letting only the first
 * button tap run its callback.
 */
using DralaNor.Views.Shared;
using Microsoft.Maui.Controls.Xaml;
using System;

namespace DralaNor.Utils;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class SuccessfulConfirmPopUpPage
{
    public string TitleText { get; set; }
    public string Description { get; set; }
    public string AcceptText { get; set; }
    public string CancelText { get; set; }
    private Action AcceptAction { get; set; }
    private Action CancelAction { get; set; }

    /// <summary>
    /// Set by whichever handler runs first and never reset, so later taps on either button do
    /// nothing.
    /// </summary>
    private bool clicked { get; set; }
    private void acceptAction(object sender, EventArgs e)
    {
        if (clicked) return;

        clicked = true;
        // Throws NullReferenceException if no accept action was assigned.
        AcceptAction.Invoke();
    }

    private void cancelAction(object sender, EventArgs e)
    {
        if (clicked) return;

        clicked = true;
        CancelAction.Invoke();
    }
}
