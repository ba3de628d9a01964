// Stand-in for the maker's Ixdalin.Ace hosting library: the API secret, derived from the environment and the API name.
using System;
using System.Security.Cryptography;
using System.Text;
using Ixdalin.Ace.Core.Authentication;
using Ixdalin.Ace.Hosting.Configuration;
using Microsoft.Extensions.Hosting;

namespace Ixdalin.Ace.Hosting.Authentication
{
    public class ApiSecretProvider : IApiSecretProvider
    {
        public ApiSecretProvider(IHostEnvironment environment, HttpServerConfiguration httpServerConfiguration, ApiOptions apiOptions)
        {
            if (environment == null)
            {
                throw new ArgumentNullException(nameof(environment));
            }

            if (httpServerConfiguration == null)
            {
                throw new ArgumentNullException(nameof(httpServerConfiguration));
            }

            if (apiOptions == null)
            {
                throw new ArgumentNullException(nameof(apiOptions));
            }

            ApiName = apiOptions.Name;
            var hash = SHA256.HashData(Encoding.UTF8.GetBytes($"{environment.EnvironmentName}:{apiOptions.Name}"));
            ApiSecret = Convert.ToHexString(hash);
        }

        public string ApiName { get; }

        public string ApiSecret { get; }
    }
}
