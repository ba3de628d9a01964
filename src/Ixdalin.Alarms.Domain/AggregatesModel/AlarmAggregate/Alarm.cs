/*
 * Alarm aggregate. The constructor opens an alarm as New and raises AlarmAdded. Each
 * state-changing method takes a field snapshot, applies its change, records a history entry
 * holding only the fields that differ, and queues a domain event. Closing and deleting share
 * Resolve, which stamps who resolved the alarm and when. Snapshot and AddHistory must be called as
 * a pair around a change, because the history entry is the difference between the two snapshots.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Ixdalin.Alarms.Domain.Events;
using Ixdalin.Alarms.Domain.SeedWork;

namespace Ixdalin.Alarms.Domain.AggregatesModel.AlarmAggregate
{
    public class Alarm : Entity
    {
        /// <summary>
        /// Parameterless constructor that lets EF Core build instances from stored rows; it sets no
        /// status and raises no event.
        /// </summary>
        private Alarm()
        {
        }

        public Alarm(Guid alarmRuleId, AlarmCategory alarmCategory, string name, string description, string instructions,
            string notes, string sourceId, string divisionId, IEnumerable<AlarmDetail> alarmDetails, AlarmPriority alarmPriority,
            string createdBy)
        {
            Id = Guid.NewGuid();
            // An empty Guid means the alarm has no rule, so it is stored as null and the nullable
            // rule link stays empty.
            AlarmRuleId = alarmRuleId == Guid.Empty ? null : alarmRuleId;
            AlarmCategory = alarmCategory ?? throw new ArgumentNullException(nameof(alarmCategory));
            Name = name;
            Description = description;
            Instructions = instructions;
            Notes = notes;
            SourceId = sourceId;
            DivisionId = divisionId;
            // Copies the given details into a new list; a null argument yields an empty list.
            AlarmDetails = alarmDetails?.ToList() ?? new List<AlarmDetail>();
            AlarmPriority = alarmPriority ?? throw new ArgumentNullException(nameof(alarmPriority));
            AlarmStatus = AlarmStatus.New;
            CreatedOn = DateTimeOffset.UtcNow;
            CreatedBy = createdBy;
            // The event is queued on the entity until the unit of work saves the alarm and
            // publishes its events.
            AddDomainEvent(new AlarmAdded(this));
        }

        public Guid Id { get; private set; }
        public Guid? AlarmRuleId { get; private set; }
        public AlarmRuleAggregate.AlarmRule AlarmRule { get; private set; }
        public string Name { get; set; }
        public string Description { get; private set; }
        public string Instructions { get; private set; }
        public string Notes { get; private set; }
        public string SourceId { get; private set; }
        public string DivisionId { get; private set; }
        public List<AlarmDetail> AlarmDetails { get; private set; } = new List<AlarmDetail>();
        public AlarmStatus AlarmStatus { get; private set; }
        public AlarmPriority AlarmPriority { get; private set; }
        public AlarmCategory AlarmCategory { get; private set; }
        public string Owner { get; private set; }
        public DateTimeOffset CreatedOn { get; private set; }
        public string CreatedBy { get; private set; }
        public DateTimeOffset? LastUpdatedOn { get; private set; }
        public string LastUpdatedBy { get; private set; }
        public DateTimeOffset? ResolvedOn { get; private set; }
        public string ResolvedBy { get; private set; }
        public string Resolution { get; private set; }
        public List<AlarmHistory> AlarmHistories { get; private set; } = new List<AlarmHistory>();
        public byte[] RowVersion { get; private set; }

        public void AcceptAlarm(string user)
        {
            var before = Snapshot();
            AlarmStatus = AlarmStatus.InProgress;
            Owner = user;
            AddHistory(before, user);
            AddDomainEvent(new AlarmUpdated(this));
        }

        /// <summary>
        /// Sets the given fields (a null text keeps the current one); closing also resolves the alarm.
        /// </summary>
        public void UpdateAlarm(string name, string description, string instructions, string notes, AlarmPriority priority,
            AlarmStatus status, string resolution, string user)
        {
            var before = Snapshot();
            Name = name ?? Name;
            Description = description ?? Description;
            Instructions = instructions ?? Instructions;
            Notes = notes ?? Notes;
            AlarmPriority = priority ?? AlarmPriority;
            AlarmStatus = status ?? AlarmStatus;
            // Resolves only on the transition into Closed, because the snapshot holds the old
            // status name. Example: an InProgress alarm with Closed passed in is resolved and
            // raises AlarmResolved. An alarm that is already Closed falls through to a plain
            // update and keeps its earlier resolution. The resolution argument is ignored in that
            // case and whenever the status stays open.
            if (Equals(AlarmStatus, AlarmStatus.Closed) && before[nameof(AlarmStatus)] != AlarmStatus.Closed.Name)
            {
                Resolve(user, resolution);
                // History is recorded after Resolve so that the entry includes the new ResolvedOn,
                // ResolvedBy and Resolution.
                AddHistory(before, user);
                AddDomainEvent(new AlarmResolved(this));
                return;
            }

            AddHistory(before, user);
            AddDomainEvent(new AlarmUpdated(this));
        }

        public void CloseAlarm(string user, string resolution)
        {
            var before = Snapshot();
            AlarmStatus = AlarmStatus.Closed;
            // Unlike UpdateAlarm, this resolves even an alarm that is already closed, replacing
            // the earlier resolution fields.
            Resolve(user, resolution);
            AddHistory(before, user);
            AddDomainEvent(new AlarmResolved(this));
        }

        public void MarkDeleteAlarm(string user, string resolution)
        {
            var before = Snapshot();
            AlarmStatus = AlarmStatus.Deleted;
            Resolve(user, resolution);
            AddHistory(before, user);
            // A deleted alarm is resolved like a closed one, but it raises AlarmRemoved instead of
            // AlarmResolved.
            AddDomainEvent(new AlarmRemoved(this));
        }

        public void ChangeAlarmStatusToNew(string user)
        {
            var before = Snapshot();
            AlarmStatus = AlarmStatus.New;
            // Clearing the owner undoes AcceptAlarm, so the reopened alarm is unassigned.
            Owner = null;
            AddHistory(before, user);
            AddDomainEvent(new AlarmUpdated(this));
        }

        private void Resolve(string user, string resolution)
        {
            ResolvedOn = DateTimeOffset.UtcNow;
            ResolvedBy = user;
            Resolution = resolution;
        }

        /// <summary>
        /// Captures the tracked fields as strings, with statuses and priorities by Name and
        /// ResolvedOn in the invariant round-trip format, so that before and after values compare
        /// as plain text. Details, creation fields and last-update fields are not tracked.
        /// </summary>
        private Dictionary<string, string> Snapshot() => new Dictionary<string, string>
        {
            [nameof(Name)] = Name,
            [nameof(Description)] = Description,
            [nameof(Instructions)] = Instructions,
            [nameof(Notes)] = Notes,
            [nameof(AlarmStatus)] = AlarmStatus?.Name,
            [nameof(AlarmPriority)] = AlarmPriority?.Name,
            [nameof(Owner)] = Owner,
            [nameof(ResolvedOn)] = ResolvedOn?.ToString("O", CultureInfo.InvariantCulture),
            [nameof(ResolvedBy)] = ResolvedBy,
            [nameof(Resolution)] = Resolution
        };

        private void AddHistory(Dictionary<string, string> before, string user)
        {
            var after = Snapshot();
            // Compares strings by value, and null equals null, so a field that stays unset is not
            // counted as a change.
            var changed = after.Keys.Where(key => before[key] != after[key]).ToList();
            // The last-update stamp moves even when nothing changed, because it is set before the
            // early return.
            LastUpdatedOn = DateTimeOffset.UtcNow;
            LastUpdatedBy = user;
            if (changed.Count == 0)
            {
                return;
            }

            // Example: accepting a New alarm with no owner gives OldValues {AlarmStatus: New,
            // Owner: null} and NewValues {AlarmStatus: InProgress, Owner: the user}, stamped with
            // the same time as LastUpdatedOn.
            AlarmHistories.Add(new AlarmHistory
            {
                ChangedOn = LastUpdatedOn.Value,
                ChangedBy = user,
                OldValues = changed.ToDictionary(key => key, key => before[key]),
                NewValues = changed.ToDictionary(key => key, key => after[key])
            });
        }
    }
}
