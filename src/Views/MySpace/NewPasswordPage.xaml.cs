/*
 * A second password change screen, separate from ChangePasswordPage, that builds its XAML layout
 * and shows the same translated password change title.
 */
namespace DralaNor.Views.MySpace;
using CommunityToolkit.Maui.Core;
using CommunityToolkit.Maui.Alerts;
using DralaNor.Classes.UI;
using DralaNor.Classes.OwnApi;
using DralaNor.Classes;
using Microsoft.Maui.Controls.Shapes;
using DralaNor.Classes.Enums;
using DralaNor.Models;
using DralaNor.Views.Shared;

public partial class NewPasswordPage : ELNELORContentPage
{
	public NewPasswordPage()
	{
		InitializeComponent();

        // This is the same title resource that ChangePasswordPage uses, so both screens show
        // identical heading text.
        Title = Translations.Translations.PasswordChange;
	}
}
