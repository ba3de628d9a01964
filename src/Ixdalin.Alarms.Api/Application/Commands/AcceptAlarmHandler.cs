/*
 * Accepts an alarm on behalf of the current user. It loads the alarm by id and resolves the user.
 * It records the acceptance under that user's name, then writes the alarm back and commits the
 * unit of work. A missing alarm returns a NotFound failure and a missing user an Unauthorized
 * failure, both before anything is changed; otherwise the save result decides between success and
 * a failure carrying the save error's code and exception.
 */
namespace Ixdalin.Alarms.Api.Application.Commands
{
    using Ixdalin.Alarms.Api.Models;
    using Ixdalin.Alarms.Domain;
    using Ixdalin.Alarms.Domain.AggregatesModel.AlarmAggregate;
    using MediatR;
    using Microsoft.Extensions.Logging;
    using System;
    using System.Net;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// Handles an accept alarm command.
    /// </summary>
    public class AcceptAlarmHandler : IRequestHandler<AcceptAlarmCommand, ApiResponse>
    {
        private readonly ILogger<AcceptAlarmHandler> _logger;
        private readonly IAlarmRepository _alarmRepository;
        private readonly IUserService _userService;

        /// <summary>
        /// Initializes a new instance of the <see cref="AcceptAlarmHandler"/> class.
        /// </summary>
        /// <param name="logger">The logger.</param>
        /// <param name="alarmRepository">The alarm repository.</param>
        /// <param name="userService">The user service.</param>
        public AcceptAlarmHandler(ILogger<AcceptAlarmHandler> logger, IAlarmRepository alarmRepository, IUserService userService)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _alarmRepository = alarmRepository ?? throw new ArgumentNullException(nameof(alarmRepository));
            _userService = userService ?? throw new ArgumentNullException(nameof(userService));
        }

        /// <inheritdoc />
        public async Task<ApiResponse> Handle(AcceptAlarmCommand request, CancellationToken cancellationToken)
        {
            // The alarm is looked up before the user is checked, so an unknown alarm id reports
            // NotFound even when there is no user.
            var alarm = await _alarmRepository.GetAsync(request.AlarmId);
            if (alarm == null)
            {
                _logger.LogError("Cannot accept an alarm {alarmId}, it was not found", request.AlarmId);
                return ApiResponse.Failed(HttpStatusCode.NotFound);
            }

            var user = _userService.GetUser();
            if (user == null)
            {
                _logger.LogError("Cannot accept an alarm without a user.");
                return ApiResponse.Failed(HttpStatusCode.Unauthorized);
            }

            // The acceptance is applied in memory first; UpdateAsync then hands the changed alarm
            // and its RowVersion to the repository, but nothing is persisted until
            // SaveEntitiesAsync runs.
            alarm.AcceptAlarm(user.Username);
            await _alarmRepository.UpdateAsync(alarm, alarm.RowVersion);
            // Only this call receives the cancellation token, so cancellation can stop the commit
            // but not the earlier lookup.
            var result = await _alarmRepository.UnitOfWork.SaveEntitiesAsync(cancellationToken);

            return result.Successful ? ApiResponse.Success : ApiResponse.Failed(result.Error.Code, result.Error.Exception);
        }
    }
}
