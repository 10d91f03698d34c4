using DralaNor.Views;
using System.Windows.Input;
using DralaNor.Services;
using DralaNor.Models;
using Newtonsoft.Json;

namespace DralaNor.Utils;

public partial class SuccessfulConfirmPopUpPage : ContentPage
{
	public ICommand optionOneCommand { private get; set; }
	public ICommand optionTwoCommand { private get; set; }
	private Boolean undismissable { get; set; }

	/// <summary>
	/// Modal page with two caller-supplied actions; each action is wrapped in a Command so the XAML
	/// buttons can bind to it through BindingContext = this.
	/// </summary>
	public SuccessfulConfirmPopUpPage(String title, String msg, String textActionBtnOk, String textActionBtnCancel, Boolean undismissable, Action actionOk, Action actionCancel)
	{
		this.undismissable = undismissable;
		InitializeComponent();

		lblTitle.Text = title;
		lblMsg.Text = msg;
		btnDismissOption.Text = textActionBtnOk;
		btnNeutralOption.Text = textActionBtnCancel;

		optionOneCommand = new Command(actionOk);
		optionTwoCommand = new Command(actionCancel);

		BindingContext = this;
	}

    protected override bool OnBackButtonPressed()
    {
        // When undismissable, the hardware back button is swallowed so the user must pick one of
        // the two buttons.
        if(undismissable){
            return true;
        }else { 
			return base.OnBackButtonPressed();
        }
    }
}
