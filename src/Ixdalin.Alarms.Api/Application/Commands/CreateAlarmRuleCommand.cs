/*
 * Request to create an alarm rule, carrying its name, texts, category, default priority, tags and
 * event triggers. The response's payload is the created domain rule.
 */
using Ixdalin.Alarms.Api.Models;
using Ixdalin.Alarms.Contracts;
using MediatR;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace Ixdalin.Alarms.Api.Application.Commands
{
    [DataContract]
    public class CreateAlarmRuleCommand : IRequest<ApiResponse<Domain.AggregatesModel.AlarmRuleAggregate.AlarmRule>>
    {
        [DataMember]
        [Required]
        public string Name { get; set; }

        [DataMember]
        public string Description { get; set; }

        [DataMember]
        public string Instructions { get; set; }

        [DataMember]
        [Required]
        public AlarmCategory AlarmCategory { get; set; }

        [DataMember]
        [Required]
        public AlarmPriority DefaultPriority { get; set; }

        /// <summary>
        /// Tags may be null, in which case the rule gets an empty list.
        /// </summary>
        [DataMember]
        public IEnumerable<string> Tags { get; set; }

        /// <summary>
        /// Required rejects a null list, but an empty list still passes.
        /// </summary>
        [DataMember]
        [Required]
        public List<AlarmEventTriggerModel> EventTriggers { get; set; }
    }
}
