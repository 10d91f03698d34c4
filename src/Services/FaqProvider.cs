using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using DralaNor.Models;
using Newtonsoft.Json;

namespace DralaNor.Services
{
    /// <summary>
    /// The FAQ list, from the embedded faq.json (one list per language, "ca" and "es"). The list
    /// follows the current UI language; any other language gets the Catalan one.
    /// </summary>
    public static class FaqProvider
    {
        public static async Task<IEnumerable<FaqItem>> LoadAsync()
        {
            using var reader = new StreamReader(typeof(FaqProvider).Assembly.GetManifestResourceStream("DralaNor.Resources.faq.json"));
            var faqs = JsonConvert.DeserializeObject<Dictionary<string, List<FaqItem>>>(await reader.ReadToEndAsync());
            return faqs.TryGetValue(CultureInfo.CurrentUICulture.TwoLetterISOLanguageName, out var list) ? list : faqs["ca"];
        }
    }
}
