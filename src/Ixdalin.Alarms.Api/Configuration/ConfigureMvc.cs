/*
 * Registers controllers and sets both Newtonsoft.Json and System.Text.Json to write indented
 * output with enums as strings, then adds the HTTP context accessor.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using System.Text.Json.Serialization;
using Newtonsoft.Json;

namespace Ixdalin.Alarms.Api.Configuration
{
	public static class ConfigureMvc
	{
		public static IServiceCollection AddMvcForAlarms(this IServiceCollection services)
		{
			services.AddControllers()
				.SetCompatibilityVersion(CompatibilityVersion.Version_3_0)
				.ConfigureApiBehaviorOptions(options =>
				{
					// With this set, 4xx results from controllers are not turned into
					// ProblemDetails bodies.
					options.SuppressMapClientErrors = true;
				})
				.AddNewtonsoftJson(options =>
				{
					options.SerializerSettings.Formatting = Formatting.Indented;
					options.SerializerSettings.Converters.Add(new Newtonsoft.Json.Converters.StringEnumConverter());
				})
				.AddJsonOptions(options =>
				{
					options.JsonSerializerOptions.WriteIndented = true;
					options.JsonSerializerOptions.Converters.Add(new JsonStringEnumConverter());
				});
			
			services.AddHttpContextAccessor();
			
			return services;
		}
	}
}
