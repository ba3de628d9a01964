/*
 * Turns the caller of the current request into a User built from the HTTP context's claims
 * principal, and also builds a UserContext for message payloads. Without an HTTP context, a fixed
 * system user whose workstation is this machine's name is returned. With a context but no
 * principal or no subject id, a warning is logged and null is returned. Division ids and alarm
 * categories come from the principal's claims, and the workstation is the reverse-DNS name of the
 * remote address, falling back to the address text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Security.Claims;
using Ixdalin.Alarms.Api.Authorization;
using Ixdalin.Alarms.Api.Extensions;
using Ixdalin.Alarms.Domain;
using Ixdalin.MessageBroker.Contracts.Payloads;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

namespace Ixdalin.Alarms.Api.Application.Services.Sessions
{
    public class UserService : IUserService
    {
        /// <summary>
        /// Claim type whose values carry a division; GetUserDivisions and GetUserDivisionIds split
        /// each value at commas.
        /// </summary>
        private const string ClaimType = "http://boschsecurity.com/claims/granteddivision";

        private readonly ILogger<UserService> _logger;
        private readonly User _systemUser;
        private readonly IHttpContextAccessor _contextAccessor;

        public UserService(ILogger<UserService> logger, IHttpContextAccessor contextAccessor)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _contextAccessor = contextAccessor ?? throw new ArgumentNullException(nameof(contextAccessor));
            // Created once per instance and returned whenever no HTTP context exists, so calls
            // outside a request share the same object.
            _systemUser = new User
            {
                Username = "@system@",
                WorkstationName = Environment.MachineName
            };
        }

        public User GetUser()
        {
            if (_contextAccessor.HttpContext is null)
            {
                return _systemUser;
            }

            var principal = _contextAccessor.HttpContext?.User;
            if (principal is null)
            {
                _logger.LogWarning("Failed to resolve user in the current scope.");
                return null;
            }

            var subject = principal.GetSubjectId();
            if (string.IsNullOrEmpty(subject))
            {
                _logger.LogWarning("Failed to resolve username in the current scope.");
                return null;
            }

            string workstationName = null;
            if (_contextAccessor.HttpContext.Connection?.RemoteIpAddress is { })
            {
                var ipAddress = _contextAccessor.HttpContext.Connection?.RemoteIpAddress.ToString();

                // A failed lookup yields null, and the IP text is used instead; a DNS lookup is
                // made on each call that has a remote address.
                workstationName = GetHostName(ipAddress) ?? ipAddress;
            }

            var divisions = GetUserDivisionIds(principal);
            var alarmCategories = GetAlarmCategories(principal);

            return new User
            {
                Username = subject,
                WorkstationName = workstationName,
                AlarmCategories = alarmCategories.ToArray(),
                DivisionIds = divisions.ToArray(),
                Principal = principal
            };
        }

        public UserContext UserContext
        {
            get
            {
                var principal = _contextAccessor?.HttpContext?.User;
                if (principal is null)
                {
                    return null;
                }

                // GetUser can still return null, for example when the subject id is missing, so
                // the username and workstation passed on can be null.
                var user = GetUser();
                var divisions = GetUserDivisions(principal);
                var claims = principal.Claims.Select(x => new Ixdalin.MessageBroker.Contracts.Payloads.Claim(x.Type, x.Value)).ToList();
                return new UserContext(user?.Username, user?.WorkstationName, claims, divisions);
            }
        }

        private string GetHostName(string ipAddress)
        {
            if (string.IsNullOrEmpty(ipAddress))
            {
                return null;
            }
            try
            {
                // Dns.GetHostEntry given an IP string performs a reverse lookup; only
                // SocketException is caught and turned into a logged null, while other exceptions
                // propagate.
                var dnsEntry = Dns.GetHostEntry(ipAddress);
                return dnsEntry.HostName;
            }
            catch (System.Net.Sockets.SocketException e)
            {
                _logger.LogWarning(e, "Failed to resolve hostname for {ipAddress}", ipAddress);
                return null;
            }

        }

        // Helper methods
        private static IDictionary<string, string> GetUserDivisions(ClaimsPrincipal principal)
        {
            var divisionClaims = principal.Claims.Where(e => e.Type == ClaimType).ToList();
            if (divisionClaims.Count == 0)
            {
                return new Dictionary<string, string>();
            }

            // Each claim value is split at commas, and its first two parts become id and name; for
            // example, d1,North adds d1 -> North. ToDictionary throws if two claims share the same
            // id.
            return divisionClaims.Select(e => e.Value.Split(','))
                .ToDictionary(x => x[0], y => y[1]);
        }

        private static List<string> GetUserDivisionIds(ClaimsPrincipal principal)
        {
            var divisionClaims = principal.Claims.Where(e => e.Type == ClaimType).ToList();
            if (divisionClaims.Count == 0)
            {
                return new List<string>();
            }

            // Only the part before the first comma is kept, so d1,North gives d1, and a value
            // without a comma is kept whole.
            return divisionClaims.Select(e => e.Value.Split(',')[0])
                .ToList();
        }

        private static List<string> GetAlarmCategories(ClaimsPrincipal principal)
        {
            // Keeps claims whose GetAlarmCategoryString result equals one of the four
            // AlarmCategories constants; those strings are later turned into category Ids by
            // AlarmService.
            var alarmClaims = principal.Claims.Where(claim =>
                    claim.GetAlarmCategoryString() == AlarmCategories.AlarmCategoryThreatString
                    || claim.GetAlarmCategoryString() == AlarmCategories.AlarmCategoryCriticalString
                    || claim.GetAlarmCategoryString() == AlarmCategories.AlarmCategoryWarningString
                    || claim.GetAlarmCategoryString() == AlarmCategories.AlarmCategoryMaintenanceString)
                .ToList();
            return alarmClaims.Select(c => c.GetAlarmCategoryString()).ToList();
        }
    }
}
