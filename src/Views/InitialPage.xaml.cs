/*
 * Code-behind for a page whose only setup is loading its XAML.
 */
namespace DralaNor.Views;

public partial class InitialPage : ContentPage
{
	public InitialPage()
    {
        InitializeComponent();
    }
}
