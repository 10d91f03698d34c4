using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using DralaNor.Classes.Utils;
using DralaNor.Models;
using IdentityModel.Client;
using Microsoft.Maui.Controls;
using Newtonsoft.Json;

namespace DralaNor.Services
{
    /// <summary>
    /// This class is the client for the API, the base of every REST client service. Every call
    /// carries the stored "jwt" as Bearer token; a 401 closes the session.
    /// </summary>
    public class HTTPClientService
    {
        /// <summary>
        /// Key of the stored password's encryption (sign-in and password change).
        /// </summary>
        internal const string SymmetricKeyCrypto = "REPLACE_WITH_KEY";

        /// <summary>
        /// Keys of the stored session, removed when the session closes.
        /// </summary>
        private static readonly string[] SessionKeys = { "pin", "jwt", "main_patient", "active_patient", "active_patient_can_choose_menu", "active_patient_can_enter_waiting_room", "active_patient_can_confirm_appointments", "locked", "uid", "HisId", "MustChangePassword", "AccessLevel" };

        /// <summary>
        /// Initialize the class.
        /// </summary>
        public HTTPClientService() { }

        /// <summary>
        /// Base URL of the API, from the DRALANOR_API_URL setting, with no trailing slash.
        /// </summary>
        public string APIUrl()
        {
            return Environment.GetEnvironmentVariable("DRALANOR_API_URL")?.TrimEnd('/');
        }

        // HTTP Client

        private HttpClient CHttpClient()
        {
            // Redirects are not followed, so a 3xx reply counts as a failure.
            var httpClient = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false });
            httpClient.DefaultRequestHeaders.Accept.Clear();

            SecureStorageService secureStorage = DependencyService.Get<SecureStorageService>();
            if (secureStorage.HasKey("jwt"))
            {
                httpClient.SetBearerToken(secureStorage.GetValue("jwt"));
            }
            return httpClient;
        }

        /// <summary>
        /// Send a request to the server.
        /// </summary>
        /// <returns>Server response, or null on any failure. A 401 also closes the session.</returns>
        private async Task<string> SendToURL(HttpMethod method, string url, string jsonString)
        {
            using (HttpClient httpClient = CHttpClient())
            {
                try
                {
                    var request = new HttpRequestMessage(method, APIUrl() + url);
                    if (jsonString != null)
                    {
                        request.Content = new StringContent(jsonString, Encoding.UTF8, "application/json");
                    }

                    // Send the request to the server and listen for a response
                    HttpResponseMessage httpResponseMessage = await httpClient.SendAsync(request);

                    // Check if we have succeed
                    if (httpResponseMessage.IsSuccessStatusCode)
                    {
                        return await httpResponseMessage.Content.ReadAsStringAsync();
                    }
                    if (httpResponseMessage.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        await ResetSessionData(true);
                    }
                }
                catch (Exception e)
                {
                }
                return null;
            }
        }

        /// <summary>
        /// Make a GET request to the server.
        /// </summary>
        /// <param name="url">Requested path</param>
        /// <returns>Server response</returns>
        public Task<string> GetContentFromURL(string url)
        {
            return SendToURL(HttpMethod.Get, url, null);
        }

        /// <summary>
        /// Make a PUT request to the server.
        /// </summary>
        /// <param name="url">Requested path</param>
        /// <param name="jsonString">Data to send in JSON format</param>
        /// <returns>Server response</returns>
        public Task<string> PutContentToURL(string url, string jsonString)
        {
            return SendToURL(HttpMethod.Put, url, jsonString);
        }

        /// <summary>
        /// Send a POST request to the server.
        /// </summary>
        /// <param name="url">Requested path</param>
        /// <param name="jsonString">Data to send in JSON format</param>
        /// <returns>Server response</returns>
        public Task<string> PostContentToURL(string url, string jsonString)
        {
            return SendToURL(HttpMethod.Post, url, jsonString);
        }

        /// <summary>
        /// Sign in. A valid answer stores the session: token, user, patients, access level and the
        /// password, encrypted with the key the password change uses; "ActivePatientHasChanged"
        /// tells the pages.
        /// </summary>
        public async Task<AuthResponse> AthenticateWithCredentialsToURL(string url, AuthRequest authRequest)
        {
            string contentResponse = await PostContentToURL(url, JsonConvert.SerializeObject(authRequest));
            if (contentResponse == null)
                return null;

            AuthResponse authResponse = JsonConvert.DeserializeObject<AuthResponse>(contentResponse);
            if (authResponse.Valid)
            {
                SecureStorageService secureStorage = DependencyService.Get<SecureStorageService>();
                secureStorage.SetValue("jwt", authResponse.Token);
                secureStorage.SetValue("uid", authResponse.Uid);
                secureStorage.SetValue("main_patient", JsonConvert.SerializeObject(authResponse.MainPatient));
                secureStorage.SetValue("active_patient", JsonConvert.SerializeObject(authResponse.ActivePatient));
                secureStorage.SetValue("HisId", authResponse.HisId);
                secureStorage.SetValue("AccessLevel", authResponse.AccessLevel);
                secureStorage.SetValue("MustChangePassword", authResponse.MustChangePassword.ToString());
                secureStorage.SetValue("password", ELNELORCrypto.Encrypt(authRequest.Password, SymmetricKeyCrypto));
                MessagingCenter.Send<HTTPClientService>(this, "ActivePatientHasChanged");
            }
            return authResponse;
        }

        /// <summary>
        /// Revoke the token on the server, then close the session here whatever the answer.
        /// </summary>
        public async Task LogoutToUrl(string url)
        {
            await PostContentToURL(url, "{}");
            LocalLogout();
        }

        /// <summary>
        /// Close the session on this device and go back to the log in page.
        /// </summary>
        public void LocalLogout()
        {
            ResetSessionData(true);
        }

        /// <summary>
        /// Remove the stored session. With sendSessionClosed, "SessionClosed" tells the app, which
        /// goes back to the log in page when popToRoot is true.
        /// </summary>
        public async Task ResetSessionData(bool popToRoot, bool sendSessionClosed = true)
        {
            SecureStorageService secureStorage = DependencyService.Get<SecureStorageService>();
            foreach (string key in SessionKeys)
            {
                secureStorage.DeleteKey(key);
            }

            if (sendSessionClosed)
            {
                MessagingCenter.Send<HTTPClientService, bool>(this, "SessionClosed", popToRoot);
            }
        }

        /// <summary>
        /// Renew the token of the stored session (POST /auth/renew); nothing without a session. A
        /// refused token closes the session.
        /// </summary>
        public async Task RenewToken()
        {
            SecureStorageService secureStorage = DependencyService.Get<SecureStorageService>();
            if (!secureStorage.HasKey("jwt"))
                return;

            string contentResponse = await PostContentToURL("/auth/renew", "{}");
            if (contentResponse == null)
                return;

            AuthResponse authResponse = JsonConvert.DeserializeObject<AuthResponse>(contentResponse);
            if (authResponse.Valid)
            {
                secureStorage.SetValue("jwt", authResponse.Token);
            }
        }

        /// <summary>
        /// Validate a recover password request (POST /recoverPassword/validate).
        /// </summary>
        /// <returns>The raw answer, or null when the server cannot be reached.</returns>
        public async Task<HttpResponseMessage> RecoverPassword(string jsonString)
        {
            using (HttpClient httpClient = CHttpClient())
            {
                try
                {
                    return await httpClient.PostAsync(APIUrl() + "/recoverPassword/validate", new StringContent(jsonString, Encoding.UTF8, "application/json"));
                }
                catch (Exception e)
                {
                }
                return null;
            }
        }
    }
}
