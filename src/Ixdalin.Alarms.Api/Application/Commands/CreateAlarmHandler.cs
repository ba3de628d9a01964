/*
 * Creates an alarm under an existing alarm rule and saves it. Handle loads the rule and, if it is
 * missing, answers 404 with an AlarmDomainException. The alarm's category comes from the loaded
 * rule, while the details and priority are mapped from contract types to domain types. The new
 * alarm is added to the repository and the unit of work is saved, and a failed save becomes a
 * failed response.
 */
using AutoMapper;
using Ixdalin.Alarms.Api.Models;
using Ixdalin.Alarms.Domain.AggregatesModel.AlarmAggregate;
using Ixdalin.Alarms.Domain.AggregatesModel.AlarmRuleAggregate;
using Ixdalin.Alarms.Domain.Exceptions;
using MediatR;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace Ixdalin.Alarms.Api.Application.Commands
{
    public class CreateAlarmHandler : IRequestHandler<CreateAlarmCommand, ApiResponse>
    {
        private readonly ILogger<CreateAlarmHandler> _logger;
        private readonly IAlarmRepository _alarmRepository;
        private readonly IAlarmRuleRepository _ruleRepository;
        private readonly IMapper _mapper;

        public CreateAlarmHandler(ILogger<CreateAlarmHandler> logger, IAlarmRepository alarmRepository, IAlarmRuleRepository ruleRepository, IMapper mapper)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _alarmRepository = alarmRepository ?? throw new ArgumentNullException(nameof(alarmRepository));
            _ruleRepository = ruleRepository ?? throw new ArgumentNullException(nameof(ruleRepository));
            _mapper = mapper ?? throw new ArgumentNullException(nameof(mapper));
        }

        public async Task<ApiResponse> Handle(CreateAlarmCommand request, CancellationToken cancellationToken)
        {
            var rule = await _ruleRepository.GetAsync(request.AlarmRuleId);
            if (rule == null)
            {
                _logger.LogError("Cannot create an alarm, its rule {alarmRuleId} was not found", request.AlarmRuleId);
                // Unlike a plain 404, this failure carries an exception whose message names the
                // missing rule id.
                return ApiResponse.Failed((int)HttpStatusCode.NotFound, new AlarmDomainException($"Alarm rule {request.AlarmRuleId} was not found"));
            }

            // Only the category is taken from the rule, so the alarm always has its rule's
            // category. The priority is the one in the request, not the rule's default.
            var alarm = new Alarm(request.AlarmRuleId, rule.Category, request.Name, request.Description, request.Instructions, request.Notes,
                request.SourceId, request.DivisionId, _mapper.Map<IEnumerable<AlarmDetail>>(request.AlarmDetails),
                _mapper.Map<AlarmPriority>(request.AlarmPriority), request.CreatedBy);

            await _alarmRepository.AddAsync(alarm);
            var result = await _alarmRepository.UnitOfWork.SaveEntitiesAsync(cancellationToken);
            return result.Successful ? ApiResponse.Success : ApiResponse.Failed(result.Error.Code, result.Error.Exception);
        }
    }
}
