/*
 * Registration page around SignUpViewModel. It defaults the document type to "DNI". Before asking
 * the view model to check the user, it validates the login as an email address. While that check
 * runs it shows a loading dialog. IsCheckingUser blocks overlapping checks, and setting it to
 * false hides the dialog. Editing the mail field clears both the format error and UserCanRegister.
 */
using Microsoft.Maui.Controls.Xaml;
using DralaNor.Views.Shared;
using DralaNor.Translations;
using Acr.UserDialogs;
using DralaNor.ViewModels;
using DralaNor.Utils;
using DralaNor.Services;
using DralaNor.Models;
using System;

namespace DralaNor.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class SignUpPage : ELNELORContentPage
{
    private bool isCheckingUser;
    /// <summary>
    /// Nothing in this class resets it to false; CheckUser is executed with this page as its
    /// parameter.
    /// </summary>
    public bool IsCheckingUser
    {
        get
        {
            return isCheckingUser;
        }

        set
        {
            isCheckingUser = value;
            if (!isCheckingUser)
            {
                UserDialogs.Instance.HideLoading();
            }
        }
    }

    private SignUpViewModel signUpViewModel
    {
        get;
        set;
    }

    public SignUpPage()
    {    
        signUpViewModel = new SignUpViewModel();
        BindingContext = signUpViewModel;
        // The default is set before InitializeComponent, so the bound picker starts with "DNI".
        signUpViewModel.CurrentUser.DocumentType = "DNI";
        InitializeComponent();
    }

    private void obreFormulariContacte(object sender, EventArgs e)
    {
        App.Current.MainPage.Navigation.PushAsync(new ContactPage(false));
    }

    private void FindCityByPostalCode(object sender, FocusEventArgs e)
    {
        signUpViewModel.FindCityByPostalCode();
    }

    private void CheckUser(object sender, EventArgs args)
    {
        string patternMail = @"^([\w\.\-]+)@([\w\-]+)((\.(\w){2,})+)$";
        if (string.IsNullOrWhiteSpace(signUpViewModel.CurrentUser.Login) || !System.Text.RegularExpressions.Regex.IsMatch(signUpViewModel.CurrentUser.Login, patternMail)){
            this.signUpViewModel.invalidFormatMail = true;
            return;
        }
        else
        {
            this.signUpViewModel.invalidFormatMail = false;
            // A second tap while a check is running is ignored instead of starting another command
            // and another loading dialog.
            if (!IsCheckingUser)
            {
                this.IsCheckingUser = true;
                UserDialogs.Instance.ShowLoading(Translations.Translations.ShowLoadingLoading);
                this.signUpViewModel.CheckUser.Execute(this);
            }
        }
    }

    private void mailChanged(object sender, TextChangedEventArgs e)
    {
        this.signUpViewModel.invalidFormatMail=false;
        // Any edit invalidates the result of the previous user check.
        this.signUpViewModel.UserCanRegister = false;
    }

    public void tapStackLayout(object sender, EventArgs e)
    {
        DeviceUtils.focusInputClickedST(sender, e);
    }
}
