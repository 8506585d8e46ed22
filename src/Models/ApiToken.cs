/*
 * Holds the API token returned by connector registration.
 */
namespace Valnonex.AzureAssetsDataProvider.Services.Models
{
    public class ApiToken
    {
        public string Token { get; set; }
    }
}
