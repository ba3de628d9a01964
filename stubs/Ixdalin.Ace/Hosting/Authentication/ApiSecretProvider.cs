// Stand-in for the maker's Ixdalin.Ace hosting library: the API secret provider that the host registers (nothing reads a member).
using System;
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
        }
    }
}
