/*
 * Backs one appointment row whose BindingContext is an Appointment, and each handler reads that
 * context when it fires. It opens the first attached base64 document as a PDF, adds the
 * appointment to a device calendar, and opens a maps app at the hospital's coordinates. Cancel,
 * modify and the calendar-success popup are not handled here; they are sent through
 * MessagingCenter to AppointmentsPage, which subscribes to these messages only while it is shown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DralaNor.Classes.UI;
using DralaNor.Utils;
using Acr.UserDialogs;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Graphics.Text;
using Plugin.Maui.CalendarStore;
using DralaNor.Models;
using DeviceInfo = Microsoft.Maui.Devices.DeviceInfo;

namespace DralaNor.Views.MySpace
{
	public partial class AppointmentItemView : ContentView
	{

		public AppointmentItemView()
		{
			InitializeComponent();

		}
		async void getDocument(System.Object sender, System.EventArgs e){

			Appointment app = BindingContext as Appointment;
			// Only the first AdditionalInfo entry is used; its B64Value is decoded into bytes and
			// copied into a fresh stream for the PDF opener.
			var content = new StreamContent(new MemoryStream(System.Convert.FromBase64String(app.AdditionalInfo.First().B64Value)));
			using (var stream = new MemoryStream())
			{
			
				await content.CopyToAsync(stream);
				// Slashes in the description become underscores so the name used for the PDF has
				// no '/'.
				DeviceUtils.openPDFByMemoryStrem(app.AdditionalInfo.First().Description.Replace('/','_'), stream);
			}
		}
		async void addToCalendar(System.Object sender, System.EventArgs e){

			// On the iOS simulator the handler returns silently, before any permission prompt.
			if (DeviceInfo.Platform == DevicePlatform.iOS && DeviceInfo.DeviceType == DeviceType.Virtual)
				return;

			var app = this.BindingContext as Appointment;


			var statusRead = await Permissions.RequestAsync<Permissions.CalendarRead>();
			var statusWrite = await Permissions.RequestAsync<Permissions.CalendarWrite>();

			IEnumerable<Plugin.Maui.CalendarStore.Calendar> calendars = new List<Plugin.Maui.CalendarStore.Calendar>();
			// iOS reads calendars whatever the permission result, Android only after write access
			// is granted, and any other platform keeps the empty list and gets the alert.
			if (DeviceInfo.Platform == DevicePlatform.iOS || (statusWrite == PermissionStatus.Granted && DeviceInfo.Platform == DevicePlatform.Android))
				calendars = await CalendarStore.Default.GetCalendars(); //Varis calendaris on afegir-ho

			// Only a writable calendar can take the event; with none the alert below is shown.
			if (calendars.Any(x => !x.IsReadOnly))
			{
				var newCalendarToAdd = calendars.FirstOrDefault(x => (x.Name.ToLower().Contains("@") || x.Name.ToLower().Contains("my")) && !x.IsReadOnly);
				// Start and end are both Gap.Date, so the event has no duration.
				await CalendarStore.Default.CreateEvent((newCalendarToAdd != null ? newCalendarToAdd.Id : calendars.LastOrDefault(x => !x.IsReadOnly)?.Id), 
				app.Gap.SpecialtyName, 
				app.Gap.DoctorName, 
				app.Gap.HospitalName, 
				app.Gap.Date, 
				app.Gap.Date);
				showPopUp();
			}
			else
			{
				await App.Current.MainPage.DisplayAlert(Translations.Translations.CannotAddAppointmentToCalendar, Translations.Translations.YouDeniedPermissionToCalendarAddItAndTryAgain, Translations.Translations.OK);
			}
		}
		async void howToGetThere(System.Object sender, System.EventArgs e)
		{
			var app = this.BindingContext as Appointment;
			var latitud = app.Gap.Hospital.Address.Position.Lat;
			var longitud = app.Gap.Hospital.Address.Position.Lon;

            if (DeviceInfo.Platform == DevicePlatform.iOS)
            {
				// InvariantCulture keeps the decimal point a '.', e.g. 41.38 rather than "41,38",
				// which would break the coordinate pair.
				await Launcher.OpenAsync("http://maps.apple.com/?t=k&z=10&ll=" + latitud.ToString(System.Globalization.CultureInfo.InvariantCulture) + "," + longitud.ToString(System.Globalization.CultureInfo.InvariantCulture) + "&q=" + app.Gap.Hospital.Name);
			}
			else if (DeviceInfo.Platform == DevicePlatform.Android)
			{
				var ll = latitud.ToString(System.Globalization.CultureInfo.InvariantCulture) + "+" + longitud.ToString(System.Globalization.CultureInfo.InvariantCulture);
				await Launcher.OpenAsync("http://maps.google.com/maps?&z=10&q=" + ll + "&ll=" + ll);
			}
		}
		private void showPopUp()
		{
			MessagingCenter.Send<AppointmentItemView, string>(this, "showPopUp", Translations.Translations.AddedAppointmentToCalendarSuccessfully);
		}

		private void cancelAppointment(object sender, EventArgs e)
		{
			MessagingCenter.Send<AppointmentItemView, Appointment>(this, "showPopUpCancelAppointment", this.BindingContext as Appointment);
		}

		private void modifyAppointment(object sender, EventArgs e)
		{
			// AppointmentsPage ignores this while a previous edit page is still being pushed.
			MessagingCenter.Send<AppointmentItemView, Appointment>(this, "modifyAppointment", this.BindingContext as Appointment);
		}
	}
}
