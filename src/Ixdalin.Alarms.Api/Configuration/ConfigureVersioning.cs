/*
 * Registers API versioning for the alarms service: the version is read from the media type or the
 * query string, falls back to the lowest implemented one, and explorer groups are named by
 * version.
 */
using Microsoft.AspNetCore.Mvc.ApiExplorer;
using Microsoft.AspNetCore.Mvc.Versioning;
using Microsoft.Extensions.DependencyInjection;
using System.Collections.Generic;

namespace Ixdalin.Alarms.Api.Configuration
{
    public static class ConfigureVersioning
    {
        public static void AddVersioningForAlarms(this IServiceCollection services)
        {
            //Adds services required for all API versioning features.
            services.AddApiVersioning(options =>
            {
                options.ReportApiVersions = true;
                // Either reader can supply the version, so clients may send it in the media type
                // or in the query string.
                options.ApiVersionReader = ApiVersionReader.Combine(new List<IApiVersionReader>
                {
                    new MediaTypeApiVersionReader(),
                    new QueryStringApiVersionReader()
                });
                options.AssumeDefaultVersionWhenUnspecified = true;
                // A request with no version goes to the lowest version the controller implements,
                // not to one fixed default.
                options.ApiVersionSelector = new LowestImplementedApiVersionSelector(options);
            });

            // Format the version as "'v'major[.minor][-status]" i.e. v1
            services.AddVersionedApiExplorer(options => { options.GroupNameFormat = "'v'VVV"; });
        }
    }
}
