/*
 * Read-only contract view of an alarm: its rule, texts, source, details, status, priority,
 * category, owner, audit fields, resolution and change history.
 */
using System;
using System.Collections.Generic;

namespace Ixdalin.Alarms.Contracts
{
    public interface Alarm
    {
        Guid Id { get; }
        /// <summary>
        /// Nullable here, unlike the rule id in CreateAlarmCommand, so readers must handle an alarm
        /// that has no rule id.
        /// </summary>
        Guid? AlarmRuleId { get; }
        AlarmRule AlarmRule { get; }
        string Name { get; }
        string Description { get; }
        string Instructions { get; }
        string Notes { get; }
        string SourceId { get; }
        string DivisionId { get; }
        IEnumerable<AlarmDetail> AlarmDetails { get; }
        AlarmStatus AlarmStatus { get; }
        AlarmPriority AlarmPriority { get; }
        AlarmCategory AlarmCategory { get; }
        string Owner { get; }
        DateTimeOffset CreatedOn { get; }
        string CreatedBy { get; }
        DateTimeOffset? LastUpdatedOn { get; }
        string LastUpdatedBy { get; }
        DateTimeOffset? ResolvedOn { get; }
        string ResolvedBy { get; }
        string Resolution { get; }
        IEnumerable<AlarmHistory> AlarmHistories { get; }
    }
}
