/*
 * Contract view of a rule trigger, with event type, domain, source ids and an optional priority
 * override.
 */
using System.Collections.Generic;

namespace Ixdalin.Alarms.Contracts
{
    public interface AlarmEventTrigger
    {
        IEnumerable<string> EventSourceIds { get; }
        string EventTypeId { get; }
        string EventDomainId { get; }
        AlarmPriority? PriorityOverride { get; }
    }
}
