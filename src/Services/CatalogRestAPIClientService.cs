/*
 * Reads the booking catalog (appointment types, insurances, hospitals, professionals, specialties,
 * services, teams, free days and gaps, cities) and releases held gaps. Each method builds a path
 * by joining App.deviceId and its arguments with '/', unencoded, then calls a base helper and
 * parses the JSON reply; a null reply is returned as null. Filters that are left out default to
 * the literal text "null", so the path keeps a fixed number of segments and an unset filter still
 * fills its segment. Booleans are written with bool.ToString(), which gives "True" or "False".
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
    public class CatalogRestAPIClientService : HTTPClientService
    {

        public async Task<AppointmentTypesResponse> GetAppointmentTypes()
        {
            var jsonString = await GetContentFromURL("/catalog/appointmentTypes/" + App.deviceId);

            if (jsonString == null) return null;

            return JsonConvert.DeserializeObject<AppointmentTypesResponse>(jsonString);
        }

        public async Task<InsurancesResponse> GetInsurances()
        {
            var jsonString = await GetContentFromURL("/catalog/insurances/" + App.deviceId);

            if (jsonString == null) return null;

            return JsonConvert.DeserializeObject<InsurancesResponse>(jsonString);
        }

        public async Task<HospitalsResponse> GetHospitals()
        {
            var jsonString = await GetContentFromURL("/catalog/hospitals/" + App.deviceId);

            if (jsonString == null) return null;

            return JsonConvert.DeserializeObject<HospitalsResponse>(jsonString);
        }

        /// <summary>
        /// Example: GetProfessionals("T") with the defaults requests
        /// /catalog/professionals/{deviceId}/T/null/null/null/False.
        /// </summary>
        public async Task<ProfessionalsResponse> GetProfessionals(String aType, string insurance="null", string specialty="null", string team="null", bool userLoggedIn=false)
        {
            var jsonString = await GetContentFromURL("/catalog/professionals/" + App.deviceId + "/" + aType + "/" + insurance + "/" + specialty + "/" + team + "/" + userLoggedIn.ToString());

            if (jsonString == null) return null;

            return JsonConvert.DeserializeObject<ProfessionalsResponse>(jsonString);
        }

        public async Task<SpecialtiesResponse> GetSpecialties(String aType, string insurance="null", string doctor="null", bool userLoggedIn=false)
        {
            var jsonString = await GetContentFromURL("/catalog/specialties/" + App.deviceId + "/" + aType + "/" + insurance + "/" + doctor + "/" + userLoggedIn.ToString());

            if (jsonString == null) return null;

            return JsonConvert.DeserializeObject<SpecialtiesResponse>(jsonString);
        }
 
        public async Task<ServicesResponse> GetServices(String aType, string insurance= "null", string specialty = "null", string doctor= "null", string team= "null", bool userLoggedIn=false)
        {
            // The path order is specialty then insurance, the reverse of the parameter list. Each
            // value is placed by its parameter name as written here, whatever order the caller
            // passes arguments in.
            var jsonString = await GetContentFromURL("/catalog/services/" + App.deviceId + "/" + aType + "/" + specialty + "/" + insurance + "/" + doctor + "/" + team + "/" + userLoggedIn.ToString());

            if (jsonString == null) return null;

            return JsonConvert.DeserializeObject<ServicesResponse>(jsonString);
        }
        /// <summary>
        /// Here specialty has no default, so it must always be given; professional and insurance
        /// fall back to "null".
        /// </summary>
        public async Task<TeamsResponse> GetTeams(String aType, string specialty, string professional="null", string insurance="null")
        {
            var jsonString = await GetContentFromURL("/catalog/teams/" + App.deviceId + "/" + aType + "/" + specialty + "/" + professional + "/" + insurance);

            if (jsonString == null) return null;

            return JsonConvert.DeserializeObject<TeamsResponse>(jsonString);
        }
        /// <summary>
        /// Every filter is required here, and callers pass "null" themselves for unset ones. from
        /// and to come right after the device id, ahead of aType, and are sent in whatever text
        /// form the caller gives.
        /// </summary>
        public async Task<AvailableAppointmentDaysResponse> GetAvailableAppointmentDays(
                String aType,
                String from,
                String to,
                String hospital,
                String specialty,
                String service,
                String insurance,
                String doctor,
                String team,
                bool userLoggedIn)
        {
            var jsonString = await GetContentFromURL(
                    "/catalog/available_days/" + App.deviceId + "/" + from + "/" + to + "/" + aType + "/" + hospital 
                    + "/" + specialty + "/" + service + "/" + insurance + "/" + doctor + "/" + team + "/" + userLoggedIn.ToString()
                );

            if (jsonString == null) return null;
            // After a non-null reply the method waits 300 ms before parsing; a null reply returns
            // at once without the wait.
            await Task.Delay(300);
            return JsonConvert.DeserializeObject<AvailableAppointmentDaysResponse>(jsonString);
        }

        public async Task<AvailableGapsInDayResponse> GetAvailableGapsInDays(
                String aType, 
                String from, 
                String to, 
                String hospital, 
                String specialty, 
                String service,
                String insurance,
                String doctor,
                String team,
                bool userLoggedIn)
        {
            // Same segment order as the available-days call, but under /available_gaps/.
            var jsonString = await GetContentFromURL(
                    "/catalog/available_gaps/" + App.deviceId + "/" + from + "/" + to + "/" + aType + "/" + hospital + "/" + specialty + "/" + service + "/" + insurance + "/" + doctor + "/" + team + "/" + userLoggedIn.ToString()
                );

            if (jsonString == null) return null;

            return JsonConvert.DeserializeObject<AvailableGapsInDayResponse>(jsonString);
        }

        public async Task<CitiesResponse> GetCitiesByPostalCode(string postalCode) {
            // Unlike the other catalog paths, this one carries no device id, only the postal code.
            string url = "/catalog/cities/" + postalCode;
            var jsonString = await GetContentFromURL(url);
            if (jsonString == null) return null;
            return JsonConvert.DeserializeObject<CitiesResponse>(jsonString);
        }

        public async Task<DefaultResponse> UnlockGaps(string unlockGapsCode, bool userIsLoggedIn)
        {

            // The code is JSON-serialized as a string, so the body is the code in quotes, e.g.
            // "ab12" with its quotes. It is sent by PUT, with the login flag in the path.
            var bodyString = JsonConvert.SerializeObject(unlockGapsCode);
            var jsonString = await PutContentToURL("/catalog/unlock_gaps/" + App.deviceId + "/" + userIsLoggedIn.ToString(), bodyString);

            if (jsonString == null) return null;

            return JsonConvert.DeserializeObject<DefaultResponse>(jsonString);
        }
    }
}
