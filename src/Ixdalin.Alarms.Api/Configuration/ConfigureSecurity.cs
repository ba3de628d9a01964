/*
 * Sets up bearer token authentication against the given authority, plus the authorization policies
 * the alarm controllers name. The default policy requires an authenticated user on the Bearer
 * scheme. Two named policies demand a specific claim whose value is exactly "True". The
 * alarm-handling policy adds a CanHandleAlarmsRequirement, which the registered
 * CanHandleAlarmsHandler evaluates. A claims transformation is registered as transient.
 */
using Ixdalin.Alarms.Api.Authorization;
using Ixdalin.Ace.Authorization.Client;
using Ixdalin.Ace.Core.Authentication;
using IdentityServer4.AccessTokenValidation;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using System.Linq;

namespace Ixdalin.Alarms.Api.Configuration
{
	public static class ConfigureSecurity
	{
		public static IServiceCollection AddSecurityForAlarms(this IServiceCollection services, string authority, IApiSecretProvider apiSecretProvider)
		{
			services.AddAuthentication("Bearer")
				.AddIdentityServerAuthentication(options =>
				{
					options.Authority = authority;
				});

			services.AddSingleton<IAuthorizationHandler, CanHandleAlarmsHandler>();

			services.AddAuthorization(options =>
			{
				// Read before DefaultPolicy is replaced, so the two claim policies carry whatever
				// schemes the framework's previous default policy listed, not "Bearer".
				var schemes = options.DefaultPolicy.AuthenticationSchemes.ToArray();

				options.DefaultPolicy = new AuthorizationPolicyBuilder("Bearer")
					.RequireAuthenticatedUser()
					.Build();

				options.AddPolicy(AlarmsApiPolicies.ConfigAlarmCategories, policy =>
				{
					policy
						.RequireAuthenticatedUser()
						.RequireClaim("http://boschsecurity.com/claims/configalarms", "True")
						.AddAuthenticationSchemes(schemes);
				});

				options.AddPolicy(AlarmsApiPolicies.ViewAlarmsChangeLog, policy =>
				{
					policy
						.RequireAuthenticatedUser()
						.RequireClaim("http://boschsecurity.com/claims/viewalarmschangelog", "True")
						.AddAuthenticationSchemes(schemes);
				});

				// Unlike the claim policies, this one names the "Bearer" scheme explicitly.
				options.AddPolicy(AlarmsApiPolicies.CanHandleAlarms, new AuthorizationPolicyBuilder("Bearer")
					.RequireAuthenticatedUser()
					.AddRequirements(new CanHandleAlarmsRequirement())
					.Build());
			});

			services.AddTransient<IClaimsTransformation, ClaimsTransformation>();
			return services;
		}
	}
}
