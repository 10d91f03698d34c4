/*
 * Sends the user's messages to the server: a logged-in message, an anonymous message, a complaint
 * and an opinion. Each method serializes its request model to JSON as is and posts it to
 * /contact/{deviceId}/ followed by the kind, with App.deviceId not URL-encoded. The JSON reply
 * becomes a DefaultResponse, and a null reply from the helper is returned as null without parsing.
 */
using DralaNor.Models;
using DralaNor.Utils;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Web;

namespace DralaNor.Services
{
    public class ContactRestAPIClientService : HTTPClientService
    {
        
        public async Task<DefaultResponse> SendUserMessage(UserMessageRequest message)
        {
            var bodyString = JsonConvert.SerializeObject(message);
            var jsonString = await PostContentToURL("/contact/" + App.deviceId + "/message", bodyString);

            if (jsonString == null) return null;

            return JsonConvert.DeserializeObject<DefaultResponse>(jsonString);
        }
        public async Task<DefaultResponse> SendAnonymousMessage(AnonymousMessageRequest message)
        {
            var bodyString = JsonConvert.SerializeObject(message);
            // The anonymous form still puts the device id in the path; only the request model
            // differs.
            var jsonString = await PostContentToURL("/contact/" + App.deviceId + "/anonymousMessage", bodyString);

            if (jsonString == null) return null;

            return JsonConvert.DeserializeObject<DefaultResponse>(jsonString);
        }

        public async Task<DefaultResponse> SendComplaint(ComplaintRequest complaint)
        {
            var bodyString = JsonConvert.SerializeObject(complaint);
            // Complaints and opinions use their own request models and paths but the same reply
            // type.
            var jsonString = await PostContentToURL("/contact/" + App.deviceId + "/complaint", bodyString);

            if (jsonString == null) return null;

            return JsonConvert.DeserializeObject<DefaultResponse>(jsonString);
        }

        public async Task<DefaultResponse> SendOpinion(OpinionRequest opinion)
        {
            var bodyString = JsonConvert.SerializeObject(opinion);
            var jsonString = await PostContentToURL("/contact/" + App.deviceId + "/opinion", bodyString);

            if (jsonString == null) return null;

            return JsonConvert.DeserializeObject<DefaultResponse>(jsonString);
        }
    }
}
