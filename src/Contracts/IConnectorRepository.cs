/*
 * Declares the operation that registers a connector for a parsed access token and yields an API
 * token.
 */
using Valnonex.AzureAssetsDataProvider.Services.Models;
using System.Threading.Tasks;

namespace Valnonex.AzureAssetsDataProvider.Services.Contracts
{
    public interface IConnectorRepository
    {
        Task<ApiToken> RegisterConnector(AccessToken accessToken);
    }
}
