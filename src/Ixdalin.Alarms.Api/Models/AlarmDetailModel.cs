using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Ixdalin.Alarms.Contracts;

namespace Ixdalin.Alarms.Api.Models
{
    public class AlarmDetailModel : AlarmDetail
    {
        public string EventSourceId { get; set; } = default!;
        
        public string EventSourceName { get; set; } = default!;
        
        [IgnoreDataMember]
        public Guid EventGuid { get; set; } = default!;
        
        [IgnoreDataMember]
        public string EventExternId { get; set; } = default!;
        
        public DateTimeOffset EventTimestamp { get; set; } = default!;
        
        public string EventDomainId { get; set; } = default!;

        public string EventTypeId { get; set; } = default!;
        
        [IgnoreDataMember]
        public string EventName { get; set; } = default!;

        [IgnoreDataMember]
        public IReadOnlyDictionary<string, string> EventData { get; set; } = new Dictionary<string, string>();
    }
}
