// Stand-in for the maker's Ixdalin.Ace hosting library: refuses requests for hosts the configured endpoints don't serve.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Ixdalin.Ace.Hosting.Configuration;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

namespace Ixdalin.Ace.Hosting.Middleware
{
    public class HostFilteringMiddleware
    {
        private static readonly string[] LoopbackHosts = { "localhost", "127.0.0.1", "[::1]" };
        private static readonly string[] AnyHosts = { "*", "+", "0.0.0.0", "[::]" };

        private readonly RequestDelegate _next;
        private readonly ILogger<HostFilteringMiddleware> _logger;
        private readonly HashSet<string> _allowedHosts = new HashSet<string>(LoopbackHosts, StringComparer.OrdinalIgnoreCase);
        private readonly bool _allowAnyHost;

        public HostFilteringMiddleware(RequestDelegate next, HttpServerConfiguration httpServerConfiguration, ILogger<HostFilteringMiddleware> logger)
        {
            _next = next ?? throw new ArgumentNullException(nameof(next));
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            if (httpServerConfiguration == null)
            {
                throw new ArgumentNullException(nameof(httpServerConfiguration));
            }

            foreach (var endpoint in httpServerConfiguration.Endpoints.Values)
            {
                // An endpoint without a host listens on every address.
                _allowedHosts.Add(string.IsNullOrEmpty(endpoint.Host) ? "*" : new HostString(endpoint.Host).Host);
            }

            _allowAnyHost = _allowedHosts.Overlaps(AnyHosts);
        }

        public Task Invoke(HttpContext context)
        {
            var host = context.Request.Host.Host;
            if (_allowAnyHost || (host != null && _allowedHosts.Contains(host)))
            {
                return _next(context);
            }

            _logger.LogWarning("Refused a request for host {Host}", host);
            context.Response.StatusCode = StatusCodes.Status400BadRequest;
            return Task.CompletedTask;
        }
    }
}
