/*
 * Contract view of one event behind an alarm: its source, ids, timestamp, domain, type, name and
 * key-value event data.
 */
using System;
using System.Collections.Generic;

namespace Ixdalin.Alarms.Contracts
{
    public interface AlarmDetail
    {
        string EventSourceId { get; }
        string EventSourceName { get; }
        Guid EventGuid { get; }
        string EventExternId { get; }
        DateTimeOffset EventTimestamp { get; }
        string EventDomainId { get; }
        string EventTypeId { get; }
        string EventName { get; }
        IReadOnlyDictionary<string, string> EventData { get; }
    }
}
