/*
 * Registers SignalR services and maps AlarmCoreHub at /alarmstream. UseSignalRForAlarms calls
 * UseEndpoints, so it must come after routing is added to the pipeline.
 */
using Ixdalin.Alarms.Api.Hubs;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;

namespace Ixdalin.Alarms.Api.Configuration
{
	public static class ConfigureSignalR
	{
		public static IServiceCollection AddSignalRForAlarms(this IServiceCollection services)
		{
			services.AddSignalR();
			return services;
		}

		public static IApplicationBuilder UseSignalRForAlarms(this IApplicationBuilder app)
		{
			app.UseEndpoints(endpoints =>
			{
				endpoints.MapHub<AlarmCoreHub>("/alarmstream");
			});
			return app;
		}
	}
}
