/*
 * Parses a raw JWT into the tenant id and name the connector registration needs, keeping the raw
 * string to forward as a bearer token. The constructor is private, so TryRead is the only way to
 * get an instance.
 */
using System;
using System.IdentityModel.Tokens;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Security.Claims;
using System.Security.Principal;

namespace Valnonex.AzureAssetsDataProvider.Services.Models
{
    public class AccessToken
    {
        public string TenantId { get; set; }
        public string TenantName { get; set; }
        public string RawToken { get; set; }

        private AccessToken() { }

        /// <summary>
        /// Returns null rather than throwing: a token that cannot be read, is not a JWT, or lacks
        /// an enterpriseid or enterprisename claim makes ReadToken or First fail, and the catch
        /// turns that into null.
        /// </summary>
        public static AccessToken TryRead(string rawAccessToken)
        {
            try
            {
                var tokenHandler = new JwtSecurityTokenHandler();
                var token = tokenHandler.ReadToken(rawAccessToken) as JwtSecurityToken;
                if (token == null)
                {
                    return null;
                }

                return new AccessToken
                {
                    TenantId = token.Claims.First(c => c.Type == "enterpriseid").Value,
                    TenantName = token.Claims.First(c => c.Type == "enterprisename").Value,
                    RawToken = rawAccessToken
                };
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
