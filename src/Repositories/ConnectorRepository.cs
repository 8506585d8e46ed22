/*
 * Registers a connector with an ACS server by posting to its tenant's connectors endpoint and
 * returns the token from the response. The server is taken from the request's referrer and must
 * appear in the AcsUrls setting.
 */
using Valnonex.AzureAssetsDataProvider.Services.Contracts;
using Valnonex.AzureAssetsDataProvider.Services.Models;
using Newtonsoft.Json;
using System;
using System.Configuration;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using System.Web;


namespace Valnonex.AzureAssetsDataProvider.Services.Repositories
{
    public class ConnectorRepository : IConnectorRepository
    {
        public async Task<ApiToken> RegisterConnector(AccessToken accessToken)
        {
            var baseAddress = HttpContext.Current?.Request.UrlReferrer?.GetLeftPart(UriPartial.Authority) ?? FALLBACK_ACS_URL;
            // The comparison ignores case but needs an exact match otherwise, so configured
            // entries must have no path or trailing slash.
            if (!ACS_URLS.Contains(baseAddress, StringComparer.OrdinalIgnoreCase))
            {
                throw new Exception("ACS server is not listed in the AcsUrls setting: " + baseAddress);
            }
            var acsUrl = baseAddress + "/api/enterprises/" + accessToken.TenantId + "/connectors";


            using (var httpClient = new HttpClient())
            {
                httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken.RawToken);

                var body = JsonConvert.SerializeObject(new { strategy = 6, name = "Azure Assets Data Provider (" + accessToken.TenantName + ")" });
                var response = await httpClient.PostAsync(acsUrl, new StringContent(body, Encoding.UTF8, "application/json"));
                var responseContent = await response.Content.ReadAsStringAsync();
                // Only 201 Created counts as success; any other status, even another 2xx, throws
                // with the response body.
                if (response.StatusCode != HttpStatusCode.Created)
                {
                    throw new Exception($"Invalid status code returned: {response.StatusCode} {responseContent}");
                }

                if (string.IsNullOrWhiteSpace(responseContent))
                {
                    throw new Exception("Empty response content delivered.");
                }
                return JsonConvert.DeserializeObject<ApiToken>(responseContent);
            }

        }
        /// <summary>
        /// Declared before ACS_URLS because static initializers run in textual order, and ACS_URLS
        /// reads this value.
        /// </summary>
        private static readonly string FALLBACK_ACS_URL = "https://accounts.acs.example";
        /// <summary>
        /// AcsUrls is a space-separated list; when unset, only the fallback URL is allowed.
        /// </summary>
        private static readonly string[] ACS_URLS = (ConfigurationManager.AppSettings["AcsUrls"] ?? FALLBACK_ACS_URL).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
    }
}
