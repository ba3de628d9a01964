/*
 * Reads the first client_id or sub claim of a principal. A null principal, a missing claim and an
 * empty value all give null, so callers need only test for null.
 */
using System.Security.Claims;

namespace Ixdalin.Alarms.Api.Extensions
{
    public static class ClaimsPrincipalExtensions
    {
        public static string GetClientId(this ClaimsPrincipal principal)
        {
            return principal?.FindFirst("client_id")?.Value is string clientId && !string.IsNullOrEmpty(clientId) ? clientId : null;
        }

        public static string GetSubjectId(this ClaimsPrincipal principal)
        {
            return principal?.FindFirst("sub")?.Value is string subjectId && !string.IsNullOrEmpty(subjectId) ? subjectId : null;
        }
    }
}
