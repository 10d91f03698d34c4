/*
 * Client calls for a patient's appointments. Each method builds a path under the device's id,
 * sends a JSON body or none through the base class's HTTP helpers, and turns the JSON reply into a
 * response model. Every path carries App.deviceId URL-encoded, so that id must be set before any
 * call. A null reply from a helper is returned as null instead of being parsed, so callers must
 * check for null. Justification files are handled differently: they are fetched with a separate
 * HttpClient and passed on as a PDF.
 */
using DralaNor.Models;
using DralaNor.Utils;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Web;

namespace DralaNor.Services
{
    public class AppointmentsRestAPIClientService : HTTPClientService
    {

        public async Task<AppointmentResponse> ScheduleAppointment(Appointment appointment)
        {
            // formatData() builds the payload, so the Appointment object itself is never
            // serialized. ScheduleAppointment posts this shape and ModifyAppointment puts the same
            // shape.
            var bodyString = JsonConvert.SerializeObject(appointment.formatData());
            var jsonString = await PostContentToURL("/appointment/" + HttpUtility.UrlEncode(App.deviceId), bodyString);

            if (jsonString == null) return null;

            return JsonConvert.DeserializeObject<AppointmentResponse>(jsonString);
        }

        public async Task<DefaultResponse> ModifyAppointment(Appointment appointment)
        {
            var bodyString = JsonConvert.SerializeObject(appointment.formatData());
            var jsonString = await PutContentToURL("/appointment/" + HttpUtility.UrlEncode(App.deviceId), bodyString);

            if (jsonString == null) return null;

            return JsonConvert.DeserializeObject<DefaultResponse>(jsonString);
        }

        public async Task<DefaultResponse> CancelAppointment(string appointmentId)
        {
            // The id goes out as the bare body text, not JSON-encoded, so it arrives without the
            // quotes that JsonConvert would add.
            var jsonString = await PutContentToURL("/appointment/" + HttpUtility.UrlEncode(App.deviceId) + "/cancel", appointmentId);

            if (jsonString == null) return null;

            return JsonConvert.DeserializeObject<DefaultResponse>(jsonString);
        }

        public async Task<AppointmentsResponse> GetUpcomingAppointments()
        {
            var jsonString = await GetContentFromURL("/upcomingAppointments/" + HttpUtility.UrlEncode(App.deviceId));

            if (jsonString == null) return null;

            return JsonConvert.DeserializeObject<AppointmentsResponse>(jsonString);
        }

        public async Task<AppointmentsResponse> GetArchivedAppointments()
        {
            var jsonString = await GetContentFromURL("/archivedAppointments/" + HttpUtility.UrlEncode(App.deviceId));

            if (jsonString == null) return null;

            return JsonConvert.DeserializeObject<AppointmentsResponse>(jsonString);

        }

        public async Task<AppointmentsResponse> GetTodayAppointments()
        {
            var jsonString = await GetContentFromURL("/todayAppointments/" + HttpUtility.UrlEncode(App.deviceId));

            if (jsonString == null) return null;

            return JsonConvert.DeserializeObject<AppointmentsResponse>(jsonString);
        }

        public async Task<AppointmentResponse> ConfirmAppointment(Appointment appointment)
        {
            // Confirmation sends getConfirmData() rather than formatData(), to the /confirm path,
            // and reads back a single appointment.
            var bodyString = JsonConvert.SerializeObject(appointment.getConfirmData());
            var jsonString = await PostContentToURL("/appointment/" + HttpUtility.UrlEncode(App.deviceId) + "/confirm", bodyString);

            if (jsonString == null) return null;

            return JsonConvert.DeserializeObject<AppointmentResponse>(jsonString);
        }

        public async Task<AppointmentResponse> GetAppointmentDetails(string appointmentId, List<string> patients)
        {
            // Patients go in the body as a JSON array, e.g. ["p1","p2"], while the appointment id
            // is appended to the path as given. POST is used even though this call only reads
            // details.
            var bodyString = JsonConvert.SerializeObject(patients);
            var jsonString = await PostContentToURL("/appointment/" + HttpUtility.UrlEncode(App.deviceId) + "/" + appointmentId, bodyString);

            if (jsonString == null) return null;

            return JsonConvert.DeserializeObject<AppointmentResponse>(jsonString);
        }

        /// <summary>
        /// Because this is async void, the caller can't await it or see when the PDF opens, and
        /// every outcome, failure included, is dealt with inside this method.
        /// </summary>
        public async void OpenJustificationFile(string uuid, string proofUUID)
        {
            using HttpClient httpClient = new HttpClient(new HttpClientHandler
            {
                AllowAutoRedirect = false
            });

            System.IO.Stream stream;
            try
            {
                // With redirects turned off, a redirect status is not followed. GetStreamAsync
                // throws on any non-success status, and that throw lands in the catch below.
                stream = await httpClient.GetStreamAsync(APIUrl() + "/appointment/justification/" + uuid + "/" + proofUUID);
            }
            catch (Exception)
            {
                // No network, a time-out or an error status: the file cannot be had.
                Acr.UserDialogs.UserDialogs.Instance.HideLoading();
                Acr.UserDialogs.UserDialogs.Instance.Alert(Translations.Translations.DocumentError);
                return;
            }
            using (stream)
            using (var memoryStream = new System.IO.MemoryStream())
            {
                // The whole body is copied into memory before the PDF is opened.
                await stream.CopyToAsync(memoryStream);
                
                // convert memory stream contents to pdf file
                DeviceUtils.openPDFByMemoryStrem(uuid, memoryStream);
            }
        }

    }

}
