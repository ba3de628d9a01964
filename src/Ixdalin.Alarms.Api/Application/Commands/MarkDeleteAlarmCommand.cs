/*
 * Request to mark alarms as deleted. It names alarms through AlarmIds and an optional
 * DeleteOlderThan cutoff, both of which may be null, and carries a resolution text to record.
 */
using Ixdalin.Alarms.Api.Models;
using MediatR;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Ixdalin.Alarms.Api.Application.Commands
{
    [DataContract]
    public class MarkDeleteAlarmCommand : IRequest<ApiResponse>
    {
        [DataMember]
        public List<Guid> AlarmIds { get; set; }

        [DataMember]
        public DateTimeOffset? DeleteOlderThan { get; set; }

        [DataMember]
        public string Resolution { get; set; }
    }
}
