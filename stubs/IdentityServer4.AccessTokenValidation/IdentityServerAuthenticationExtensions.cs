// Stand-in for IdentityServer4.AccessTokenValidation: bearer token validation, handed on to JwtBearer.
using System;
using Microsoft.AspNetCore.Authentication;
using Microsoft.Extensions.DependencyInjection;

namespace IdentityServer4.AccessTokenValidation
{
    public static class IdentityServerAuthenticationExtensions
    {
        /// <summary>
        /// Registers bearer authentication under the scheme "Bearer": claim types stay as issued, no audience is checked,
        /// and the metadata is fetched over https unless the authority itself is http.
        /// </summary>
        public static AuthenticationBuilder AddIdentityServerAuthentication(this AuthenticationBuilder builder, Action<IdentityServerAuthenticationOptions> configure)
        {
            if (builder == null)
            {
                throw new ArgumentNullException(nameof(builder));
            }

            if (configure == null)
            {
                throw new ArgumentNullException(nameof(configure));
            }

            return builder.AddJwtBearer("Bearer", jwtOptions =>
            {
                var options = new IdentityServerAuthenticationOptions();
                configure(options);

                jwtOptions.Authority = options.Authority;
                jwtOptions.RequireHttpsMetadata = !(Uri.TryCreate(options.Authority, UriKind.Absolute, out var authority)
                    && authority.Scheme == Uri.UriSchemeHttp);
                jwtOptions.MapInboundClaims = false;
                jwtOptions.TokenValidationParameters.ValidateAudience = false;
                jwtOptions.TokenValidationParameters.NameClaimType = "sub";
            });
        }
    }
}
