/*
 * Shows the legal notice. The view model is created and bound first, then the page's section is
 * registered and the XAML is loaded. The view model's Markdown description is converted to HTML
 * with Markdig and shown in a web view. Toolbar items are dropped when secure storage has no main
 * patient key, and the side menu starts off-screen. AnimateSideMenu slides that menu between x =
 * DeviceWidth (closed) and x = 0 (open).
 */
using DralaNor.ViewModels.LegalNotice;
using Microsoft.Maui.Controls.Xaml;
using DralaNor.Models;
using DralaNor.Translations;
using DralaNor.Views.Shared;
using DralaNor.Classes.UI;
using Markdig;
using DralaNor.Classes;
using System.ComponentModel;
using DralaNor.Services;

namespace DralaNor.Views.LegalNotice;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class LegalNoticePage : ELNELORContentPage
{
    #region Properties

    LegalNoticeViewModel vm { get; set; }
    public double DeviceWidth { get; set; }
    public bool menuToggled { get; set; }

    #endregion

    public LegalNoticePage()
	{

        // The view model is bound before InitializeComponent so that XAML bindings resolve against
        // it while the page loads.
        vm = new();
        this.BindingContext = vm;

        Section = new Section
        {
            Id = SectionIdentificator.LEGAL_NOTICE,
            Title = DralaNor.Translations.Translations.LegalNotice,
            IsRoot = true,
            Image = "avis_legal_icon",
            IsRestricted = true
        };

		InitializeComponent();

        htmlDescription.HorizontalOptions = LayoutOptions.Fill;
        htmlDescription.VerticalOptions = LayoutOptions.StartAndExpand;

        vm.LegalNotice.DescriptionHTML = new HtmlWebViewSource();
        vm.LegalNotice.DescriptionHTML.SetBinding(HtmlWebViewSource.HtmlProperty, "HTMLDesc");
        // The Markdown is wrapped in a full document with a white body; for example, a description
        // of "**a**" becomes a body holding "<p><strong>a</strong></p>".
        vm.LegalNotice.DescriptionHTML.Html = "<html><body style=\"background-color: #FFFFFFFF\">" + Markdown.ToHtml(vm.LegalNotice.Description) + "</body></html>";

        htmlDescription.SetBinding(HtmlWebViewSource.HtmlProperty, "HTMLDesc");
        // The source is assigned after its Html is filled in, so the web view gets the rendered
        // text.
        htmlDescription.Source = vm.LegalNotice.DescriptionHTML;

        htmlDescription.BindingContextChanged += (sender, args) =>
        {
            vm.LegalNotice.DescriptionHTML.BindingContext = vm.LegalNotice.DescriptionHTML.BindingContext;

        };

        var hasMainPatient = DependencyService.Get<SecureStorageService>().HasKey("main_patient", false);

        if (!hasMainPatient)
        {
            // With no main patient stored, the page offers no toolbar actions.
            ToolbarItems.Clear();
        }

        // MainDisplayInfo.Width is in physical pixels, and it is used as the translation that
        // pushes the menu past the right edge.
        DeviceWidth = Microsoft.Maui.Devices.DeviceDisplay.MainDisplayInfo.Width;

        // Initially move the SideMenu off-screen
        sideMenu.TranslateTo(DeviceWidth, 0, 500);

        // Initial state is Close
        menuToggled = false;

        (sideMenu.Children.First() as SideMenu).ParentPage = this;

    }
    /// <summary>
    /// The open/closed flag flips only after the 500 ms slide has been awaited, so a second call
    /// during a slide still reads the old state.
    /// </summary>
    public override async void AnimateSideMenu(object sender, EventArgs e)
    {

        double endPos = DeviceWidth;

        // If menu is on Open State
        if (menuToggled)
        {
            // Slide the sideMenu to its original position
            await sideMenu.TranslateTo(endPos, 0, 500);
            menuToggled = !menuToggled;
        }
        // If menu is on Close State
        else
        {
            // Slide the sideMenu to the left side of the screen
            await sideMenu.TranslateTo(0, 0, 500);
            menuToggled = !menuToggled;
        }
    }

    private void OnDescriptionBindingContextChanged(object sender, EventArgs args)
    {
        vm.LegalNotice.DescriptionHTML.BindingContext = vm.LegalNotice.DescriptionHTML.BindingContext;
    }
}
