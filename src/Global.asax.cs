/*
 * Boots the Web API host so that controller routes come from their route attributes.
 */
using System.Web;
using System.Web.Http;

namespace Valnonex.AzureAssetsDataProvider.Services
{
    public class WebApiApplication : HttpApplication
    {
        protected void Application_Start()
        {
            // Only attribute routes are mapped here; no conventional route table is added.
            GlobalConfiguration.Configure(config => config.MapHttpAttributeRoutes());
        }
    }
}
