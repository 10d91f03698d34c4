/*
 * Declares a service class whose only member is an empty constructor.
 */
using System.Net.Http;
using System.Web;
using DralaNor.Models;
using Newtonsoft.Json;

namespace DralaNor.Services
{
    public class RenewAuthTokenService
    {
        public RenewAuthTokenService()
        {
        }

        
    }
}
