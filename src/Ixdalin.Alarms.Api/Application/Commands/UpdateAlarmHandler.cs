/*
 * Applies an UpdateAlarmCommand to a stored alarm. It loads the alarm and checks the current user.
 * It then converts the contract priority and status to the domain types with AutoMapper, calls the
 * alarm's UpdateAlarm with the user's name and commits with one save.
 */
using AutoMapper;
using Ixdalin.Alarms.Api.Models;
using Ixdalin.Alarms.Domain;
using Ixdalin.Alarms.Domain.AggregatesModel.AlarmAggregate;
using Ixdalin.Alarms.Domain.AggregatesModel.AlarmRuleAggregate;
using MediatR;
using Microsoft.Extensions.Logging;
using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace Ixdalin.Alarms.Api.Application.Commands
{
    public class UpdateAlarmHandler : IRequestHandler<UpdateAlarmCommand, ApiResponse>
    {
        private readonly ILogger<UpdateAlarmHandler> _logger;
        private readonly IAlarmRepository _alarmRepository;
        private readonly IUserService _userService;
        private readonly IMapper _mapper;

        public UpdateAlarmHandler(ILogger<UpdateAlarmHandler> logger, IAlarmRepository alarmRepository, IUserService userService, IMapper mapper)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _alarmRepository = alarmRepository ?? throw new ArgumentNullException(nameof(alarmRepository));
            _userService = userService ?? throw new ArgumentNullException(nameof(userService));
            _mapper = mapper ?? throw new ArgumentNullException(nameof(mapper));
        }

        public async Task<ApiResponse> Handle(UpdateAlarmCommand request, CancellationToken cancellationToken)
        {
            var alarmToUpdate = await _alarmRepository.GetAsync(request.AlarmId);

            // The alarm is looked up before the user, so a missing alarm answers 404 even when no
            // user is present.
            if (alarmToUpdate == null)
            {
                _logger.LogError("Cannot update an alarm {alarmId}, it was not found", request.AlarmId);
                return ApiResponse.Failed(HttpStatusCode.NotFound);
            }

            var user = _userService.GetUser();

            if (user == null)
            {
                _logger.LogError("Cannot update an alarm without a user.");
                return ApiResponse.Failed(HttpStatusCode.Unauthorized);
            }
            // Text fields go through as sent, nulls included. The username recorded is the current
            // user's, not one taken from the request.
            alarmToUpdate.UpdateAlarm(request.Name, request.Description, request.Instructions,
                request.Notes, _mapper.Map<AlarmPriority>(request.AlarmPriority),
                _mapper.Map<AlarmStatus>(request.AlarmStatus), request.Resolution, user.Username);

            // Registers the change together with the row version read when the alarm was loaded.
            await _alarmRepository.UpdateAsync(alarmToUpdate, alarmToUpdate.RowVersion);

            var result = await _alarmRepository.UnitOfWork.SaveEntitiesAsync(cancellationToken);
            // A failed save returns its error code and exception instead of throwing.
            return result.Successful ? ApiResponse.Success : ApiResponse.Failed(result.Error.Code, result.Error.Exception);
        }
    }
}
