// Stand-in for the maker's Ixdalin.Ace hosting library: claims transformation; the sign-in already puts the permission claims in the token.
using System.Security.Claims;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authentication;

namespace Ixdalin.Ace.Authorization.Client
{
    public class ClaimsTransformation : IClaimsTransformation
    {
        public Task<ClaimsPrincipal> TransformAsync(ClaimsPrincipal principal)
        {
            return Task.FromResult(principal);
        }
    }
}
