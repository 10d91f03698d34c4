/*
 * Side menu control that shows a fixed list of app sections and turns a tap on one of them into
 * logout, a PIN lock-screen request or page navigation. The constructor makes the control its own
 * binding context and fills the sections collection before the XAML is loaded. OpenSection handles
 * the list's selection change. It reads the "locked" and "pin" keys from secure storage to decide
 * whether a restricted section must first go through the lock screen, which it requests through a
 * "LockScreen" message. ParentPage must be assigned before any selection, because the handler uses
 * it both to push most pages and to animate the menu afterwards.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Acr.UserDialogs;
using DralaNor.Models;
using DralaNor.Services;
using DralaNor.Translations;
using DralaNor.Views;
using DralaNor.Views.CurrentHospital;
using DralaNor.Views.LegalNotice;
using DralaNor.Views.MySpace;
using DralaNor.Views.MySpace.ChangePassword;
using DralaNor.Views.MySpace.PersonalData;
using DralaNor.Views.MySpace.Unsubscribe;
using DralaNor.Views.Settings;
using DralaNor.Views.MySpace.Patients;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Devices;
using static DralaNor.Views.MySpace.ShareClinicalData.ShareClinicalDataPage;

namespace DralaNor.Classes.UI;

public partial class SideMenu : ContentView
{
    // Properties

    public DralaNor.Views.Shared.ELNELORContentPage ParentPage { get; set; }

    /// <summary>
    /// Set once in the constructor from the main display's width and not refreshed afterwards.
    /// </summary>
    public double DeviceWidth { get; set; }
    /// <summary>
    /// Backing list for the menu entries. Items are added in menu order, and LoadSections clears it
    /// first so the entries are never doubled.
    /// </summary>
    public ObservableCollection<Section> sections { get; set; } = new();



    public SideMenu()
	{
        // Bindings in the XAML resolve against this control, so the public sections collection is
        // reachable by name.
        BindingContext = this;
        // Filling the collection before InitializeComponent means the list already holds every
        // entry when its binding is first applied.
        LoadSections();
        // Loads the XAML and builds the visual tree, including the ListView whose selection change
        // OpenSection handles.
        InitializeComponent();
        // Read after the XAML is loaded; it does not depend on any binding.
        DeviceWidth = DeviceDisplay.MainDisplayInfo.Width;
    }

	// Load section data

	private void LoadSections()
	{
	    // Home is the only entry that is not restricted, so it never goes through the PIN check.
	    // It is also the only one that starts selected, and it has no icon.
	    Section homeSection = new Section
        {
            Id = SectionIdentificator.HOME,
            Title = Translations.Translations.Home,
            IsRoot = true,
            Image = "",
            IsRestricted = false,
            IsSelected = true,
        };
        // Highlight colour and font weight come from IsSelected at creation time. Home gets
        // LightGray and Bold, every other entry White and None. Nothing in this control recomputes
        // them if IsSelected changes later.
        homeSection.SelectedBgColor = homeSection.IsSelected ? Colors.LightGray : Colors.White;
        homeSection.selectedBold = homeSection.IsSelected ? FontAttributes.Bold : FontAttributes.None;

        // Restricted entries like this one open the lock screen instead of their page when a PIN
        // exists and the stored "locked" value is not "false".
        Section userManagmentSection = new Section
        {
            Id = SectionIdentificator.USER_MANAGMENT,
            Title = Translations.Translations.UserManagment,
            IsRoot = true,
            Image = "gestio_usuaris_icon",
            IsRestricted = true,
            IsSelected = false,
        };
        userManagmentSection.SelectedBgColor = userManagmentSection.IsSelected ? Colors.LightGray : Colors.White;
        userManagmentSection.selectedBold = userManagmentSection.IsSelected ? FontAttributes.Bold : FontAttributes.None;

        // This entry and the archived appointments entry both lead to AppointmentsPage and share
        // an icon. Only the page mode differs.
        Section upcomingAppointmentsSection = new Section
        {
            Id = SectionIdentificator.UPCOMING_APPOINTMENTS,
            Title = Translations.Translations.YourAppointments,
            IsRoot = true,
            Image = "cites_anteriors_icon",
            IsRestricted = true,
            IsSelected = false,
        };
        upcomingAppointmentsSection.SelectedBgColor = upcomingAppointmentsSection.IsSelected ? Colors.LightGray : Colors.White;
        upcomingAppointmentsSection.selectedBold = upcomingAppointmentsSection.IsSelected ? FontAttributes.Bold : FontAttributes.None;

        Section archivedAppointmentsSection = new Section
        {
            Id = SectionIdentificator.ARCHIVED_APPOINTMENTS,
            Title = Translations.Translations.ArchivedAppointments,
            IsRoot = true,
            Image = "cites_anteriors_icon",
            IsRestricted = true,
            IsSelected = false,
        };
        archivedAppointmentsSection.SelectedBgColor = archivedAppointmentsSection.IsSelected ? Colors.LightGray : Colors.White;
        archivedAppointmentsSection.selectedBold = archivedAppointmentsSection.IsSelected ? FontAttributes.Bold : FontAttributes.None;

        Section myDataSection = new Section
        {
            Id = SectionIdentificator.MY_DATA,
            Title = Translations.Translations.MyData,
            IsRoot = true,
            Image = "meves_dades_icon",
            IsRestricted = true,
            IsSelected = false,
         };
        myDataSection.SelectedBgColor = myDataSection.IsSelected ? Colors.LightGray : Colors.White;
        myDataSection.selectedBold = myDataSection.IsSelected ? FontAttributes.Bold : FontAttributes.None;

        Section configureSection = new Section
        {
            Id = SectionIdentificator.CONFIGURE,
            Title = Translations.Translations.Configure,
            IsRoot = true,
            Image = "configuracio_icon",
            IsRestricted = true,
            IsSelected = false,
        };
        configureSection.SelectedBgColor = configureSection.IsSelected ? Colors.LightGray : Colors.White;
        configureSection.selectedBold = configureSection.IsSelected ? FontAttributes.Bold : FontAttributes.None;

        Section shareClinicalDataSection = new Section
        {
            Id = SectionIdentificator.SHARE_CLINICAL_DATA,
            Title = Translations.Translations.ShareClinicalData,
            IsRoot = true,
            Image = "compartir_dades_icon",
            IsRestricted = true,
            IsSelected = false,
        };
        shareClinicalDataSection.SelectedBgColor = shareClinicalDataSection.IsSelected ? Colors.LightGray : Colors.White;
        shareClinicalDataSection.selectedBold = shareClinicalDataSection.IsSelected ? FontAttributes.Bold : FontAttributes.None;

        Section contactFormSection = new Section
        {
            Id = SectionIdentificator.CONTACT_FORM,
            Title = Translations.Translations.ContactForm,
            IsRoot = true,
            Image = "contacte_icon",
            IsRestricted = true,
            IsSelected = false,
        };
        contactFormSection.SelectedBgColor = contactFormSection.IsSelected ? Colors.LightGray : Colors.White;
        contactFormSection.selectedBold = contactFormSection.IsSelected ? FontAttributes.Bold : FontAttributes.None;

        Section changePasswordSection = new Section
        {
            Id = SectionIdentificator.CHANGE_PASSWORD,
            Title = Translations.Translations.ChangePassword,
            IsRoot = true,
            Image = "canviar_pass_icon",
            IsRestricted = true,
            IsSelected = false,
        };
        changePasswordSection.SelectedBgColor = changePasswordSection.IsSelected ? Colors.LightGray : Colors.White;
        changePasswordSection.selectedBold = changePasswordSection.IsSelected ? FontAttributes.Bold : FontAttributes.None;

        Section unsubscribeSection = new Section
        {
            Id = SectionIdentificator.UNSUBSCRIBE,
            Title = Translations.Translations.Unsubscribe,
            IsRoot = true,
            Image = "baixa_icon",
            IsRestricted = true,
            IsSelected = false,
        };
        unsubscribeSection.SelectedBgColor = unsubscribeSection.IsSelected ? Colors.LightGray : Colors.White;
        unsubscribeSection.selectedBold = unsubscribeSection.IsSelected ? FontAttributes.Bold : FontAttributes.None;

        Section legalNoticeSection = new Section
        {
            Id = SectionIdentificator.LEGAL_NOTICE,
            Title = Translations.Translations.LegalNotice,
            IsRoot = true,
            Image = "avis_legal_icon",
            IsRestricted = true,
            IsSelected = false,
        };
        legalNoticeSection.SelectedBgColor = legalNoticeSection.IsSelected ? Colors.LightGray : Colors.White;
        legalNoticeSection.selectedBold = legalNoticeSection.IsSelected ? FontAttributes.Bold : FontAttributes.None;

        Section currentHospitalSection = new Section
        {
            Id = SectionIdentificator.CURRENT_HOSPITAL,
            Title = Translations.Translations.CurrentHospital,
            IsRoot = true,
            Image = "la_elnelor_icon",
            IsRestricted = true,
            IsSelected = false,
        };
        currentHospitalSection.SelectedBgColor = currentHospitalSection.IsSelected ? Colors.LightGray : Colors.White;
        currentHospitalSection.selectedBold = currentHospitalSection.IsSelected ? FontAttributes.Bold : FontAttributes.None;

        // Logout is marked restricted, but OpenSection tests for LOGOUT before the restriction, so
        // it always shows the confirmation instead of the lock screen.
        Section logoutSection = new Section
        {
            Id = SectionIdentificator.LOGOUT,
            Title = Translations.Translations.Logout,
            IsRoot = true,
            Image = "tancar_sessio_icon",
            IsRestricted = true,
            IsSelected = false,
        };
        logoutSection.SelectedBgColor = logoutSection.IsSelected ? Colors.LightGray : Colors.White;
        logoutSection.selectedBold = logoutSection.IsSelected ? FontAttributes.Bold : FontAttributes.None;

        // Clearing first keeps the collection at exactly thirteen entries if this method runs
        // again.
        sections.Clear();
        // The order of these Add calls is the order the entries appear in the menu.
        sections.Add(homeSection);
        sections.Add(userManagmentSection);
        sections.Add(upcomingAppointmentsSection);
        sections.Add(archivedAppointmentsSection);
        sections.Add(myDataSection);
        sections.Add(configureSection);
        sections.Add(shareClinicalDataSection);
        sections.Add(contactFormSection);
        sections.Add(changePasswordSection);
        sections.Add(unsubscribeSection);
        sections.Add(legalNoticeSection);
        sections.Add(currentHospitalSection);
        sections.Add(logoutSection);
    }
    
    // Methods

    async void OpenSection(object sender, SelectedItemChangedEventArgs e)
    {
        // Any exception from the steps below ends the handler without rethrowing. The later
        // deselect and menu animation are then skipped.
        try
        {

            // The handler clears SelectedItem at the end, and that raises the selection change
            // again with a null item. This check makes that second call do nothing.
            if (((ListView)sender).SelectedItem != null)
            {
                // The list is bound to sections, so its selected item is a Section.
                var selectedSection = (Section)((ListView)sender).SelectedItem;

                // The section counts as unlocked only when storage says so explicitly.
                bool isUnlocked = false;

                var secureStorageService = DependencyService.Get<SecureStorageService>();

                // Check if the LockScreenPage is already visible
                if (secureStorageService.HasKey("locked"))
                {
                    // Only the exact stored string "false" (set after an unlock) sets the flag. A
                    // missing key or any other value leaves it false.
                    isUnlocked = secureStorageService.GetValue("locked") == "false";
                }

                // Only the presence of the key is tested; the stored PIN itself is not read here.
                bool hasPinSetUp = secureStorageService.HasKey("pin");

                // Exception: Log out should always show a log out confirmation popup.
                if (selectedSection.Id == SectionIdentificator.LOGOUT)
                {
                    // These are static defaults, so the button texts also apply to any later
                    // confirm dialog that does not set its own.
                    ConfirmConfig.DefaultOkText = Translations.Translations.Continue;
                    ConfirmConfig.DefaultCancelText = Translations.Translations.Cancel;
                    // Resolves to true only when the user picks the OK button; cancelling leaves
                    // the session untouched.
                    bool logoutConfirmed = await UserDialogs.Instance.ConfirmAsync("Desitges realment tancar la sessió?","Avís");
                    // Logout is async void and not awaited, so the handler goes straight on to
                    // deselect and animate the menu while logout runs.
                    if (logoutConfirmed)
                        Logout();
                }

                else if ( ((selectedSection.IsRestricted && !isUnlocked) && hasPinSetUp))
                {
                    // Example: a restricted entry with "locked" stored as "true" and a "pin" key
                    // present takes this branch. The same entry with no "pin" key skips it and
                    // navigates directly, whatever the lock state.
                    LockScreenWithSelectedSectionPageData navigatingData = new LockScreenWithSelectedSectionPageData
                    {
                        SectionId = selectedSection.Id,
                        IsCancelable = true,
                        AppointmentId = null
                    };

                    // Subscribers to "LockScreen" from this sender type receive the target
                    // section's id. The lock screen is marked cancelable, and no appointment is
                    // attached.
                    MessagingCenter.Instance.Send(this, "LockScreen", navigatingData);
                }

                // Navigate to the page based on the selected section
                else
                {
                    // Change the close side menu button to the default hamburger side menu icon
                    INavigation navigation = Microsoft.Maui.Controls.Application.Current.MainPage.Navigation;
                    // The top of the navigation stack is taken as the current page. An empty stack
                    // gives null, and the next line then throws into the catch.
                    Page currentPage = navigation.NavigationStack.LastOrDefault();
                    // The top page's type name is compared with each target page below to avoid
                    // pushing a second copy of a page that is already showing. Only the top page
                    // is checked, so a copy deeper in the stack does not stop a push.
                    string currentPageName = currentPage.GetType().Name;
                    // Assumes the current page has at least one toolbar item. Its first icon is
                    // reset to the hamburger before navigating, so the page left behind no longer
                    // shows the close icon.
                    currentPage.ToolbarItems[0].IconImageSource = ImageSource.FromFile("sidebar_menu_icon");

                    switch (selectedSection.Id)
                    {
                        // Home always pops to the root page, even when it is already showing.
                        case SectionIdentificator.HOME:
                            await Microsoft.Maui.Controls.Application.Current.MainPage.Navigation.PopToRootAsync();
                            break;

                        // This case and the two appointment cases navigate through the
                        // application's main page. The cases from MY_DATA on push through
                        // ParentPage instead.
                        case SectionIdentificator.USER_MANAGMENT:
                            if (!currentPageName.Equals(nameof(PatientsManagmentPage)))
                                await Microsoft.Maui.Controls.Application.Current.MainPage.Navigation.PushAsync(new PatientsManagmentPage());
                            break;

                        case SectionIdentificator.UPCOMING_APPOINTMENTS:
                            if (!currentPageName.Equals(nameof(AppointmentsPage)))
                            {
                                // A new page is put into upcoming mode before it is pushed, so it
                                // appears already filled.
                                AppointmentsPage newAppointmentsPage = new AppointmentsPage();
                                // Init the AppointmentsPage
                                newAppointmentsPage.showUpcomingAppointments();
                                await Microsoft.Maui.Controls.Application.Current.MainPage.Navigation.PushAsync(newAppointmentsPage);
                            }
                            // When the AppointmentsPage is the current page
                            else
                            {
                                // The cast holds because the type name has just matched
                                // AppointmentsPage.
                                AppointmentsPage appointmentsPage = (AppointmentsPage)currentPage;
                                // Change the page only if the current page is not already showing the upcoming appointments
                                if (appointmentsPage.Title != Translations.Translations.YourAppointments)
                                {
                                    appointmentsPage.showUpcomingAppointments();
                                }
                            }
                            break;

                        case SectionIdentificator.ARCHIVED_APPOINTMENTS:
                            if (!currentPageName.Equals(nameof(AppointmentsPage)))
                            {
                                // Same pattern as the upcoming case, with the archived mode set
                                // before the push.
                                AppointmentsPage newAppointmentsPage = new AppointmentsPage();
                                // Init the AppointmentsPage
                                newAppointmentsPage.showArchivedAppointments();
                                await Microsoft.Maui.Controls.Application.Current.MainPage.Navigation.PushAsync(newAppointmentsPage);
                            }
                            // When the AppointmentsPage is the current page
                            else
                            {
                                AppointmentsPage appointmentsPage = (AppointmentsPage)currentPage;
                                // Change the page only if the current page is not already showing the archived appointments
                                if (appointmentsPage.Title != Translations.Translations.AppointmentsHistoryTitle)
                                {
                                    appointmentsPage.showArchivedAppointments();
                                }
                            }
                            break;

                        // This case and the ones after it push on ParentPage's navigation. A null
                        // ParentPage throws into the catch, leaving the item selected and the menu
                        // as it was.
                        case SectionIdentificator.MY_DATA:
                            if (!currentPageName.Equals(nameof(PersonalDataPage)))
                                await ParentPage.Navigation.PushAsync(new PersonalDataPage());
                            break;

                        case SectionIdentificator.CONFIGURE:
                            if (!currentPageName.Equals(nameof(SettingsPage)))
                                await ParentPage.Navigation.PushAsync(new SettingsPage());
                            break;

                        case SectionIdentificator.SHARE_CLINICAL_DATA:
                            // The page type is fully qualified here; the file also imports the
                            // page's members statically.
                            if (!currentPageName.Equals(nameof(Views.MySpace.ShareClinicalData.ShareClinicalDataPage)))
                                await ParentPage.Navigation.PushAsync(new Views.MySpace.ShareClinicalData.ShareClinicalDataPage());
                            break;

                        case SectionIdentificator.CONTACT_FORM:
                            // ContactPage is built with true and ChangePasswordPage below with
                            // false; these are the only shown constructors here that take an
                            // argument.
                            if (!currentPageName.Equals(nameof(ContactPage)))
                                await ParentPage.Navigation.PushAsync(new ContactPage(true));
                            break;

                        case SectionIdentificator.CHANGE_PASSWORD:
                            if (!currentPageName.Equals(nameof(ChangePasswordPage)))
                                await ParentPage.Navigation.PushAsync(new ChangePasswordPage(false));
                            break;

                        case SectionIdentificator.UNSUBSCRIBE:
                            if (!currentPageName.Equals(nameof(UnsubscribePage)))
                                await ParentPage.Navigation.PushAsync(new UnsubscribePage());
                            break;

                        case SectionIdentificator.LEGAL_NOTICE:
                            if (!currentPageName.Equals(nameof(LegalNoticePage)))
                                await ParentPage.Navigation.PushAsync(new LegalNoticePage());
                            break;

                        case SectionIdentificator.CURRENT_HOSPITAL:
                            if (!currentPageName.Equals(nameof(CurrentHospitalPage)))
                                await ParentPage.Navigation.PushAsync(new CurrentHospitalPage());
                            break;
                    }
                }
                // Deselect the item
                if (e.SelectedItem != null)
                {
                    ((ListView)sender).SelectedItem = null;
                }

                // Called with null sender and arguments after every handled selection, whichever
                // branch ran, as long as nothing above threw.
                ParentPage.AnimateSideMenu(null, null);
            }
        }

        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Logs out in two steps: it unbinds the device, then starts the remote logout. The loading
    /// overlay shows the whole time and is hidden however the steps end.
    /// </summary>
    async void Logout()
    {
        // A failure in either request lands in the catch below, and HideLoading still runs.
        try
        {
            // Shown before the fixed delay, so the overlay stays up for at least 1.5 seconds even
            // if both requests return at once.
            UserDialogs.Instance.ShowLoading(Translations.Translations.ClosingSession);

            // Waits 1500 ms before any network call is made.
            await Task.Delay(1500);

            // Both services are looked up only after the delay, just before they are used.
            AuthRestAPIClientService authService = DependencyService.Get<AuthRestAPIClientService>();
            DeviceRestAPIClientService deviceService = DependencyService.Get<DeviceRestAPIClientService>();

            // The unbind needs the session's token, which the logout revokes, so it goes first.
            await deviceService.RequestUnbindDevice(App.deviceId); 
            // The result of this call is not awaited, and any failure in it is not observed here.
            authService.RemoteLogout();
        }
        catch (Exception)
        {
            // Skip error. If the token is already revoked the request fails.
        }
        finally
        {
            // In finally so the overlay never stays on screen after a failed unbind or a thrown
            // logout.
            UserDialogs.Instance.HideLoading();
        }
    }
}
