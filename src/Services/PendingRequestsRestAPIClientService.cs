/*
 * Fetches the pending requests for the current device from the server and deserializes them. A
 * null body gives a null result.
 */
using System;
using System.Threading.Tasks;
using System.Web;
using DralaNor.Models;
using DralaNor.Utils;
using Newtonsoft.Json;

namespace DralaNor.Services
{
    public class PendingRequestsRestAPIClientService : HTTPClientService
    {
        public async Task<PendingRequestsResponse> GetPendingRequests(string patientId)
        {
            var contentResponse = await GetContentFromURL($"/pendingRequests/{HttpUtility.UrlEncode(App.deviceId)}");
            if (contentResponse == null)
                return null;

            PendingRequestsResponse pendingRequestsResponse = JsonConvert.DeserializeObject<PendingRequestsResponse>(contentResponse);
            return pendingRequestsResponse;

        }
    }
}
