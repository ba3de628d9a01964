/*
 * Domain aggregate root for an alarm rule. It holds the rule's texts, category, default priority,
 * tags, event triggers and alarms, and records domain events through Entity. The public
 * constructor creates a new rule and raises AlarmRuleAdded. AddEventTriggers and
 * RemoveEventTriggers each change the trigger list and raise AlarmRuleUpdated. Handlers read
 * RowVersion and pass it to the repository when updating.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ixdalin.Alarms.Domain.AggregatesModel.AlarmAggregate;
using Ixdalin.Alarms.Domain.Events;
using Ixdalin.Alarms.Domain.SeedWork;

namespace Ixdalin.Alarms.Domain.AggregatesModel.AlarmRuleAggregate
{
    public class AlarmRule : Entity
    {
        /// <summary>
        /// Private, so outside code has to use the public constructor and its null checks.
        /// </summary>
        private AlarmRule()
        {
        }

        public AlarmRule(string name, string description, string instructions, AlarmCategory category, IEnumerable<string> tags,
            AlarmPriority defaultPriority, IEnumerable<AlarmEventTrigger> eventTriggers)
        {
            Id = Guid.NewGuid();
            Name = name;
            Description = description;
            Instructions = instructions;
            Category = category ?? throw new ArgumentNullException(nameof(category));
            // Tags and triggers are copied into new lists, and a null input becomes an empty list.
            Tags = tags?.ToList() ?? new List<string>();
            DefaultPriority = defaultPriority ?? throw new ArgumentNullException(nameof(defaultPriority));
            EventTriggers = eventTriggers?.ToList() ?? new List<AlarmEventTrigger>();
            AddDomainEvent(new AlarmRuleAdded(this));
        }

        public Guid Id { get; private set; }
        public string Name { get; private set; }
        public string Description { get; private set; }
        public string Instructions { get; private set; }
        public AlarmCategory Category { get; private set; }
        public List<string> Tags { get; private set; } = new List<string>();
        public AlarmPriority DefaultPriority { get; private set; }
        public List<AlarmEventTrigger> EventTriggers { get; private set; } = new List<AlarmEventTrigger>();
        public List<Alarm> Alarms { get; private set; } = new List<Alarm>();
        public byte[] RowVersion { get; private set; }

        public void AddEventTriggers(IEnumerable<AlarmEventTrigger> eventTriggers)
        {
            // AddEventTriggerHandler rejects type and domain duplicates before this call.
            EventTriggers.AddRange(eventTriggers);
            AddDomainEvent(new AlarmRuleUpdated(this));
        }

        public void RemoveEventTriggers(IEnumerable<AlarmEventTrigger> eventTriggers)
        {
            // Looping over a snapshot means the EventTriggers list itself can be passed in without
            // being changed during enumeration. A trigger that is not in the list is skipped,
            // since List.Remove then returns false.
            foreach (var trigger in eventTriggers.ToList())
            {
                EventTriggers.Remove(trigger);
            }

            // The event is raised even when nothing was removed.
            AddDomainEvent(new AlarmRuleUpdated(this));
        }
    }
}
