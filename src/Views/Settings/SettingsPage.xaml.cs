using DralaNor.Classes.UI;
using DralaNor.Models;
using DralaNor.Translations;
using DralaNor.ViewModels;
using DralaNor.Views.Shared;
using Microsoft.Maui.Layouts;
using Microsoft.Maui.Controls.PlatformConfiguration;
#if IOS
using Microsoft.Maui.Platform;
#endif

namespace DralaNor.Views.Settings
{
    public partial class SettingsPage : ELNELORContentPage
    {
        SettingsViewModel vm;
        bool heightUpdated = false;
        public double DeviceWidth{ get; set; }
        public bool menuToggled {get;set;}
        public SettingsPage()
        {
			firstTimeShown = true;
			Section = new Section()
			{
				Id = SectionIdentificator.CONFIGURE,
				Title = Translations.Translations.Configure,
				IsRoot = true,
				Image = "configuracio_icon", 
				IsRestricted = true
			};

            vm = new SettingsViewModel();
            BindingContext = vm;

            InitializeComponent();
            DeviceWidth = DeviceDisplay.MainDisplayInfo.Width;
            sideMenu.TranslateTo(DeviceWidth, 0, 500);
            menuToggled = false;
            var sideMenuObject = sideMenu.Children.First() as SideMenu;
            sideMenuObject.ParentPage = this;
        }
        bool radioProcess = false;
        bool firstTimeShown = false;
        async void radioBehaviour(System.Object sender, Microsoft.Maui.Controls.CheckedChangedEventArgs e)
        {
			if (radioProcess)
				return;
			if (firstTimeShown)
			{
				firstTimeShown = false;
				return;
			}
			radioProcess = true;
			var languageConfigClicked = ((Microsoft.Maui.Controls.View)sender).BindingContext as LanguageConfig;

			foreach (var languageConfigListItem in vm.languages)
			{
				if (languageConfigListItem.language == languageConfigClicked.language)
				{
					languageConfigListItem.selected = e.Value;
				}
				else
				{
					languageConfigListItem.selected = false;
				}
			}
			vm.updateView();

			radioProcess = false;
		}

        public override async void AnimateSideMenu(object sender, EventArgs e){
            double startPos = this.DeviceWidth;
            if(menuToggled){
                await sideMenu.TranslateTo(startPos, 0, 500);
                menuToggled = !menuToggled;
            }
            else
            {
                await sideMenu.TranslateTo(0, 0, 500);
                menuToggled = !menuToggled;
            }
        }
	}
}
