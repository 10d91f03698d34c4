/*
 * Shows the current hospital. The constructor registers the page's section metadata, renders the
 * hospital's Markdown description and optional sidebar into one HTML document for the web view,
 * and moves the side menu off-screen. A handler opens the platform map app at the hospital's
 * coordinates, and AnimateSideMenu slides the menu in or out based on menuToggled.
 */
namespace DralaNor.Views.CurrentHospital
{
    using DralaNor.Classes.UI;
    using DralaNor.Models;
    using DralaNor.ViewModels.CurrentHospital;
    using Markdig;
    using Microsoft.Maui.ApplicationModel;
    using Microsoft.Maui.Controls;
    using Microsoft.Maui.Controls.Xaml;
    using Microsoft.Maui.Devices;
    using System;
    using System.Linq;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CurrentHospitalPage : Shared.ELNELORContentPage
    {
        private CurrentHospitalViewModel vm;

        public CurrentHospitalPage()
        {
            vm = new CurrentHospitalViewModel();
            this.BindingContext = vm;

            this.Section = new Models.Section()
            {
                Id = SectionIdentificator.CURRENT_HOSPITAL,
                Title = Translations.Translations.CurrentHospital,
                IsRoot = true,
                Image = "la_elnelor_icon",
	        IsRestricted = true
            };
            this.InitializeComponent();

            this.htmlDescription.HorizontalOptions = LayoutOptions.Fill;
            this.htmlDescription.VerticalOptions = LayoutOptions.StartAndExpand;

            // Set description source
            vm.ELNELOR_Hospital.DescriptionHTML = new HtmlWebViewSource();
            vm.ELNELOR_Hospital.DescriptionHTML.SetBinding(HtmlWebViewSource.HtmlProperty, "HTMLDesc");

            // The description sits in a white block. A sidebar, when present and non-empty, is
            // appended in a light blue block before the closing tags.
            vm.ELNELOR_Hospital.DescriptionHTML.Html = "<html>" + "<body>" + "<div style=\"background-color: #FFFFFFFF\">"
                + Markdown.ToHtml(vm.ELNELOR_Hospital.Description) + "</div>";
            if (!string.IsNullOrEmpty(vm.ELNELOR_Hospital.Sidebar))
                vm.ELNELOR_Hospital.DescriptionHTML.Html += "<div style=\"background-color: rgba(229, 247, 251, 0.97); padding: 2px 0px\">"
                + Markdown.ToHtml(vm.ELNELOR_Hospital.Sidebar) + "</div>";
            vm.ELNELOR_Hospital.DescriptionHTML.Html += "</body></html>";

            this.htmlDescription.SetBinding(HtmlWebViewSource.HtmlProperty, "HTMLDesc");
            this.htmlDescription.Source = vm.ELNELOR_Hospital.DescriptionHTML;
            this.htmlDescription.BindingContextChanged += (object sender, EventArgs args) =>
            {
                vm.ELNELOR_Hospital.DescriptionHTML.BindingContext = vm.ELNELOR_Hospital.DescriptionHTML.BindingContext;
            };

            //Init sideMenu invisible:
            DeviceWidth = DeviceDisplay.MainDisplayInfo.Width;
            // Moves the menu right by the display width over 500 ms. The animation is not awaited,
            // so construction continues while it runs.
            this.sideMenu.TranslateTo(DeviceWidth, 0.0, 500);
            menuToggled = false;
            ((SideMenu)this.sideMenu.Children.First()).ParentPage = this;
        }

        private async void howToGetThere(object sender, EventArgs e)
        {
            string latitude = vm.ELNELOR_Hospital.Latitude;
            string longitude = vm.ELNELOR_Hospital.Longitude;
            // Apple Maps gets the coordinates and the hospital title as the query. Platforms other
            // than iOS and Android open nothing.
            if (Device.RuntimePlatform == Device.iOS)
            {
                await Launcher.OpenAsync("http://maps.apple.com/?t=k&z=10&ll=" + latitude + "," + longitude + "&q=" + vm.ELNELOR_Hospital.Title);
            }
            else if (Device.RuntimePlatform == Device.Android)
            {
                // Google Maps gets the coordinates joined with "+" as both query and location, at
                // zoom level 10.
                await Launcher.OpenAsync("http://maps.google.com/maps?&z=10&q=" + latitude + "+" + longitude + "&ll=" + latitude + "+" + longitude);
            }

        }

        /// <summary>
        /// The flag flips only after the slide finishes, so a second tap during the animation still
        /// sees the old state.
        /// </summary>
        public override async void AnimateSideMenu(object sender, EventArgs e)
        {
            double width = DeviceWidth;
            if (menuToggled)
            {
                //Hide Menu
                await this.sideMenu.TranslateTo(width, 0.0, 500);
                menuToggled = !menuToggled;
            }
            else
            {
                //Show Menu
                await this.sideMenu.TranslateTo(0.0, 0.0, 500);
                menuToggled = !menuToggled;
            }
        }

        /// <summary>
        /// Display width taken from device info, used as the off-screen offset for the side menu.
        /// </summary>
        public double DeviceWidth { get; set; }
        public bool menuToggled { get; set; }

        private void OnHtmlDescriptionNavigated(object sender, EventArgs args)
        {
            vm.ELNELOR_Hospital.DescriptionHTML.BindingContext = vm.ELNELOR_Hospital.DescriptionHTML.BindingContext;
        }
    }
}
