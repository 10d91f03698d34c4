/*
 * Hosts the unsubscribe section. The constructor sets the view model, then marks the section as a
 * restricted root entry. It also starts the side menu off-screen to the right and links the menu
 * back to this page. AnimateSideMenu slides the menu between off-screen and on-screen.
 */
using DralaNor.Models;
using DralaNor.Translations;
using DralaNor.ViewModels.MySpace;
using DralaNor.Views.Shared;
using Microsoft.Maui.Devices;
using Microsoft.Maui.ApplicationModel;

namespace DralaNor.Views.MySpace.Unsubscribe;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class UnsubscribePage : ELNELORContentPage
{
    private UnsubscribeViewModel vm { get; set; }
    public double DeviceWidth { get; set; }
    public bool menuToggled { get; set; }
    public UnsubscribePage()
    {
        this.vm = new UnsubscribeViewModel();
        this.BindingContext = this.vm;

        this.Section = new Section()
        {
            Id = SectionIdentificator.UNSUBSCRIBE,
            Title = Translations.Translations.Unsubscribe,
            IsRoot = true,
            Image = "baixa_icon",
            IsRestricted = true
        };

        InitializeComponent();

        DeviceWidth = DeviceDisplay.MainDisplayInfo.Width;
        // Not awaited, so the constructor carries on while the 500 ms slide runs.
        sideMenu.TranslateTo(DeviceWidth, 0, 500);
        this.menuToggled = false;
        (sideMenu.Children.First() as Classes.UI.SideMenu).ParentPage = this;
    }

    public override async void AnimateSideMenu(object sender, EventArgs e)
    {
        var width = DeviceWidth;

        // True means the menu is open, so it slides back out by the stored width. The flag flips
        // only after the animation finishes.
        if (this.menuToggled)
        {
            await sideMenu.TranslateTo(width, 0, 500);
            this.menuToggled = !this.menuToggled;
        }
        else
        {
            await sideMenu.TranslateTo(0, 0, 500);
            this.menuToggled = !this.menuToggled;
        }
    }

}
