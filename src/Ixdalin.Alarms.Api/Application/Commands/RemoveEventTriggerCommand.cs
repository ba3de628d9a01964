/*
 * A MediatR request carrying a required AlarmRuled id and a required list of event trigger models,
 * both serialized as data contract members.
 */
using Ixdalin.Alarms.Api.Models;
using MediatR;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace Ixdalin.Alarms.Api.Application.Commands
{
    [DataContract]
    public class RemoveEventTriggerCommand : IRequest<ApiResponse>
    {
        [DataMember]
        [Required]
        public Guid AlarmRuled { get; set; }

        [DataMember]
        [Required]
        public List<AlarmEventTriggerModel> EventTriggers { get; set; }
    }
}
