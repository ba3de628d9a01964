namespace Ixdalin.Alarms.Api.Application.Commands
{
    using Ixdalin.Alarms.Api.Models;
    using MediatR;
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.Runtime.Serialization;

    /// <summary>
    /// A command to accept an alarm.
    /// </summary>
    [DataContract]
    public class AcceptAlarmCommand : IRequest<ApiResponse>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AcceptAlarmCommand"/> class.
        /// </summary>
        public AcceptAlarmCommand()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AcceptAlarmCommand"/> class.
        /// </summary>
        /// <param name="alarmId">The alarm id.</param>
        public AcceptAlarmCommand(Guid alarmId)
        {
            // Required on a non-nullable Guid never fails, because the value is never null, so
            // Guid.Empty passes validation and is looked up like any other id.
            AlarmId = alarmId;
        }

        /// <summary>
        /// Gets or sets the alarm id.
        /// </summary>
        [DataMember]
        [Required]
        public Guid AlarmId { get; set; }
    }
}
