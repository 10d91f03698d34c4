/*
 * A password change screen that loads its layout from XAML and uses the translated password change
 * text as its page title.
 */
using CommunityToolkit.Maui.Alerts;
using DralaNor.Classes;
using DralaNor.Classes.Enums;
using DralaNor.Classes.OwnApi;
using DralaNor.Classes.UI;
using DralaNor.Models;
using DralaNor.Views.Shared;
using Microsoft.Maui.Controls.Shapes;

namespace DralaNor.Views.MySpace;

public partial class ChangePasswordPage : ELNELORContentPage
{
    public ChangePasswordPage()
    {
        InitializeComponent();

        // The title comes from the translation resources, so it follows the app's current
        // language.
        Title = Translations.Translations.PasswordChange;
    }
}
