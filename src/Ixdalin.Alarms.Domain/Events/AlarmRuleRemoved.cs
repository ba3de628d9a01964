/*
 * MediatR notification that carries the alarm rule which was removed.
 */
using Ixdalin.Alarms.Domain.AggregatesModel.AlarmRuleAggregate;
using MediatR;

namespace Ixdalin.Alarms.Domain.Events
{
    public class AlarmRuleRemoved : INotification
    {
        public AlarmRuleRemoved(AlarmRule alarmRule)
        {
            AlarmRule = alarmRule;
        }

        public AlarmRule AlarmRule { get; }
    }
}
