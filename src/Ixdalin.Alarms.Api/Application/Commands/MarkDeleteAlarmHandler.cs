/*
 * Marks alarms as deleted for the current user, either a given list of alarm ids or, in bulk,
 * every alarm older than a date. Handle checks the user and then chooses a path. The id path marks
 * the alarms and saves them in one unit of work. The date path hands the work to a repository bulk
 * call and publishes BulkAlarmResolved when anything changed. A process-wide semaphore lets only
 * one date-based deletion run at a time; Handle takes it and DeleteByDateTime releases it.
 */
using Ixdalin.Alarms.Api.Models;
using Ixdalin.Alarms.Domain;
using Ixdalin.Alarms.Domain.AggregatesModel.AlarmAggregate;
using Ixdalin.Alarms.Domain.Events;
using MediatR;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Ixdalin.Alarms.Api.Application.Commands
{
    public class MarkDeleteAlarmHandler : IRequestHandler<MarkDeleteAlarmCommand, ApiResponse>
    {
        /// <summary>
        /// Static, so every handler instance shares it; a CurrentCount of 0 means a date-based
        /// deletion holds it.
        /// </summary>
        private static readonly SemaphoreSlim Lock = new SemaphoreSlim(1, 1);
        private readonly ILogger<MarkDeleteAlarmHandler> _logger;
        private readonly IAlarmRepository _alarmRepository;
        private readonly IUserService _userService;
        private readonly IMediator _mediator;

        public MarkDeleteAlarmHandler(ILogger<MarkDeleteAlarmHandler> logger,
            IAlarmRepository alarmRepository,
            IUserService userService,
            IMediator mediator)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _alarmRepository = alarmRepository ?? throw new ArgumentNullException(nameof(alarmRepository));
            _userService = userService ?? throw new ArgumentNullException(nameof(userService));
            _mediator = mediator ?? throw new ArgumentNullException(nameof(mediator));
        }

        public async Task<ApiResponse> Handle(MarkDeleteAlarmCommand request, CancellationToken cancellationToken)
        {
            var user = _userService.GetUser();

            if (user == null)
            {
                _logger.LogError("Cannot accept an alarm without a valid user.");
                return ApiResponse.Failed(System.Net.HttpStatusCode.Unauthorized);
            }

            // Ids take precedence, so a request with both ids and a date only deletes by id.
            if (request.AlarmIds != null && request.AlarmIds.Any())
            {
                _logger.LogTrace("MarkDelete of dedicated alarms");
                return await DeleteByAlarmIds(request, user, cancellationToken);
            }

            if (request.DeleteOlderThan.HasValue)
            {
                _logger.LogTrace("MarkDelete of alarms older than specified date (lock={0})", Lock.CurrentCount == 0);
                // Wait(0) never blocks: if another date deletion holds the semaphore, the request
                // fails at once with 409 Conflict. On success ownership passes to
                // DeleteByDateTime, whose finally releases it.
                return !Lock.Wait(0) ? ApiResponse.Failed(System.Net.HttpStatusCode.Conflict) : await DeleteByDateTime(user, request.DeleteOlderThan.Value, request.Resolution, cancellationToken);
            }
            // Neither ids nor a date were given, so the answer is 400 Bad Request.
            return ApiResponse.Failed(System.Net.HttpStatusCode.BadRequest);
        }

        private async Task<ApiResponse> DeleteByDateTime(User user, DateTimeOffset olderThan, string resolution, CancellationToken cancellationToken)
        {
            try
            {
                _logger.LogInformation("Starting mark deletion for alarms older than date: {0}", olderThan);
                var affectedAlarms = await _alarmRepository.MarkDeleteAlarmsAsync(olderThan, user, resolution);
                _logger.LogInformation("Mark deleting {0} alarms older than date: {1}", affectedAlarms, olderThan);
                // The event is published only when the bulk call reports at least one affected
                // alarm.
                if (affectedAlarms > 0)
                {
                    await _mediator.Publish(new BulkAlarmResolved(olderThan), cancellationToken);
                }
            }
            catch (Exception ex)
            {
                // A failure in the bulk call or in publishing is logged and returned as 500 with
                // the exception attached.
                _logger.LogError(ex, "Mark deleting failed");
                return ApiResponse.Failed((int)System.Net.HttpStatusCode.InternalServerError, ex);
            }
            finally
            {
                Lock.Release();
            }

            return ApiResponse.Success;
        }

        private async Task<ApiResponse> DeleteByAlarmIds(MarkDeleteAlarmCommand request, User user, CancellationToken cancellationToken)
        {
            var alarms = await _alarmRepository.GetAll()
                .Where(e => request.AlarmIds.Contains(e.Id))
                .ToListAsync(cancellationToken);

            // All or nothing: if any requested id has no alarm, none are marked. Duplicate ids
            // also make the counts differ. For example, [A, A] loads one alarm, so 404 is returned
            // with an empty missing list.
            if (alarms.Count != request.AlarmIds.Count)
            {
                var missingIds = string.Join(",", request.AlarmIds.Except(alarms.Select(e => e.Id)));
                _logger.LogError("Cannot mark some alarms as deleted, it was not found: {missingIds}", missingIds);
                return ApiResponse.Failed(System.Net.HttpStatusCode.NotFound);
            }
            foreach (var alarm in alarms)
            {
                alarm.MarkDeleteAlarm(user.Username, request.Resolution);
                await _alarmRepository.UpdateAsync(alarm, alarm.RowVersion);
            }

            // One save commits every marked alarm; on failure its error code and exception become
            // the response.
            var result = await _alarmRepository.UnitOfWork.SaveEntitiesAsync(cancellationToken);
            return result.Successful ? ApiResponse.Success : ApiResponse.Failed(result.Error.Code, result.Error.Exception);
        }
    }
}
