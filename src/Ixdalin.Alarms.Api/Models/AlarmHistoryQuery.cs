using System;
using Ixdalin.Alarms.Contracts;

namespace Ixdalin.Alarms.Api.Models
{
    public class AlarmHistoryQuery
    {
        public Guid? AlarmRuleId { get; set; }
        public string SourceId { get; set; } = default!;
        public AlarmPriority? Priority { get; set; } 
        public AlarmStatus[] Status { get; set; } = default!;
        public string Owner { get; set; } = default!;
        public DateTimeOffset? CreatedFrom { get; set; }
        public DateTimeOffset? CreatedUntil { get; set; }
        public int Take { get; set; }
        public int Skip { get; set; }
        public string UserName { get; set; } = default!;
        public AlarmCategory[] Category { get; set; } = default!;
    }
}
