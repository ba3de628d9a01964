/*
 * Describes an alarm rule as the API exposes it. Under [DataContract], every property except the
 * explicit EventTriggers bridge is serialized.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using Ixdalin.Alarms.Contracts;

namespace Ixdalin.Alarms.Api.Models
{
    [DataContract]
    public class AlarmRuleModel : Contracts.AlarmRule
    {
        [DataMember, Required] 
        public Guid Id { get; set; }

        [DataMember, Required] 
        public string Name { get; set; }

        [DataMember] 
        public string Description { get; set; }

        [DataMember] 
        public string Instructions { get; set; }

        [DataMember, Required]
        public AlarmCategory AlarmCategory { get; set; }

        [DataMember] 
        public IEnumerable<string> Tags { get; set; }

        [DataMember, Required] 
        public AlarmPriority DefaultPriority { get; set; }

        /// <summary>
        /// Has no initializer, so it may be null. The contract view below returns this same
        /// sequence typed as AlarmEventTrigger through IEnumerable covariance.
        /// </summary>
        [DataMember] 
        public IEnumerable<AlarmEventTriggerModel> EventTriggers { get; set; }
        
        [IgnoreDataMember] 
        IEnumerable<AlarmEventTrigger> Contracts.AlarmRule.EventTriggers => EventTriggers;
    }
}
