/*
 * Domain event carrying an alarm that was added.
 */
using Ixdalin.Alarms.Domain.AggregatesModel.AlarmAggregate;
using MediatR;

namespace Ixdalin.Alarms.Domain.Events
{
    public class AlarmAdded : INotification
    {
        public AlarmAdded(Alarm alarm)
        {
            Alarm = alarm;
        }

        public Alarm Alarm { get; }
    }
}
