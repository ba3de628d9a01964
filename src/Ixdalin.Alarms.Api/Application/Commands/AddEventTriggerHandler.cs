/*
 * Adds event triggers to an existing alarm rule and saves it, answering with an API response.
 * Handle loads the rule by the request's AlarmRuled id and answers 404 if it is not there. It
 * answers 422 as soon as any requested trigger has the same EventTypeId and EventDomainId as a
 * trigger already on the rule, so nothing is added when there is a conflict. Otherwise the
 * triggers are mapped to domain triggers, appended through the rule, marked updated with the row
 * version that was read, and the unit of work is saved.
 */
using AutoMapper;
using Ixdalin.Alarms.Api.Models;
using Ixdalin.Alarms.Domain.AggregatesModel.AlarmRuleAggregate;
using MediatR;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace Ixdalin.Alarms.Api.Application.Commands
{
    public class AddEventTriggerHandler : IRequestHandler<AddEventTriggerCommand, ApiResponse>
    {
        private readonly ILogger<AddEventTriggerHandler> _logger;
        private readonly IAlarmRuleRepository _ruleRepository;
        private readonly IMapper _mapper;

        public AddEventTriggerHandler(
            ILogger<AddEventTriggerHandler> logger,
            IAlarmRuleRepository ruleRepository,
            IMapper mapper)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _ruleRepository = ruleRepository ?? throw new ArgumentNullException(nameof(ruleRepository));
            _mapper = mapper ?? throw new ArgumentNullException(nameof(mapper));
        }

        public async Task<ApiResponse> Handle(AddEventTriggerCommand request, CancellationToken cancellationToken)
        {
            var alarmRuleId = request.AlarmRuled;
            var alarmRule = await _ruleRepository.GetAsync(alarmRuleId);

            if (alarmRule == null)
            {
                _logger.LogWarning("Alarm rule with id {alarmRuleId} was not found", alarmRuleId);
                return ApiResponse.Failed((int)HttpStatusCode.NotFound);
            }

            foreach (var trigger in request.EventTriggers)
            {
                // The type and domain pair identifies a trigger. For example, a rule holding (type
                // A, domain X) rejects a requested (A, X) but accepts (A, Y).
                if (alarmRule.EventTriggers.Any(e => e.EventTypeId == trigger.EventTypeId && e.EventDomainId == trigger.EventDomainId))
                {
                    _logger.LogWarning("Trigger with event type {eventTypeId} is already in rule {alarmRuleId}", trigger.EventTypeId, alarmRuleId);
                    return ApiResponse.Failed((int)HttpStatusCode.UnprocessableEntity);
                }
            }

            alarmRule.AddEventTriggers(_mapper.Map<IEnumerable<AlarmEventTrigger>>(request.EventTriggers));
            // The RowVersion read at load time is passed on, so the repository expects that
            // version when saving.
            await _ruleRepository.UpdateAsync(alarmRule, alarmRule.RowVersion);
            var result = await _ruleRepository.UnitOfWork.SaveEntitiesAsync(cancellationToken);
            // A failed save becomes a failed response that carries the save error's code and
            // exception.
            return result.Successful ? ApiResponse.Success : ApiResponse.Failed(result.Error.Code, result.Error.Exception);
        }
    }
}
