using System;
using System.Collections.Generic;

namespace Ixdalin.Alarms.Domain.AggregatesModel.AlarmAggregate
{
    /// <summary>
    /// One change of an alarm: the changed fields with their values before and after.
    /// </summary>
    public class AlarmHistory
    {
        public DateTimeOffset ChangedOn { get; set; }
        public string ChangedBy { get; set; }
        public IReadOnlyDictionary<string, string> OldValues { get; set; } = new Dictionary<string, string>();
        public IReadOnlyDictionary<string, string> NewValues { get; set; } = new Dictionary<string, string>();
    }
}
