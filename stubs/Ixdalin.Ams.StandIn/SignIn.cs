// Stand-in for the AMS services (sign-in, events API, event source) that the Alarms API talks to, for running and testing without them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using System.Security.Cryptography;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.IdentityModel.JsonWebTokens;
using Microsoft.IdentityModel.Tokens;

namespace Ixdalin.Ams.StandIn
{
    /// <summary>
    /// The identity server's part: discovery document, JWKS and password grant for the users in the configuration.
    /// </summary>
    internal static class SignIn
    {
        private const int Lifetime = 3600;

        public static void MapSignIn(this WebApplication app)
        {
            var issuer = app.Configuration["Issuer"];
            if (string.IsNullOrEmpty(issuer))
            {
                issuer = app.Configuration["Urls"].Split(';')[0];
            }

            issuer = issuer.TrimEnd('/');
            var users = app.Configuration.GetSection("Users").Get<List<StandInUser>>() ?? new List<StandInUser>();

            var rsa = RSA.Create(2048);
            var key = new RsaSecurityKey(rsa) { KeyId = Guid.NewGuid().ToString("N") };
            var publicKey = rsa.ExportParameters(false);
            var credentials = new SigningCredentials(key, SecurityAlgorithms.RsaSha256);
            var tokenHandler = new JsonWebTokenHandler();

            // The discovery document has only issuer, jwks_uri, token_endpoint, the grant types
            // and the signing algorithms. OpenID Connect Discovery also requires
            // authorization_endpoint, response_types_supported and subject_types_supported, which
            // a full provider publishes and this stub leaves out.
            app.MapGet("/.well-known/openid-configuration", () => Results.Json(new
            {
                issuer,
                jwks_uri = issuer + "/.well-known/openid-configuration/jwks",
                token_endpoint = issuer + "/connect/token",
                grant_types_supported = new[] { "password" },
                id_token_signing_alg_values_supported = new[] { SecurityAlgorithms.RsaSha256 }
            }));

            app.MapGet("/.well-known/openid-configuration/jwks", () => Results.Json(new
            {
                keys = new[]
                {
                    new
                    {
                        kty = "RSA",
                        use = "sig",
                        alg = SecurityAlgorithms.RsaSha256,
                        kid = key.KeyId,
                        n = Base64UrlEncoder.Encode(publicKey.Modulus),
                        e = Base64UrlEncoder.Encode(publicKey.Exponent)
                    }
                }
            }));

            app.MapPost("/connect/token", async (HttpRequest request) =>
            {
                var form = await request.ReadFormAsync();
                if (form["grant_type"] != "password")
                {
                    return Results.BadRequest(new { error = "unsupported_grant_type" });
                }

                var user = users.FirstOrDefault(u => u.UserName == form["username"] && u.Password == form["password"]);
                if (user == null)
                {
                    return Results.BadRequest(new { error = "invalid_grant" });
                }

                var claims = new List<Claim> { new Claim("sub", user.UserName) };
                claims.AddRange(user.Claims.Select(c => new Claim(c.Type, c.Value)));
                var now = DateTime.UtcNow;
                var token = tokenHandler.CreateToken(new SecurityTokenDescriptor
                {
                    Issuer = issuer,
                    Subject = new ClaimsIdentity(claims),
                    IssuedAt = now,
                    NotBefore = now,
                    Expires = now.AddSeconds(Lifetime),
                    SigningCredentials = credentials
                });

                return Results.Ok(new { access_token = token, token_type = "Bearer", expires_in = Lifetime });
            });
        }

        private class StandInUser
        {
            public string UserName { get; set; }
            public string Password { get; set; }
            public List<StandInClaim> Claims { get; set; } = new List<StandInClaim>();
        }

        private class StandInClaim
        {
            public string Type { get; set; }
            public string Value { get; set; }
        }
    }
}
