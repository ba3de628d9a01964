/*
 * Returns each in-progress active alarm owned by the calling user to the new status. Handle
 * checks, in order, the request, its username, the current user and that the two usernames match.
 * It answers 400 or 401 on the first failure. It then changes each matching alarm, registers it
 * with its row version and commits them all with one save.
 */
using Ixdalin.Alarms.Api.Models;
using Ixdalin.Alarms.Domain;
using Ixdalin.Alarms.Domain.AggregatesModel.AlarmAggregate;
using Ixdalin.Alarms.Domain.Models;
using MediatR;
using Microsoft.Extensions.Logging;
using System;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace Ixdalin.Alarms.Api.Application.Commands
{
    public class ResetAlarmHandler : IRequestHandler<ResetAlarmCommand, ApiResponse>
    {
        private readonly ILogger<ResetAlarmHandler> _logger;
        private readonly IAlarmRepository _alarmRepository;
        private readonly IUserService _userService;

        public ResetAlarmHandler(ILogger<ResetAlarmHandler> logger, IAlarmRepository alarmRepository, IUserService userService)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _alarmRepository = alarmRepository ?? throw new ArgumentNullException(nameof(alarmRepository));
            _userService = userService ?? throw new ArgumentNullException(nameof(userService));
        }

        public async Task<ApiResponse> Handle(ResetAlarmCommand request, CancellationToken cancellationToken)
        {
            if (request == null)
            {
                _logger.LogError($"{nameof(request)} can't be null");
                return ApiResponse.Failed(HttpStatusCode.BadRequest);
            }

            // An empty or blank username is reported as 401, not 400.
            if (string.IsNullOrWhiteSpace(request.Username))
            {
                _logger.LogError($"{nameof(request.Username)} is null/empty");
                return ApiResponse.Failed(HttpStatusCode.Unauthorized);
            }

            var user = _userService.GetUser();

            if (user == null)
            {
                _logger.LogError("Cannot reset alarm without a valid user.");
                return ApiResponse.Failed(HttpStatusCode.Unauthorized);
            }

            // The match is case-insensitive and ordinal, so "Alice" and "alice" pass. The owner
            // filter below uses the request's spelling, not the user's.
            if (!string.Equals(user.Username, request.Username, StringComparison.OrdinalIgnoreCase))
            {
                _logger.LogError("Cannot reset alarm of a different user user.");
                return ApiResponse.Failed(HttpStatusCode.Unauthorized);
            }

            var alarms = _alarmRepository.AllActiveAlarms.Where(a => a.AlarmStatus == AlarmStatus.InProgress).Where(a => a.Owner == request.Username).ToList();

            // Nothing to reset counts as success, and no save is attempted.
            if (alarms.Count == 0)
            {
                _logger.LogDebug($"No alarms found with '{AlarmStatus.InProgress}' status");
                return ApiResponse.Success;
            }

            foreach (var alarm in alarms)
            {
                alarm.ChangeAlarmStatusToNew(request.Username);
                await _alarmRepository.UpdateAsync(alarm, alarm.RowVersion);
            }

            // One save commits all status changes; on failure its error code and exception are
            // returned.
            var result = await _alarmRepository.UnitOfWork.SaveEntitiesAsync(cancellationToken);
            return result.Successful ? ApiResponse.Success : ApiResponse.Failed(result.Error.Code, result.Error.Exception);
        }
    }
}
