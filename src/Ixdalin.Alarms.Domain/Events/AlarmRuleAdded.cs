/*
 * Domain event carrying a newly built alarm rule, raised by AlarmRule's public constructor.
 */
using Ixdalin.Alarms.Domain.AggregatesModel.AlarmRuleAggregate;
using MediatR;

namespace Ixdalin.Alarms.Domain.Events
{
    public class AlarmRuleAdded : INotification
    {
        public AlarmRuleAdded(AlarmRule alarmRule)
        {
            AlarmRule = alarmRule;
        }

        public AlarmRule AlarmRule { get; }
    }
}
