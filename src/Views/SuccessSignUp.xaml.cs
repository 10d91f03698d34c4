/*
 * Confirms a finished sign-up on a page without a navigation bar, shows an optional message in
 * red, and broadcasts SessionOpened through MessagingCenter when the skip handler fires.
 */
using DralaNor.Translations;
using DralaNor.Views.Shared;

namespace DralaNor.Views;

public partial class SuccessSignUpPage : ELNELORContentPage
{
    public bool withAppointment { get;set; }
    public SuccessSignUpPage(bool withAppointment, String msg)
	{
		this.BindingContext = this;
        NavigationPage.SetHasNavigationBar(this, false);

        InitializeComponent();
        if (!string.IsNullOrEmpty(msg))
        {
            labelAppointmentScheduled.Text = msg.Replace("@", "");
            labelAppointmentScheduled.TextColor = Colors.Red;
        }
            

        this.withAppointment = withAppointment;
        // Raised by hand because the property has no change notification and the page became its
        // own binding context before the value was set.
        OnPropertyChanged(nameof(this.withAppointment));
	}



    private void skipPage(object sender, EventArgs e)
    {
        MessagingCenter.Instance.Send((ELNELORContentPage)this, "SessionOpened");
    }
}
