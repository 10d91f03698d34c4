/*
 * Shows the clinical-data sharing page: it registers a restricted root section, binds a new view
 * model and sets up a side menu that slides in from the right. Entry text changes make the view
 * model refresh. A checkbox change reaches the view model as an access-type change only when it
 * differs from the current permission.
 */
namespace DralaNor.Views.MySpace.ShareClinicalData;

using DralaNor.ViewModels.MySpace;
using DralaNor.Models;
using DralaNor.Translations;
using DralaNor.Views.Shared;
using DralaNor.Classes.UI;
using System.Drawing;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class ShareClinicalDataPage : ELNELORContentPage
{
    ShareClinicalDataViewModel vm;
    public double DeviceWidth { get; set; }
    public bool menuToggled { get; set; }

    public ShareClinicalDataPage()
    {
        Section = new Section
        {
            Id = SectionIdentificator.SHARE_CLINICAL_DATA,
            Title = Translations.ShareClinicalData,
            IsRoot = true,
            Image = "compartir_dades_icon",
            IsRestricted = true,
        };
        vm = new ShareClinicalDataViewModel();
        BindingContext = vm;
        InitializeComponent();

        DeviceWidth = DeviceDisplay.MainDisplayInfo.Width;
        // Parks the menu one display width to the right, off-screen. The call is not awaited, and
        // menuToggled starts false to match.
        sideMenu.TranslateTo(DeviceWidth, 0, 500);
        menuToggled = false;
        (sideMenu.Children.First() as SideMenu).ParentPage = this;
    }
    void Entry_TextChanged(System.Object sender, Microsoft.Maui.Controls.TextChangedEventArgs e)
    {
        vm.updateView();
    }

    void AccessType_CheckedChanged(System.Object sender, Microsoft.Maui.Controls.CheckedChangedEventArgs e)
    {
        // Only the user's own changes count: the other box following the new access type is not one.
        var type = sender == checkReadonly ? "READ" : "EDIT";
        if (e.Value != (type == "READ" ? vm.CurrentShareInfoPermission.ReadOnly : vm.CurrentShareInfoPermission.Edition))
            vm.changeAccessType(type, e.Value);
    }

    public override async void AnimateSideMenu(System.Object sender, System.EventArgs e)
    {
        var X = DeviceWidth;
        // The flag flips only after the 500 ms slide finishes, so a tap mid-slide still sees the
        // old state and repeats the same direction.
        if (!menuToggled)
        {
            await sideMenu.TranslateTo(0, 0, 500); //TranslationX es 0, TranslationY es 0, milisegundos
            menuToggled = !menuToggled;
        }
        else
        {
            await sideMenu.TranslateTo(X, 0, 500); //TranslationX es X, TranslationY es 0, milisegundos
            menuToggled = !menuToggled;
        }
    }

}
