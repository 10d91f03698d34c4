using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using DralaNor.Translations;
using Microsoft.Maui.Controls;
using Newtonsoft.Json;

namespace DralaNor.Services
{
    /// <summary>
    /// This class is the client for the remote debug API.
    /// </summary>
    public class HTTPDebugClientService : IHTTPClientService
    {
        // Avoid posting too many messages while debugging.
        private const bool SEND_DEBUG_LOGS = false;
        /// <summary>
        /// Every client built by CHttpDebugClient uses one of these two bases, so request paths
        /// passed in stay relative.
        /// </summary>
        private const string APIBaseAddress = "http://api.debugserver.example";
        private const string APIBaseAddress_Android = "http://api.debugserver.example"; //This is only needed when testing Android instance.

        /// <summary>
        /// Initialize the class.
        /// </summary>
        public HTTPDebugClientService() { }


        // HTTP Client

        private HttpClient CHttpDebugClient()
        {
            // Redirects are not followed, so a 3xx reply fails IsSuccessStatusCode and goes down
            // the error branch.
            var httpClient = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false });

            // Android gets its own base address; on other platforms the general one applies.
            if (Device.RuntimePlatform == Device.Android)
            {
                httpClient.BaseAddress = new Uri(APIBaseAddress_Android);
            }
            else
            {
                httpClient.BaseAddress = new Uri(APIBaseAddress);
            }

            // Clearing Accept sends requests with no Accept header unless a caller adds one.
            httpClient.DefaultRequestHeaders.Accept.Clear();
            // Responses over 500 KB (1024 * 500 = 512000 bytes) make the read throw, which the
            // callers' catch blocks turn into an alert or an empty result.
            httpClient.MaxResponseContentBufferSize = 1024 * 500;

            return httpClient;
        }



        /// <summary>
        /// Send data for debugging purposes.
        /// </summary>
        /// <param name="data"></param>
        /// <returns>Response string.</returns>
        public async Task<string> SendDebugData(string data)
        {
            //Avoid posting too many messages while debugging.
            if (!SEND_DEBUG_LOGS)
            {
                // While SEND_DEBUG_LOGS is false, callers get an empty string, not null, and
                // nothing is sent.
                return "";
            }
        }

        /// <summary>
        /// Make a GET request to the server.
        /// </summary>
        /// <param name="url">Requested URL</param>
        /// <returns>Server response</returns>
        public async Task<string> GetContentFromURL(string url)
        {
            // A new client and handler is built per call and disposed when the call ends, so no
            // connection is reused between calls.
            using (HttpClient httpClient = CHttpDebugClient())
            {
                try
                {
                    // Send the request to the server and listen for a response
                    HttpResponseMessage httpResponseMessage = await httpClient.GetAsync(url);

                    // Check if we have succeed
                    if (httpResponseMessage.IsSuccessStatusCode)
                    {
                        //Capturar la resposta del servidor i convertir-la a text
                        string response = await httpResponseMessage.Content.ReadAsStringAsync();
                        return response;
                    }
                    else
                    {
                        // Non-success status shows an alert and returns null; callers test for
                        // null to tell a failure from an empty body.
                        await ShowAlert("Error", "En aquest moment tenim problemes tècnics amb el servidor de debug. Disculpeu les molèsties.");
                        return null;
                    }
                }
                catch (Exception e)
                {
                    // Connection failures and other exceptions also end in null, after the alert.
                    await ShowAlert("Error", "No s’ha pogut establir la connexió amb els servidors de debug. Si us plau, reviseu la vostra connexió a Internet.");
                }
                return null;
            }
        }

        /// <summary>
        /// Make a PUT request to the server.
        /// </summary>
        /// <param name="url">Requested URL</param>
        /// <param name="jsonString">Data to send in JSON format</param>
        /// <returns>Server response</returns>
        public async Task<string> PutContentToURL(string url, string jsonString)
        {
            // Unlike GET and POST, PUT never alerts: any failure, status or exception, returns
            // null.
            using (HttpClient httpClient = CHttpDebugClient())
            {
                try
                {
                    // Add the content to send
                    var jsonStringContent = new StringContent(jsonString, Encoding.UTF8, "application/json");

                    // Send the request to the server and listen for a response
                    HttpResponseMessage httpResponseMessage = await httpClient.PutAsync(url,
                        jsonStringContent);

                    // Check if we have succeed
                    if (httpResponseMessage.IsSuccessStatusCode)
                    {
                        //Capturar la resposta del servidor i convertir-la a text
                        string response = await httpResponseMessage.Content.ReadAsStringAsync();
                        return response;
                    }
                }
                catch (Exception e)
                {
                }
                return null;
            }
        }

        /// <summary>
        /// Send a POST request to the server.
        /// </summary>
        /// <param name="url">Requested URL</param>
        /// <param name="jsonString">Data to send in JSON format</param>
        /// <returns>Server response</returns>
        public async Task<string> PostContentToURL(string url, string jsonString)
        {
            using (HttpClient httpClient = CHttpDebugClient())
            {
                // The body is wrapped as {"date": ..., "data": ...}; JsonConvert.ToString quotes
                // and escapes the payload, so "data" is always a JSON string even when jsonString
                // already holds JSON, and null becomes "".
                try
                {
                    // Add the content to send
                    StringContent jsonStringContent = new StringContent("{\"date\": \"" + DateTime.Now.ToString("HH:mm:ss dd/MM/yyyy") + "\", \"data\": " + JsonConvert.ToString(jsonString ?? "") + "}", Encoding.UTF8, "application/json");

                    // Send the request to the server and listen for a response
                    HttpResponseMessage httpResponseMessage = await httpClient.PostAsync(url,
                        jsonStringContent);

                    // Check if we have succeed
                    if (httpResponseMessage.IsSuccessStatusCode)
                    {
                        //Capturar la resposta del servidor i convertir-la a text
                        string response = await httpResponseMessage.Content.ReadAsStringAsync();
                        return response;
                    }
                    else
                    {
                        // Same contract as GET: non-success status alerts and returns null.
                        await ShowAlert("Error", "En aquest moment tenim problemes tècnics amb el servidor de debug. Disculpeu les molèsties.");
                        return null;
                    }
                }
                catch (Exception e)
                {
                    await ShowAlert("Error", "No s’ha pogut establir la connexió amb el servidor de debug. Si us plau, reviseu la vostra connexió a Internet.");
                }
                return null;
            }
        }

        /// <summary>
        /// Make a DELETE request to the server.
        /// </summary>
        /// <param name="url">Requested URL</param>
        public async Task DeleteContentFromURL(string url)
        {
            // The result and any exception are dropped, so callers cannot tell whether the delete
            // took effect.
            try
            {
                using (HttpClient httpClient = CHttpDebugClient())
                {
                    bool success = ((await httpClient.DeleteAsync(url)).IsSuccessStatusCode);
                }
            }
            catch (Exception e) { }
            return;
        }


        /// <summary>
        /// Show an alert on the current page.
        /// </summary>
        /// <param name="title">Title</param>
        /// <param name="message">Message</param>
        private async Task ShowAlert(string title, string message)
        {
            // The alert goes to the top page of the main page's navigation stack; this needs
            // Application.Current.MainPage set and a non-empty stack, or the index is -1.
            int last = Application.Current.MainPage.Navigation.NavigationStack.Count - 1;
            await Application.Current.MainPage.Navigation.NavigationStack[last].DisplayAlert(title, message, Translations.Translations.Continue);
        }
    }
}
