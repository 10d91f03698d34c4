/*
 * User account calls keyed by the current device id: registration by POST, profile update by PUT,
 * profile read by GET and unsubscription by PUT. Each serializes its model with Newtonsoft where
 * it has one and sends it through the inherited helper. It then deserializes the answer, or
 * returns null when the helper gives no body.
 */
using System;
using System.Threading.Tasks;
using System.Web;
using DralaNor.Models;
using Newtonsoft.Json;

namespace DralaNor.Services
{
    public class UserRestAPIClientService : HTTPClientService
    {
        public UserRestAPIClientService()
        {
        }

        /// <summary>
        /// Registra un usuari
        /// 
        /// ------------------------------------------------------------------------------
        /// POST {base_url}/{device_id}/register
        /// </summary>
        /// <param name="reg"></param>
        /// <returns></returns>
        public async Task<SignUpResponse> RegisterUser(RegisterModel reg)
        {
            string json = JsonConvert.SerializeObject(reg);

            // The URL-encoded device id is the first path segment, with no resource prefix before
            // it.
            var contentResponse = await PostContentToURL($"/{HttpUtility.UrlEncode(App.deviceId)}/register", json);
            if (contentResponse == null)
                return null;

            SignUpResponse signUpResponse = JsonConvert.DeserializeObject<SignUpResponse>(contentResponse);
            return signUpResponse;
        }

        /// <summary>
        /// Modifica els atributs d'un usuari
        /// 
        /// ------------------------------------------------------------------------------
        /// PUT {base_url}/{device_id}/user
        /// </summary>
        /// <param name="user"></param>
        /// <returns></returns>
        public async Task<UserResponse> ModifyUser(User user)
        {
            string requestJson = JsonConvert.SerializeObject(user);

            // Sends the serialized User and parses the answer into the same UserResponse type that
            // GetUserInfo returns.
            var contentResponse = await PutContentToURL($"/{HttpUtility.UrlEncode(App.deviceId)}/user", requestJson);
            if (contentResponse == null)
                return null;

            UserResponse modifyUserResponse = JsonConvert.DeserializeObject<UserResponse>(contentResponse);
            return modifyUserResponse;
        }

        /// <summary>
        /// Obtenir la informaciù de l'usuari actual
        /// 
        /// ------------------------------------------------------------------------------
        /// GET {base_url}/{device_id}/user
        /// </summary>
        /// <returns></returns>
        public async Task<UserResponse> GetUserInfo()
        {
            // Reads the current user's profile with no request body. A null body gives null.
            var contentResponse = await GetContentFromURL($"/{HttpUtility.UrlEncode(App.deviceId)}/user");
            if (contentResponse == null)
                return null;

            UserResponse userResponse = JsonConvert.DeserializeObject<UserResponse>(contentResponse);
            return userResponse;
        }

        public async Task<DefaultResponse> Unsubscribe(UnsubscribeUser unsubscription)
        {

            string requestJson = JsonConvert.SerializeObject(unsubscription);

            // Unsubscribes by PUT rather than DELETE, with the UnsubscribeUser model as the JSON
            // body.
            var contentResponse = await PutContentToURL($"/{HttpUtility.UrlEncode(App.deviceId)}/unsubscribeUser", requestJson);

            if (contentResponse == null)
                return null;

            DefaultResponse defaultResponse = JsonConvert.DeserializeObject<DefaultResponse>(contentResponse);
            return defaultResponse;
        }

    }
}
