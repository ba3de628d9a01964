/*
 * Immutable request to raise an alarm under a rule. It carries the alarm's texts, source,
 * division, event details, priority and creator, and the handler turns it into a domain alarm.
 */
using Ixdalin.Alarms.Api.Models;
using Ixdalin.Alarms.Contracts;
using MediatR;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Ixdalin.Alarms.Api.Application.Commands
{
    [DataContract]
    public class CreateAlarmCommand : IRequest<ApiResponse>
    {
        /// <summary>
        /// Every property is get-only and is set once by the constructor.
        /// </summary>
        [DataMember]
        public Guid AlarmRuleId { get; }

        [DataMember]
        public string Name { get; }

        [DataMember]
        public string Description { get; }

        [DataMember]
        public string Instructions { get; }

        [DataMember]
        public string Notes { get; }

        [DataMember]
        public string SourceId { get; }

        [DataMember]
        public string DivisionId { get; }

        [DataMember]
        public IEnumerable<AlarmDetailModel> AlarmDetails { get; }

        [DataMember]
        public AlarmPriority AlarmPriority { get; }

        [DataMember]
        public string CreatedBy { get; }

        public CreateAlarmCommand(Guid alarmRuleId, string name, string description, string instructions, string notes, string sourceId, string divisionId,
            IEnumerable<AlarmDetailModel> alarmDetails, AlarmPriority alarmPriority, string createdBy)
        {
            AlarmRuleId = alarmRuleId;
            Name = name;
            Description = description;
            Instructions = instructions;
            Notes = notes;
            SourceId = sourceId;
            DivisionId = divisionId;
            // The details are copied into a new list, so a lazy sequence is evaluated once here
            // and later changes to the caller's collection do not reach the command. A null
            // sequence stays null and does not become an empty list.
            AlarmDetails = alarmDetails?.ToList();
            AlarmPriority = alarmPriority;
            CreatedBy = createdBy;
        }
    }
}
