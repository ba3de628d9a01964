/*
 * Adds checks for two custom host environment names; IsEnvironment compares the name without
 * regard to case.
 */
using Microsoft.Extensions.Hosting;

namespace Ixdalin.Alarms.Api.Extensions
{
    public static class HostingEnvironmentExtensions
    {
        public static bool IsComponentTesting(this IHostEnvironment env)
        {
            return env.IsEnvironment("ComponentTesting");
        }

        public static bool IsIntegrationTesting(this IHostEnvironment env)
        {
            return env.IsEnvironment("IntegrationTesting");
        }
    }
}
