/*
 * Holds the filters and paging for a history search, and its arrays accept several statuses or
 * categories at once.
 */
using System;
using Ixdalin.Alarms.Contracts;

namespace Ixdalin.Alarms.Api.Models
{
    public class AlarmHistoryQuery
    {
        public Guid? AlarmRuleId { get; set; }
        public string SourceId { get; set; }
        public AlarmPriority? Priority { get; set; } 
        public AlarmStatus[] Status { get; set; }
        public string Owner { get; set; }
        public DateTimeOffset? CreatedFrom { get; set; }
        public DateTimeOffset? CreatedUntil { get; set; }
        /// <summary>
        /// Take and Skip have no initializer, so they are zero unless the request sets them, unlike
        /// AlarmQuery's Take of 100.
        /// </summary>
        public int Take { get; set; }
        public int Skip { get; set; }
        public string UserName { get; set; }
        public AlarmCategory[] Category { get; set; }
    }
}
