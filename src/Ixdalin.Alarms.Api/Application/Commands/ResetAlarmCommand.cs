/*
 * A MediatR request holding the required username whose alarms are reset; the handler rejects it
 * unless it matches the current user.
 */
using Ixdalin.Alarms.Api.Models;
using MediatR;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace Ixdalin.Alarms.Api.Application.Commands
{
    [DataContract]
    public class ResetAlarmCommand : IRequest<ApiResponse>
    {
        [DataMember]
        [Required]
        public string Username { get; set; }

        public ResetAlarmCommand()
        {
        }

        public ResetAlarmCommand(string username)
        {
            Username = username;
        }
    }
}
