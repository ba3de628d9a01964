// Stand-in for the maker's Ixdalin.Ace hosting library: the "HttpServer" configuration section.
using System;
using System.Collections.Generic;

namespace Ixdalin.Ace.Hosting.Configuration
{
    public class HttpServerConfiguration
    {
        public Dictionary<string, EndpointConfiguration> Endpoints { get; set; } = new Dictionary<string, EndpointConfiguration>();

        /// <summary>Throws when the host cannot serve this configuration.</summary>
        /// <param name="requireCertificate">Whether every https endpoint must name a certificate.</param>
        public void ValidateConfiguration(bool requireCertificate)
        {
            if (Endpoints == null || Endpoints.Count == 0)
            {
                throw new InvalidOperationException("HttpServer:Endpoints configures no endpoint.");
            }

            foreach (var pair in Endpoints)
            {
                if (requireCertificate && pair.Value.Scheme == "https" && string.IsNullOrEmpty(pair.Value.Certificate?.FilePath))
                {
                    throw new InvalidOperationException($"The https endpoint '{pair.Key}' has no certificate.");
                }
            }
        }
    }
}
