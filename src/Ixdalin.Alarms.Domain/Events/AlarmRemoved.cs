/*
 * Domain event carrying an alarm that was removed.
 */
using Ixdalin.Alarms.Domain.AggregatesModel.AlarmAggregate;
using MediatR;

namespace Ixdalin.Alarms.Domain.Events
{
    public class AlarmRemoved : INotification
    {
        public AlarmRemoved(Alarm alarm)
        {
            Alarm = alarm;
        }

        public Alarm Alarm { get; }
    }
}
