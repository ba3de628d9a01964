/*
 * A MediatR request carrying the id of the alarm to update and its new name, description,
 * instructions, notes, priority, status and resolution, using the contract enum types.
 */
using MediatR;
using Ixdalin.Alarms.Api.Models;
using System;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using Ixdalin.Alarms.Contracts;

namespace Ixdalin.Alarms.Api.Application.Commands
{
    [DataContract]
    public class UpdateAlarmCommand : IRequest<ApiResponse>
    {
        /// <summary>
        /// [Required] only rejects null. On this Guid and on the enum properties below, a missing
        /// value becomes its default (Guid.Empty or the zero enum value) and still passes.
        /// </summary>
        [DataMember]
        [Required]
        public Guid AlarmId { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Description { get; set; }

        [DataMember]
        public string Instructions { get; set; }

        [DataMember]
        public string Notes { get; set; }

        [DataMember]
        [Required]
        public AlarmPriority AlarmPriority { get; set; }

        [DataMember]
        [Required]
        public AlarmStatus AlarmStatus { get; set; }

        [DataMember]
        public string Resolution { get; set; }

        /// <summary>
        /// Lets the command be created empty and then filled property by property.
        /// </summary>
        public UpdateAlarmCommand()
        {
        }

        public UpdateAlarmCommand(Guid alarmId, string name, string description, string instructions, string notes, AlarmPriority alarmPriority, AlarmStatus alarmStatus, string resolution)
        {
            AlarmId = alarmId;
            Name = name;
            Description = description;
            Instructions = instructions;
            Notes = notes;
            AlarmPriority = alarmPriority;
            AlarmStatus = alarmStatus;
            Resolution = resolution;
        }
    }
}
