/*
 * Message that alarms changed in bulk up to ChangedUntil, giving the action and optional request
 * and session ids.
 */
using System;

namespace Ixdalin.Alarms.Contracts
{
    public class BulkAlarmsChangedNotification
    {
        public DateTimeOffset ChangedUntil { get; set; }
        public AlarmChangeAction Action { get; set; }
        public Guid? RequestId { get; set; }
        public Guid? SessionId { get; set; }
    }
}
