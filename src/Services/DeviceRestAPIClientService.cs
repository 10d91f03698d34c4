/*
 * Device and account binding calls: unbinding, a session check, saving device details, binding a
 * username, changing the password and checking the user binding. Each builds a path, sends any
 * body as JSON through the base HTTP helpers and parses the reply. Paths name the device in
 * different ways: some take a uuid argument as given, some URL-encode App.deviceId, and the save
 * and bind calls put no device in the path and send it only in the body.
 */
using DralaNor.Models;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Web;

namespace DralaNor.Services
{
    public class DeviceRestAPIClientService : HTTPClientService
    {

        public async Task<DefaultResponse> RequestUnbindDevice(string uuid)
        {
            // The unbind request is a GET with no body; the uuid goes into the path as given.
            var jsonString = await GetContentFromURL("/device/" + uuid + "/unbind");

            if (jsonString == null) return null;

            return JsonConvert.DeserializeObject<DefaultResponse>(jsonString);
        }

        public async Task<Boolean> SessionIsValid(string uuid)
        {
            var jsonString = await GetContentFromURL("/device/" + uuid + "/sessionIsValid");

            // A null reply counts as a valid session, so the session is reported invalid only when
            // the server answers with Valid set to false.
            if (jsonString == null) return true;

            DefaultResponse response = JsonConvert.DeserializeObject<DefaultResponse>(jsonString);
            return response.Valid;
        }

        public async Task<DefaultResponse> SendDeviceInformation(Models.DeviceInfo deviceInfo)
        {
            var bodyString = JsonConvert.SerializeObject(deviceInfo);
            var jsonString = await PostContentToURL("/device/saveInformation", bodyString);

            if (jsonString == null) return null;

            return JsonConvert.DeserializeObject<DefaultResponse>(jsonString);
        }

        public async Task<UsernameDeviceBindingResponse> BindUsernameWithDevice(UsernameDeviceBindingRequest deviceBindingInfo)
        {
            var bodyString = JsonConvert.SerializeObject(deviceBindingInfo);
            var jsonString = await PostContentToURL("/device/bindUsername", bodyString);

            if (jsonString == null) return null;

            return JsonConvert.DeserializeObject<UsernameDeviceBindingResponse>(jsonString);
        }

        public async Task<DefaultResponse> ChangePassword(ChangePasswordRequest req)
        {
            var bodyString = JsonConvert.SerializeObject(req);
            // The password change goes by PUT under /user/, not /device/.
            var jsonString = await PutContentToURL("/user/" + HttpUtility.UrlEncode(App.deviceId) + "/changePasswordWhenLogged", bodyString);

            if (jsonString == null) return null;

            return JsonConvert.DeserializeObject<DefaultResponse>(jsonString);
        }

        public async Task<DefaultResponse> CheckUserBinding()
        {
            var jsonString = await GetContentFromURL("/device/" + HttpUtility.UrlEncode(App.deviceId) + "/checkUserBinding");
            if (jsonString == null) return null;
            return JsonConvert.DeserializeObject<DefaultResponse>(jsonString);
        }
    }
}
