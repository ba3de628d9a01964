/*
 * Creates an alarm rule from the request and returns it on success. Handle maps the contract
 * category, priority and triggers to domain types and builds the rule, whose constructor gives it
 * a new id and raises AlarmRuleAdded. It then adds the rule and saves the unit of work. On success
 * the rule itself is the payload; on failure the save error is logged and copied into an ApiError.
 */
using AutoMapper;
using Ixdalin.Alarms.Api.Models;
using Ixdalin.Alarms.Domain.AggregatesModel.AlarmAggregate;
using Ixdalin.Alarms.Domain.AggregatesModel.AlarmRuleAggregate;
using MediatR;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Ixdalin.Alarms.Api.Application.Commands
{
    public class CreateAlarmRuleHandler : IRequestHandler<CreateAlarmRuleCommand, ApiResponse<AlarmRule>>
    {
        private readonly ILogger<CreateAlarmRuleHandler> _logger;
        private readonly IAlarmRuleRepository _ruleRepository;
        private readonly IMapper _mapper;

        public CreateAlarmRuleHandler(ILogger<CreateAlarmRuleHandler> logger, IAlarmRuleRepository ruleRepository, IMapper mapper)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _ruleRepository = ruleRepository ?? throw new ArgumentNullException(nameof(ruleRepository));
            _mapper = mapper ?? throw new ArgumentNullException(nameof(mapper));
        }

        public async Task<ApiResponse<AlarmRule>> Handle(CreateAlarmRuleCommand request, CancellationToken cancellationToken)
        {
            // The AlarmRule constructor throws ArgumentNullException if the mapped category or
            // priority is null.
            var rule = new AlarmRule(request.Name, request.Description, request.Instructions,
                _mapper.Map<AlarmCategory>(request.AlarmCategory), request.Tags,
                _mapper.Map<AlarmPriority>(request.DefaultPriority),
                _mapper.Map<IEnumerable<AlarmEventTrigger>>(request.EventTriggers));

            await _ruleRepository.AddAsync(rule);
            var result = await _ruleRepository.UnitOfWork.SaveEntitiesAsync(cancellationToken);
            if (result.Successful)
            {
                return new ApiResponse<AlarmRule> { Successful = true, Payload = rule };
            }

            _logger.LogError(result.Error.Exception, "Cannot create the alarm rule {alarmRuleName}", request.Name);
            // The error message falls back to "Unknown error" when the save error has no
            // exception.
            return new ApiResponse<AlarmRule>
            {
                Successful = false,
                Error = new ApiError
                {
                    Code = result.Error.Code,
                    Exception = result.Error.Exception,
                    Message = result.Error.Exception?.Message ?? "Unknown error"
                }
            };
        }
    }
}
