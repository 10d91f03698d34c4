/*
 * Thin authentication client over the base HTTP helpers. Authenticate posts credentials to /auth,
 * RemoteLogout starts the server logout without awaiting it, and Logout only calls LocalLogout and
 * makes no request.
 */
using DralaNor.Models;
using DralaNor.Services;
using System.Net.Http;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using System.Web;
using Newtonsoft.Json;
using System;

namespace DralaNor.Services
{
    public class AuthRestAPIClientService : HTTPClientService
    {

        public async Task<AuthResponse> Authenticate(AuthRequest authRequest)
        {
            return await AthenticateWithCredentialsToURL("/auth", authRequest);
        }
        public void RemoteLogout()
        {
            // deixa-se de preocupar com o resultado
            var _ = LogoutToUrl("/logout");
        }
        public void Logout()
        {
            LocalLogout();
        }
    }
}
