namespace Ixdalin.Alarms.Api.Application.Commands
{
    using Ixdalin.Alarms.Api.Models;
    using MediatR;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.Runtime.Serialization;

    /// <summary>
    /// Add a new event list in a rule.
    /// </summary>
    [DataContract]
    public class AddEventTriggerCommand : IRequest<ApiResponse>
    {
        /// <summary>
        /// Gets or sets the alarm rule id.
        /// </summary>
        [DataMember]
        [Required]
        public Guid AlarmRuled { get; set; }

        /// <summary>
        /// Gets or sets the event triggers of the rule.
        /// </summary>
        [DataMember]
        [Required]
        public List<AlarmEventTriggerModel> EventTriggers { get; set; }
    }
}
