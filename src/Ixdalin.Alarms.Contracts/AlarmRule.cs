/*
 * Contract view of an alarm rule: its id, name, description, instructions, category, tags, default
 * priority and event triggers.
 */
using System;
using System.Collections.Generic;

namespace Ixdalin.Alarms.Contracts
{
    public interface AlarmRule
    {
        Guid Id { get; }
        string Name { get; }
        string Description { get; }
        string Instructions { get; }
        AlarmCategory AlarmCategory { get; }
        IEnumerable<string> Tags { get; }
        AlarmPriority DefaultPriority { get; }
        IEnumerable<AlarmEventTrigger> EventTriggers { get; }
    }
}
