// Stand-in for IdentityServer4.AccessTokenValidation: the options the API sets.
namespace IdentityServer4.AccessTokenValidation
{
    /// <summary>
    /// Only Authority is here; the library's class also has ApiName, ApiSecret and more.
    /// </summary>
    public class IdentityServerAuthenticationOptions
    {
        /// <summary>The base address of the token issuer.</summary>
        public string Authority { get; set; }
    }
}
