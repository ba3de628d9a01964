/*
 * Describes which events fire a rule: any of several sources, one event type and domain, and an
 * optional priority override.
 */
using System.Collections.Generic;
using Ixdalin.Alarms.Contracts;

namespace Ixdalin.Alarms.Api.Models
{
    public class AlarmEventTriggerModel : AlarmEventTrigger
    {
        public IEnumerable<string> EventSourceIds { get; set; }
        public string EventTypeId { get; set; }
        public string EventDomainId { get; set; }
        public AlarmPriority? PriorityOverride { get; set; }
    }
}
