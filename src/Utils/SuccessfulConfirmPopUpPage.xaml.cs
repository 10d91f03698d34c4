using DralaNor.Views;
using DralaNor.Views.Shared;
using System.Windows.Input;
using DralaNor.Services;
using DralaNor.Models;
using Newtonsoft.Json;

namespace DralaNor.Utils;

public partial class SuccessfulConfirmPopUpPage : ELNELORContentPage
{
	public ICommand optionOneCommand { get; set; }
	public ICommand optionTwoCommand { get; set; }
	private Boolean undismissable { get; set; }

	/// <summary>
	/// Modal page with two caller-supplied actions; each action is wrapped in a Command so the XAML
	/// buttons can bind to it through BindingContext = this. The fifth argument also marks the
	/// pop-up as a warning (error_alert icon instead of check_ok).
	/// </summary>
	public SuccessfulConfirmPopUpPage(String title, String msg, String textActionBtnOk, String textActionBtnCancel, Boolean undismissable, Action actionOk, Action actionCancel)
	{
		this.undismissable = undismissable;
		this.TitleText = title;
		this.Description = msg;
		this.AcceptText = textActionBtnOk;
		this.CancelText = textActionBtnCancel;
		this.AcceptAction = actionOk;
		this.CancelAction = actionCancel;
		InitializeComponent();

		lblTitle.Text = title;
		lblMsg.Text = msg;
		btnDismissOption.Text = textActionBtnOk;
		btnNeutralOption.Text = textActionBtnCancel;

		// Both commands go through the handlers, so at most one action ever runs.
		optionOneCommand = new Command(() => acceptAction(this, EventArgs.Empty));
		optionTwoCommand = new Command(() => cancelAction(this, EventArgs.Empty));

		BindingContext = this;

		// img exists only after InitializeComponent, so the icon is chosen here.
		if (undismissable)
			img.Source = ImageSource.FromFile("error_alert");
		else img.Source = ImageSource.FromFile("check_ok");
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
