// Stand-in for the maker's Ixdalin.Ace hosting library: logs each request with its status and time.
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

namespace Ixdalin.Ace.Hosting.Middleware
{
    public class SerilogMiddleware
    {
        private const string MessageTemplate = "HTTP {RequestMethod} {RequestPath} responded {StatusCode} in {Elapsed:0.0000} ms";

        private readonly RequestDelegate _next;
        private readonly ILogger<SerilogMiddleware> _logger;

        public SerilogMiddleware(RequestDelegate next, ILogger<SerilogMiddleware> logger)
        {
            _next = next ?? throw new ArgumentNullException(nameof(next));
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        public async Task Invoke(HttpContext context)
        {
            var stopwatch = Stopwatch.StartNew();
            try
            {
                await _next(context);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, MessageTemplate, context.Request.Method, context.Request.Path.Value,
                    StatusCodes.Status500InternalServerError, stopwatch.Elapsed.TotalMilliseconds);
                throw;
            }

            var statusCode = context.Response.StatusCode;
            _logger.Log(statusCode >= StatusCodes.Status500InternalServerError ? LogLevel.Error : LogLevel.Information,
                MessageTemplate, context.Request.Method, context.Request.Path.Value, statusCode, stopwatch.Elapsed.TotalMilliseconds);
        }
    }
}
