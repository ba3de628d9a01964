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
    public class RemoveEventTriggerHandler : IRequestHandler<RemoveEventTriggerCommand, ApiResponse>
    {
        private readonly ILogger<RemoveEventTriggerHandler> _logger;
        private readonly IAlarmRuleRepository _ruleRepository;

        public RemoveEventTriggerHandler(
            ILogger<RemoveEventTriggerHandler> logger,
            IAlarmRuleRepository ruleRepository)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _ruleRepository = ruleRepository ?? throw new ArgumentNullException(nameof(ruleRepository));
        }

        public async Task<ApiResponse> Handle(RemoveEventTriggerCommand request, CancellationToken cancellationToken)
        {
            var alarmRuleId = request.AlarmRuled;
            var alarmRule = await _ruleRepository.GetAsync(request.AlarmRuled);

            if (alarmRule == null)
            {
                _logger.LogWarning($"Alarm with id {alarmRuleId} was not found", alarmRuleId);
                return ApiResponse.Failed((int)HttpStatusCode.NotFound);
            }

            // Every requested trigger must exist in the rule. The first missing one returns
            // NotFound before anything is removed, so removal is all or nothing.
            var triggers = new List<AlarmEventTrigger>();
            foreach (var trigger in request.EventTriggers)
            {
                // If the request lists the same trigger twice, the same rule trigger is added
                // twice.
                var alarmEventTrigger = alarmRule.EventTriggers.FirstOrDefault(e => e.EventTypeId == trigger.EventTypeId && e.EventDomainId == trigger.EventDomainId);
                if (alarmEventTrigger == null)
                {
                    _logger.LogWarning("Trigger with event type {eventTypeId} was not found in rule {alarmRuleId}", trigger.EventTypeId, alarmRuleId);
                    return ApiResponse.Failed((int)HttpStatusCode.NotFound);
                }
                triggers.Add(alarmEventTrigger);
            }

            // An empty EventTriggers list still goes through the update and the save.
            alarmRule.RemoveEventTriggers(triggers);
            await _ruleRepository.UpdateAsync(alarmRule, alarmRule.RowVersion);
            var result = await _ruleRepository.UnitOfWork.SaveEntitiesAsync(cancellationToken);
            // A failed save keeps the error code and exception from the unit of work.
            return result.Successful ? ApiResponse.Success : ApiResponse.Failed(result.Error.Code, result.Error.Exception);
        }
    }
}
