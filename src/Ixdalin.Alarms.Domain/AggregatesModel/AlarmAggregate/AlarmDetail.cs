/*
 * Domain record of one event behind an alarm, with its own Id plus the event's guid, external id,
 * domain, source, timestamp, type and name.
 */
using System;

namespace Ixdalin.Alarms.Domain.AggregatesModel.AlarmAggregate
{
    public class AlarmDetail
    {
        public Guid Id { get; set; }
        public Guid EventGuid { get; set; }
        public string EventExternId { get; set; }
        public string EventDomainId { get; set; }
        public string EventSourceId { get; set; }
        public string EventSourceName { get; set; }
        public DateTimeOffset EventTimestamp { get; set; }
        public string EventTypeId { get; set; }
        public string EventName { get; set; }
    }
}
