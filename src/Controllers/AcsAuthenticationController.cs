/*
 * Handles the browser popup that returns from ACS sign-in: OnAccess parses the access_token query
 * value into an AccessToken, asks the connector repository to register a connector, and reports
 * the outcome. Every outcome, success or failure, becomes an HTML page whose script posts a
 * message to the window that opened the popup and then closes the popup. Failures are logged and
 * reported only as generic messages.
 */
using Valnonex.AzureAssetsDataProvider.Services.Contracts;
using Valnonex.AzureAssetsDataProvider.Services.Models;
using Valnonex.AzureAssetsDataProvider.Services.Repositories;
using update4u.SPS.Instrumentation;
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using System.Web.Http;

namespace Valnonex.AzureAssetsDataProvider.Services.Controllers
{
    [RoutePrefix("api/AzureAssetsDataProviderServices/acs")]
    public class AcsAuthenticationController : ApiController
    {
        private ILogger _Log = LoggerManager.GetLog("Valnonex.AzureAssetsDataProvider");
        private IConnectorRepository _ConnectorRepository = new ConnectorRepository();

        [HttpGet]
        [Route("access")]
        public async Task<HttpResponseMessage> OnAccess([FromUri(Name = "access_token")]string rawAccessToken)
        {
            // A missing or blank token is rejected before parsing.
            if (string.IsNullOrWhiteSpace(rawAccessToken))
            {
                _Log.Error("Access token is not set.");
                return HtmlResponse("{status:'ERROR',message:'Login credentials are not set. Please contact an administrator.'}");
            }

            // TryRead returns null for unparseable tokens and for tokens lacking the tenant
            // claims.
            var accessToken = AccessToken.TryRead(rawAccessToken);
            if (accessToken == null)
            {
                _Log.Error("Access token is invalid.");
                return HtmlResponse("{status:'ERROR',message:'Login credentials are invalid. Please contact an administrator.'}");
            }

            try
            {
                var apiToken = await _ConnectorRepository.RegisterConnector(accessToken);
                // Both values are JavaScript-string-encoded so a quote in them cannot end the
                // single-quoted literal inside the script.
                return HtmlResponse("{status:'OK',token:'" + HttpUtility.JavaScriptStringEncode(apiToken.Token) + "',tenantId:'" + HttpUtility.JavaScriptStringEncode(accessToken.TenantId) + "'}");
            }
            catch (Exception exception)
            {
                _Log.Error("Failed registering ACS Connector: " + exception.Message);
                return HtmlResponse("{status:'ERROR',message:'Failed registering ACS Connector. Please contact an administrator.'}");
            }
        }

        /// <summary>
        /// Shares the access route with OnAccess and takes the error query parameter instead of
        /// access_token.
        /// </summary>
        [HttpGet]
        [Route("access")]
        public async Task<HttpResponseMessage> OnError([FromUri(Name = "error")]string error)
        {
            return HtmlResponse("{status:'ERROR',message:'An error occured while trying to access ACS: " + HttpUtility.JavaScriptStringEncode(error) + "'}");
        }

        /// <summary>
        /// openerMessage is inserted verbatim as a JavaScript object literal, so callers must
        /// encode any embedded values themselves; the '/' target origin limits delivery to an
        /// opener on this page's own origin.
        /// </summary>
        private HttpResponseMessage HtmlResponse(string openerMessage)
        {
            return new HttpResponseMessage()
            {
                Content = new StringContent("<!DOCTYPE html><html><body>" +
                "<script>window.opener.postMessage(" + openerMessage + ", '/'); window.close();</script>" +
                "<p>This window should close automatically. If not you can close it manually...</p>" +
                "</body></html>", Encoding.UTF8, "text/html")
            };
        }
    }
}
