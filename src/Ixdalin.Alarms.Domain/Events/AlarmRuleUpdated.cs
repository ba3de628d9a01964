/*
 * Domain event carrying a rule whose triggers changed. AlarmRule raises it from both
 * AddEventTriggers and RemoveEventTriggers.
 */
using Ixdalin.Alarms.Domain.AggregatesModel.AlarmRuleAggregate;
using MediatR;

namespace Ixdalin.Alarms.Domain.Events
{
    public class AlarmRuleUpdated : INotification
    {
        public AlarmRuleUpdated(AlarmRule updatedAlarmRule)
        {
            UpdatedAlarmRule = updatedAlarmRule;
        }

        public AlarmRule UpdatedAlarmRule { get; }
    }
}
