/*
 * Recognises claims that carry alarm categories. GetAlarmCategoryString takes the claim type's
 * last '/'-separated segment and returns it only if it equals one of the four AlarmCategories
 * strings. IsAlarmCategoryClaim matches the full type against four fixed URIs, then requires the
 * value to parse as true.
 */
using System;
using System.Security.Claims;
using Ixdalin.Alarms.Api.Authorization;

namespace Ixdalin.Alarms.Api.Extensions
{
    public static class ClaimExtensions
    {
        public static string GetAlarmCategoryString(this Claim claim)
        {
            // Index ^1 takes the segment after the last '/'; for example "a/b/c" gives "c". A type
            // with no '/' is returned whole. A null claim yields null, which falls to the default
            // arm.
            var claimType = claim?.Type.Split('/')[^1];

            // String patterns compare ordinally, so a segment that differs only in case maps to
            // null.
            return claimType switch 
            {
                AlarmCategories.AlarmCategoryMaintenanceString => claimType,
                AlarmCategories.AlarmCategoryWarningString => claimType,
                AlarmCategories.AlarmCategoryCriticalString => claimType,
                AlarmCategories.AlarmCategoryThreatString => claimType,
                _ => null
            };
        }

        public static bool IsAlarmCategoryClaim(this Claim claim)
        {
            if (claim == null)
            {
                return false;
            }

            var claimValue = claim.Value;

            // The full type must match exactly and with the same case. Any other claim is false
            // whatever its value.
            switch (claim.Type)
            {
                case "http://boschsecurity.com/claims/alarmcategorycritical":
                case "http://boschsecurity.com/claims/alarmcategorymaintenance":
                case "http://boschsecurity.com/claims/alarmcategorythreat":
                case "http://boschsecurity.com/claims/alarmcategorywarning":
                    return ToBool(claimValue);
                default:
                    return false;
            }
        }

        /// <summary>
        /// bool.Parse accepts "true" or "false" in any case, with surrounding whitespace allowed.
        /// Values such as "1" or "yes" throw, and the catch turns them into false.
        /// </summary>
        private static bool ToBool(string claimValue)
        {
            if (string.IsNullOrEmpty(claimValue))
            {
                return false;
            }

            try
            {
                return bool.Parse(claimValue);
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
