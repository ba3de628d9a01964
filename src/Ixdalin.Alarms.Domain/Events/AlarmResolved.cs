/*
 * Domain event carrying an alarm that was resolved.
 */
using Ixdalin.Alarms.Domain.AggregatesModel.AlarmAggregate;
using MediatR;

namespace Ixdalin.Alarms.Domain.Events
{
    public class AlarmResolved : INotification
    {
        public AlarmResolved(Alarm alarm)
        {
            Alarm = alarm;
        }

        public Alarm Alarm { get; }
    }
}
