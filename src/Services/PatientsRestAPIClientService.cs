/*
 * Client calls for the patient area. Each builds a path under the current device id, sends it
 * through the inherited GetContentFromURL, PostContentToURL or PutContentToURL helper, and
 * deserializes the returned JSON with Newtonsoft. When a helper returns a null body the method
 * returns null, so callers must check for null before reading the response. GetPatients also
 * writes the selected patient to secure storage under active_patient. The two Open methods skip
 * the helpers: they build their own HttpClient with the stored jwt as bearer token, then either
 * hand the fetched PDF to DeviceUtils or report failure through an openPopUp message.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text.Json;
using System.Threading.Tasks;
using System.Web;
using DralaNor.Models;
using DralaNor.Utils;
using IdentityModel.Client;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Networking;
using Microsoft.Maui.Storage;
using Newtonsoft.Json;
using Application = Microsoft.Maui.Controls.Application;

namespace DralaNor.Services
{
    public class PatientsRestAPIClientService : HTTPClientService
    {
        public async Task<Patient> GetActivePatient()
        {

            // The device id is URL-encoded because it goes into the path. A null or empty body
            // returns null.
            var contentResponse = await GetContentFromURL($"/activePatient/{HttpUtility.UrlEncode(App.deviceId)}");
            if (!String.IsNullOrEmpty(contentResponse))
            {
                PatientResponse patientsResponse = JsonConvert.DeserializeObject<PatientResponse>(contentResponse);
                return patientsResponse.Patient;
            }
            return null;

        }

        public async Task<PatientsResponse> GetPatients()
        {

            var contentResponse = await GetContentFromURL($"/patient/{HttpUtility.UrlEncode(App.deviceId)}/patients");
            if (!String.IsNullOrEmpty(contentResponse))
            {
                PatientsResponse response = JsonConvert.DeserializeObject<PatientsResponse>(contentResponse);
                // Only the first patient flagged IsSelected is stored. When none is flagged,
                // whatever active_patient held before stays in place.
                Patient selectedPatient = response.Patients.FirstOrDefault(s => s.IsSelected);
                if (selectedPatient != null)
                {
                    SecureStorageService secureStorage = DependencyService.Get<SecureStorageService>();
                    // The patient is stored as JSON text, so readers must deserialize it back into
                    // a Patient.
                    secureStorage.SetValue("active_patient", JsonConvert.SerializeObject(selectedPatient));
                }
                return response;
            }
            return null;

        }

        /// <summary>
        /// Unsubscribes patient
        /// 
        /// ------------------------------------------------------------------------------
        /// POST {base_url}/patient/{device_id}/unsubscribe
        /// </summary>
        /// <param name="requestInfo"></param>
        /// <returns></returns>
        public async Task<DefaultResponse> RequestUnsubscribePatient(PatientUnsubscribeRequest requestInfo)
        {
            string requestJson = JsonConvert.SerializeObject(requestInfo);

            var contentResponse = await PostContentToURL($"/patient/{HttpUtility.UrlEncode(App.deviceId)}/unsubscribe", requestJson);

            // Only a null body returns null here. An empty body still goes to the deserializer,
            // unlike in GetActivePatient.
            if (contentResponse == null)
                return null;

            DefaultResponse defaultResponse = JsonConvert.DeserializeObject<DefaultResponse>(contentResponse);
            return defaultResponse;
        }

        /// <summary>
        /// Selects active patient
        /// 
        /// ------------------------------------------------------------------------------
        /// POST {base_url}/patient/{device_id}/select
        /// </summary>
        /// <param name="requestInfo"></param>
        /// <returns></returns>
        public async Task<DefaultResponse> SelectActivePatient(SelectPatientRequest requestInfo)
        {
            string requestJson = JsonConvert.SerializeObject(requestInfo);

            var contentResponse = await PostContentToURL($"/patient/{HttpUtility.UrlEncode(App.deviceId)}/select", requestJson);

            if (contentResponse == null)
                return null;

            DefaultResponse defaultResponse = JsonConvert.DeserializeObject<DefaultResponse>(contentResponse);
            return defaultResponse;
        }

        public async Task<ClinicalReportsResponse> GetClinicalReports()
        {

            var contentResponse = await GetContentFromURL($"/patient/{HttpUtility.UrlEncode(App.deviceId)}/reports");
            if (contentResponse == null)
                return null;

            ClinicalReportsResponse clinicalReportsResponse = JsonConvert.DeserializeObject<ClinicalReportsResponse>(contentResponse);
            return clinicalReportsResponse;

        }

        /// <summary>
        /// Declared async void, so callers cannot await it or learn when the document has opened.
        /// The user sees the result only through DeviceUtils or the openPopUp message. Redirects
        /// are turned off, so a 3xx answer is not followed and lands in the generic error branch.
        /// </summary>
        public async void OpenClinicalReport(string deviceId, string uuid)
        {
            using HttpClient httpClient = new HttpClient(new HttpClientHandler()
            {
                AllowAutoRedirect = false
            });

            // Authorization
            SecureStorageService secureStorage = DependencyService.Get<SecureStorageService>();
            // Without a stored jwt the request goes out without a bearer token, and the returned
            // status decides which branch runs.
            if (secureStorage.HasKey("jwt"))
            {
                httpClient.SetBearerToken(secureStorage.GetValue("jwt"));
            }

            // Builds an absolute URL with APIUrl() because this HttpClient has no base address.
            // The device id comes from the deviceId argument, not from App.deviceId.
            HttpResponseMessage responseMessage = await GetDocument(httpClient, $"{APIUrl()}/patient/{HttpUtility.UrlEncode(deviceId)}/report/{uuid}");
            if (responseMessage.StatusCode == HttpStatusCode.OK)
            {
                // The whole body is copied into a MemoryStream before DeviceUtils gets it, so the
                // opener works on an in-memory buffer rather than the network stream.
                using var fileStream = await responseMessage.Content.ReadAsStreamAsync();
                using (var memoryStream = new MemoryStream())
                {
                    await fileStream.CopyToAsync(memoryStream);
            
                    DeviceUtils.openPDFByMemoryStrem(uuid, memoryStream);
                }
            }
            else if (responseMessage.StatusCode == HttpStatusCode.NotFound)
            {
                // Hides any loading dialog, sets the default OK text for later alerts, and sends
                // the not-found text to subscribers of the openPopUp message.
                Acr.UserDialogs.UserDialogs.Instance.HideLoading();
                Acr.UserDialogs.AlertConfig.DefaultOkText = Translations.Translations.Continue;
                MessagingCenter.Send<PatientsRestAPIClientService, string>(this, "openPopUp", DralaNor.Translations.Translations.DocumentNotFound);
            }
            else
            {
                // Every other status lands here with the generic document error. That includes a
                // 3xx, and the 503 GetDocument returns when the request throws.
                Acr.UserDialogs.UserDialogs.Instance.HideLoading();
                Acr.UserDialogs.AlertConfig.DefaultOkText = Translations.Translations.Continue;
                MessagingCenter.Send<PatientsRestAPIClientService, string>(this, "openPopUp", DralaNor.Translations.Translations.DocumentError);
            }
        }

        /// <summary>
        /// Sends the GET; no network or a time-out is told as any other failed request.
        /// </summary>
        private static async Task<HttpResponseMessage> GetDocument(HttpClient httpClient, string url)
        {
            try
            {
                return await httpClient.GetAsync(url);
            }
            catch (Exception)
            {
                // The 503 carries no content. Callers read only the status, which sends them to
                // their generic error branch.
                return new HttpResponseMessage(HttpStatusCode.ServiceUnavailable);
            }
        }

        public async Task<DiagnosticTestsResponse> GetDiagnosticTests()
        {

            var contentResponse = await GetContentFromURL($"/patient/{HttpUtility.UrlEncode(App.deviceId)}/diagnosisTests");
            if (contentResponse == null)
                return null;

            DiagnosticTestsResponse diagnosticTestsResponse = JsonConvert.DeserializeObject<DiagnosticTestsResponse>(contentResponse);
            return diagnosticTestsResponse;

        }

        public async void OpenDiagnosticTest(string deviceId, string uuid)
        {
            using HttpClient httpClient = new HttpClient(new HttpClientHandler()
            {
                AllowAutoRedirect = false
            });

            // Authorization
            SecureStorageService secureStorage = DependencyService.Get<SecureStorageService>();
            if (secureStorage.HasKey("jwt"))
            {
                httpClient.SetBearerToken(secureStorage.GetValue("jwt"));
            }

            // Same flow as OpenClinicalReport but for the diagnosis test path, and here the uuid
            // is URL-encoded as well.
            HttpResponseMessage responseMessage = await GetDocument(httpClient, $"{APIUrl()}/patient/{HttpUtility.UrlEncode(deviceId)}/diagnosisTest/{HttpUtility.UrlEncode(uuid)}");
            if (responseMessage.StatusCode == HttpStatusCode.OK)
            {
                using var fileStream = await responseMessage.Content.ReadAsStreamAsync();
                using (var memoryStream = new MemoryStream())
                {
                    await fileStream.CopyToAsync(memoryStream);

                    DeviceUtils.openPDFByMemoryStrem(uuid, memoryStream);
                }
            }
            else if (responseMessage.StatusCode == HttpStatusCode.NotFound)
            {
                Acr.UserDialogs.UserDialogs.Instance.HideLoading();
                Acr.UserDialogs.AlertConfig.DefaultOkText = Translations.Translations.Continue;
                MessagingCenter.Send<PatientsRestAPIClientService, string>(this, "openPopUp", DralaNor.Translations.Translations.DocumentNotFound);
            }
            else
            {
                Acr.UserDialogs.UserDialogs.Instance.HideLoading();
                Acr.UserDialogs.AlertConfig.DefaultOkText = Translations.Translations.Continue;
                MessagingCenter.Send<PatientsRestAPIClientService, string>(this, "openPopUp", DralaNor.Translations.Translations.DocumentError);
            }
        }

        internal async Task<DefaultResponse> GetHisIdFromMail(string login)
        {
            // Asks for a HisId for the given login under the sharedPermissions path. The answer
            // comes back as a DefaultResponse.
            var contentResponse = await GetContentFromURL($"/patient/{HttpUtility.UrlEncode(App.deviceId)}/sharedPermissions/{login}/hisId");
            if (contentResponse == null)
                return null;

            var permissionsResponse = JsonConvert.DeserializeObject<DefaultResponse>(contentResponse);
            return permissionsResponse;
        }

        public async Task<SharedPermissionsResponse> GetSharedPermissions()
        {
            var contentResponse = await GetContentFromURL($"/patient/{HttpUtility.UrlEncode(App.deviceId)}/sharedPermissions");
            if (contentResponse == null)
                return null;

            var permissionsResponse = JsonConvert.DeserializeObject<SharedPermissionsResponse>(contentResponse);
            return permissionsResponse;
        }

        internal async Task<DefaultResponse> AddSharedPermission(SharedPermission permission)
        {
            // The whole permission is serialized as the body. Adding uses POST, while
            // UpdateSharedPermission uses PUT.
            string requestJson = JsonConvert.SerializeObject(permission);

            var contentResponse = await PostContentToURL($"/patient/{HttpUtility.UrlEncode(App.deviceId)}/addPermission", requestJson);


            if (contentResponse == null)
                return null;

            var permissionsResponse = JsonConvert.DeserializeObject<DefaultResponse>(contentResponse);
            return permissionsResponse;
        }

        internal async Task<DefaultResponse> UpdateSharedPermission(SharedPermission permission)
        {

            string requestJson = JsonConvert.SerializeObject(permission);

            var contentResponse = await PutContentToURL($"/patient/{HttpUtility.UrlEncode(App.deviceId)}/updatePermission", requestJson);

            if (contentResponse == null)
                return null;

            var permissionsResponse = JsonConvert.DeserializeObject<DefaultResponse>(contentResponse);
            return permissionsResponse;
        }

        

        internal async Task<DefaultResponse> DeleteSharedPermission(string id)
        {
            // Serializing a bare string gives a quoted JSON string, so id abc becomes the body
            // "abc" with the quotes. It is sent by PUT, not DELETE.
            string requestJson = JsonConvert.SerializeObject(id);

            var contentResponse = await PutContentToURL($"/patient/{HttpUtility.UrlEncode(App.deviceId)}/deletePermission", requestJson);

            if (contentResponse == null)
                return null;

            var permissionsResponse = JsonConvert.DeserializeObject<DefaultResponse>(contentResponse);
            return permissionsResponse;
        }

        #region --- COVID ---

        public async Task<AssistenceStatusResponse> GetAssistenceStatus()
        {
            var contentResponse = await GetContentFromURL($"/patient/{HttpUtility.UrlEncode(App.deviceId)}/assistencestatus");
            // Returns null for a null or empty body, as GetActivePatient does.
            if (!String.IsNullOrEmpty(contentResponse))
            {
                AssistenceStatusResponse assistenceStatusResponse = JsonConvert.DeserializeObject<AssistenceStatusResponse>(contentResponse);
                return assistenceStatusResponse;
            }
            return null;
        }

        #endregion



    }
}
