/*
 * Plain data holder for a user's name, workstation, alarm categories, division ids and claims
 * principal; both sequences default to empty arrays.
 */
using System;
using System.Collections.Generic;
using System.Security.Claims;

namespace Ixdalin.Alarms.Domain
{
    public class User
    {
        public string Username { get; set; }
        public string WorkstationName { get; set; }
        public IEnumerable<string> AlarmCategories { get; set; } = Array.Empty<string>();
        public IEnumerable<string> DivisionIds { get; set; } = Array.Empty<string>();
        public ClaimsPrincipal Principal { get; set; }
    }
}
