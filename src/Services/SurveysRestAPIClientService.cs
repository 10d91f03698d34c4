/*
 * Fetches the list of surveys from the server and deserializes it into SurveysResponse.
 */
using DralaNor.Models;
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;

namespace DralaNor.Services
{
    public class SurveysRestAPIClientService : HTTPClientService
    {
        public SurveysRestAPIClientService()
        {
        }

        /// <summary>
        /// Obté la llista de cribratges
        /// 
        /// ------------------------------------------------------------------------------
        /// GET {base_url}/surveys
        /// </summary>
        /// <returns></returns>
        public async Task<SurveysResponse> GetSurveys()
        {
            // The path carries no device id. A null body gives a null result; otherwise the JSON
            // is parsed as is.
            var contentResponse = await GetContentFromURL($"/surveys");
            if (contentResponse == null)
                return null;

            SurveysResponse surveysResponse = JsonConvert.DeserializeObject<SurveysResponse>(contentResponse);
            return surveysResponse;
        }
    }
}
