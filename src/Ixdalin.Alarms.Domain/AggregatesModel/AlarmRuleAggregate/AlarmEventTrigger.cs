using System;
using System.Collections.Generic;
using Ixdalin.Alarms.Domain.AggregatesModel.AlarmAggregate;

namespace Ixdalin.Alarms.Domain.AggregatesModel.AlarmRuleAggregate
{
    public class AlarmEventTrigger
    {
        public Guid Id { get; set; }
        public string EventTypeId { get; set; }
        public string EventDomainId { get; set; }
        public List<string> EventSourceIds { get; set; } = new List<string>();

        /// <summary>The priority of the alarms this trigger raises; null keeps the rule's default.</summary>
        public AlarmPriority PriorityOverride { get; set; }
    }
}
