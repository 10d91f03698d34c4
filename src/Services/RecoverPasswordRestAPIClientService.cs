/*
 * Calls for password recovery and user checks. Each serializes its request model to JSON and sends
 * it through the inherited POST helper, except validation, which uses the inherited
 * RecoverPassword helper. Methods returning DefaultResponse give null when the helper returns no
 * body.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web;
using DralaNor.Models;
using Newtonsoft.Json;

namespace DralaNor.Services
{
    public class RecoverPasswordRestAPIClientService : HTTPClientService
    {
        public RecoverPasswordRestAPIClientService()
        {
        }

        /// <summary>
        /// Request recover password
        /// 
        /// ------------------------------------------------------------------------------
        /// POST {base_url}/recoverPassword/{device_id}/requestChangePassword
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<DefaultResponse> RequestRecoverPassword(RecoverPasswordRequest request)
        {
            string requestJson = JsonConvert.SerializeObject(request);

            // The device id goes into the path, URL-encoded.
            var contentResponse = await PostContentToURL($"/recoverPassword/{HttpUtility.UrlEncode(App.deviceId)}/requestChangePassword", requestJson);
            
            if (contentResponse == null)
                return null;

            DefaultResponse defaultResponse = JsonConvert.DeserializeObject<DefaultResponse>(contentResponse);
            return defaultResponse;
        }

        /// <summary>
        /// Validate recover password request
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<HttpResponseMessage> ValidateRecoverPasswordRequest(ValidateRecoverPasswordRequest request)
        {
            string requestJson = JsonConvert.SerializeObject(request);

            // Returns the raw HttpResponseMessage, so the caller reads the status code and body
            // itself instead of getting a parsed DefaultResponse.
            var responseMessage = await RecoverPassword(requestJson);

            return responseMessage;
        }

        /// <summary>
        /// Update forgotten password
        /// 
        /// ------------------------------------------------------------------------------
        /// POST {base_url}/recoverPassword/updatePassword
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<DefaultResponse> UpdatePasswordRequest(UpdatePasswordRequest request)
        {
            string requestJson = JsonConvert.SerializeObject(request);

            // This path carries no device id, unlike the other recovery and check calls.
            var contentResponse = await PostContentToURL($"/recoverPassword/updatePassword", requestJson);
            
            if (contentResponse == null)
                return null;

            DefaultResponse defaultResponse = JsonConvert.DeserializeObject<DefaultResponse>(contentResponse);
            return defaultResponse;
        }

        /// <summary>
        /// Check user
        /// 
        /// ------------------------------------------------------------------------------
        /// POST {base_url}/checkUser/{device_id}
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<DefaultResponse> CheckUser(CheckUserRequest request)
        {
            string requestJson = JsonConvert.SerializeObject(request);

            // Only a null body gives null. Otherwise the parsed DefaultResponse carries the
            // outcome of the check.
            var contentResponse = await PostContentToURL($"/checkUser/{HttpUtility.UrlEncode(App.deviceId)}", requestJson);
            if (contentResponse == null)
                return null;

            DefaultResponse defaultResponse = JsonConvert.DeserializeObject<DefaultResponse>(contentResponse);
            return defaultResponse;
        }
    }
}
