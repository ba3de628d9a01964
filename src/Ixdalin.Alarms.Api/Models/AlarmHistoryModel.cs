/*
 * Records one change to an alarm: when it happened, who made it, and the old and new field values
 * as string maps.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Ixdalin.Alarms.Contracts;

namespace Ixdalin.Alarms.Api.Models
{
    public class AlarmHistoryModel : AlarmHistory
    {
        [Required]
        public DateTimeOffset ChangedOn { get; set; }
        public string ChangedBy { get; set; }
        /// <summary>
        /// Both maps start empty rather than null.
        /// </summary>
        public IReadOnlyDictionary<string, string> OldValues { get; set; } = new Dictionary<string, string>();
        public IReadOnlyDictionary<string, string> NewValues { get; set; } = new Dictionary<string, string>();
    }
}
