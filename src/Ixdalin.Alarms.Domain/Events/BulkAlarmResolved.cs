using System;
using MediatR;

namespace Ixdalin.Alarms.Domain.Events
{
    /// <summary>
    /// Raised once after all alarms up to <see cref="DateTime"/> were resolved at once.
    /// </summary>
    public class BulkAlarmResolved : INotification
    {
        public BulkAlarmResolved(DateTimeOffset dateTime)
        {
            DateTime = dateTime;
        }

        public DateTimeOffset DateTime { get; }
    }
}
