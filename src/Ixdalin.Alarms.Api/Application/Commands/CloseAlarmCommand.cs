/*
 * Request to close one alarm, identified by AlarmId, with an optional resolution text, answered
 * with an ApiResponse.
 */
using Ixdalin.Alarms.Api.Models;
using MediatR;
using System;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace Ixdalin.Alarms.Api.Application.Commands
{
    [DataContract]
    public class CloseAlarmCommand : IRequest<ApiResponse>
    {
        [DataMember]
        [Required]
        public Guid AlarmId { get; set; }

        [DataMember]
        public string Resolution { get; set; }
    }
}
