/*
 * Content view whose visual tree is built from its paired XAML markup.
 */
using DralaNor.Translations;
namespace DralaNor.Views.MySpace.ShareClinicalData;

public partial class DeletePermissionPopUpView :ContentView
{
    public DeletePermissionPopUpView()
    {
        // Creates the XAML-declared elements, which don't exist before this call.
        InitializeComponent();
    }

    void tancaPopUp(System.Object sender, System.EventArgs e)
    {
    }
}
