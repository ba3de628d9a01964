/*
 * Domain event carrying an alarm that was updated.
 */
using Ixdalin.Alarms.Domain.AggregatesModel.AlarmAggregate;
using MediatR;

namespace Ixdalin.Alarms.Domain.Events
{
    public class AlarmUpdated : INotification
    {
        public AlarmUpdated(Alarm alarm)
        {
            Alarm = alarm;
        }

        public Alarm Alarm { get; }
    }
}
