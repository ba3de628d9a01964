using System.Linq;
using System.Security.Claims;
using System.Threading.Tasks;
using Ixdalin.Alarms.Api.Extensions;
using Microsoft.AspNetCore.Authorization;

namespace Ixdalin.Alarms.Api.Authorization
{
    /// <summary>
    /// Provides a requirement that makes sure that a user is authorized with a role to handle alarms.
    /// </summary>
    internal sealed class CanHandleAlarmsHandler : AuthorizationHandler<CanHandleAlarmsRequirement>
    {
        /// <summary>
        /// Make sure that the current user is authorized with a role to handle alarms.
        /// </summary>
        /// <param name="context">Context of authorization.</param>
        /// <param name="requirement">Requirement specific for this authorization handler.</param>
        /// <returns>Returns task that is complete after requirement is handled.</returns>
        protected override Task HandleRequirementAsync(AuthorizationHandlerContext context, CanHandleAlarmsRequirement requirement)
        {
            // A null requirement or context never calls Succeed, so the requirement stays unmet.
            if (requirement?.IsAuthorized(context?.User) == true)
            {
                context.Succeed(requirement);
            }

            return Task.CompletedTask;
        }
    }

    /// <summary>
    /// Provides a requirement to handle alarms if that is not prevented by an ACE
    /// </summary>
    internal class CanHandleAlarmsRequirement : IAuthorizationRequirement
    {
        internal bool IsAuthorized(ClaimsPrincipal claimsPrincipal)
        {
            // A single alarm category claim is enough. A null principal or one without claims is
            // rejected.
            return claimsPrincipal?.Claims?.Any(x => x.IsAlarmCategoryClaim()) == true;
        }
    }
}
