#region Dependencies

using DralaNor.ViewModels;
using Microsoft.Maui.Controls;
using System;

#endregion Dependencies

namespace DralaNor.Views
{
	/// <summary>
	/// Sign-in form shown in MySpacePage: the e-mail is checked first, then the password is sent.
	/// Each flag stays set while its request runs, so a second tap does not send it again; the view
	/// model clears them when the reply comes.
	/// </summary>
	public partial class SignInView : ContentView
	{
		private MySpacePage ContentPageDelegate;
		private SignInViewModel vm;

		public bool IsCheckingUser { get; set; }
		public bool IsValidatingCredentials { get; set; }

		public SignInView(MySpacePage contentPageDelegate)
		{
			ContentPageDelegate = contentPageDelegate;
			vm = new SignInViewModel(this);
			BindingContext = vm;
			InitializeComponent();
		}

		void CheckUser(object sender, EventArgs e)
		{
			if (IsCheckingUser)
				return;
			IsCheckingUser = true;
			vm.CheckUser.Execute(this);
		}

		void SendCredentials(object sender, EventArgs e)
		{
			if (IsValidatingCredentials)
				return;
			IsValidatingCredentials = true;
			vm.SendCredentials.Execute(this);
		}

		void ShowRecoverPassword(object sender, EventArgs e)
		{
			ContentPageDelegate.ShowRecoverPassword();
		}

		public void ShowSetupPINView()
		{
			ContentPageDelegate.ShowSetupPIN();
		}
	}
}
