/*
 * Closes one alarm on behalf of the current user and saves it. Handle loads the alarm and answers
 * 404 if it is missing. It then asks the user service for the current user and answers 401 if
 * there is none. Only after both checks pass does it close the alarm with the user's name and the
 * resolution, mark it updated with the row version that was read, and save the unit of work.
 */
using Ixdalin.Alarms.Api.Models;
using Ixdalin.Alarms.Domain;
using Ixdalin.Alarms.Domain.AggregatesModel.AlarmAggregate;
using MediatR;
using Microsoft.Extensions.Logging;
using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace Ixdalin.Alarms.Api.Application.Commands
{
    public class CloseAlarmHandler : IRequestHandler<CloseAlarmCommand, ApiResponse>
    {
        private readonly ILogger<CloseAlarmHandler> _logger;
        private readonly IAlarmRepository _alarmRepository;
        private readonly IUserService _userService;

        public CloseAlarmHandler(ILogger<CloseAlarmHandler> logger, IAlarmRepository alarmRepository, IUserService userService)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _alarmRepository = alarmRepository ?? throw new ArgumentNullException(nameof(alarmRepository));
            _userService = userService ?? throw new ArgumentNullException(nameof(userService));
        }

        public async Task<ApiResponse> Handle(CloseAlarmCommand request, CancellationToken cancellationToken)
        {
            var alarm = await _alarmRepository.GetAsync(request.AlarmId);
            if (alarm == null)
            {
                _logger.LogError("Cannot close an alarm {alarmId}, it was not found", request.AlarmId);
                return ApiResponse.Failed(HttpStatusCode.NotFound);
            }

            // The user is looked up after the alarm, so a missing alarm is reported as 404 even
            // when there is also no user.
            var user = _userService.GetUser();
            if (user == null)
            {
                _logger.LogError("Cannot close an alarm without a user.");
                return ApiResponse.Failed(HttpStatusCode.Unauthorized);
            }

            alarm.CloseAlarm(user.Username, request.Resolution);
            await _alarmRepository.UpdateAsync(alarm, alarm.RowVersion);
            var result = await _alarmRepository.UnitOfWork.SaveEntitiesAsync(cancellationToken);

            // A failed save is turned into a failed response with the save error's code and
            // exception.
            return result.Successful ? ApiResponse.Success : ApiResponse.Failed(result.Error.Code, result.Error.Exception);
        }
    }
}
