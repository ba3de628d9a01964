/*
 * Describes an alarm as the API exposes it, implementing Contracts.Alarm. Because of
 * [DataContract], only [DataMember] properties are serialized. Unlike the audit trail model, this
 * includes instructions and notes, while the rule link and division stay internal. Its contract
 * view never yields history, and its enums have no per-property converter.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Runtime.Serialization;
using Ixdalin.Alarms.Contracts;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Ixdalin.Alarms.Api.Models
{
    [DataContract]
    public class AlarmModel : Contracts.Alarm
    {
        [IgnoreDataMember] 
        public Guid? AlarmRuleId { get; set; }

        [IgnoreDataMember] 
        public AlarmRuleModel AlarmRule { get; set; }

        [IgnoreDataMember]
        AlarmRule Contracts.Alarm.AlarmRule => AlarmRule;

        [DataMember, Required] 
        public Guid Id { get; set; }

        [DataMember, Required] 
        public string Name { get; set; }

        [DataMember] 
        public string Description { get; set; }

        [DataMember] 
        public string Instructions { get; set; }

        [DataMember] 
        public string Notes { get; set; }

        [DataMember, Required] 
        public string SourceId { get; set; }
        
        /// <summary>
        /// Has no initializer, so it stays null until set, and the contract view below then returns
        /// null too.
        /// </summary>
        [DataMember]
        public IEnumerable<AlarmDetailModel> AlarmDetails { get; set; }

        [IgnoreDataMember]
        IEnumerable<AlarmDetail> Contracts.Alarm.AlarmDetails => AlarmDetails;

        /// <summary>
        /// No StringEnumConverter is attached here, unlike in the audit trail model, so the
        /// serializer's own settings decide how these enums are written.
        /// </summary>
        [DataMember, Required]
        public AlarmStatus AlarmStatus { get; set; }

        [DataMember, Required]
        public AlarmPriority AlarmPriority { get; set; } 

        [DataMember, Required]
        public AlarmCategory AlarmCategory { get; set; }

        [DataMember] 
        public string Owner { get; set; }

        [DataMember, Required] 
        public DateTimeOffset CreatedOn { get; set; }

        [DataMember, Required] 
        public string CreatedBy { get; set; }

        [DataMember]
        public DateTimeOffset? LastUpdatedOn { get; set; }

        [DataMember]
        public string LastUpdatedBy { get; set; }

        [DataMember] 
        public DateTimeOffset? ResolvedOn { get; set; }

        [DataMember] 
        public string ResolvedBy { get; set; }

        [DataMember] 
        public string Resolution { get; set; }

        /// <summary>
        /// Returns an empty sequence every time, because this model holds no history of its own.
        /// </summary>
        [IgnoreDataMember]
        IEnumerable<AlarmHistory> Contracts.Alarm.AlarmHistories => Enumerable.Empty<AlarmHistory>();

        [IgnoreDataMember]
        public string DivisionId { get; set; }
    }
}
