/*
 * Carries one event that fed an alarm, adding source, timing, domain and type fields to the
 * AlarmDetail contract.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Ixdalin.Alarms.Contracts;

namespace Ixdalin.Alarms.Api.Models
{
    public class AlarmDetailModel : AlarmDetail
    {
        public string EventSourceId { get; set; }
        
        public string EventSourceName { get; set; }
        
        /// <summary>
        /// [IgnoreDataMember] keeps this value, the external id, the name and the event data out of
        /// serialized output.
        /// </summary>
        [IgnoreDataMember]
        public Guid EventGuid { get; set; }
        
        [IgnoreDataMember]
        public string EventExternId { get; set; }
        
        public DateTimeOffset EventTimestamp { get; set; }
        
        public string EventDomainId { get; set; }

        public string EventTypeId { get; set; }
        
        [IgnoreDataMember]
        public string EventName { get; set; }

        /// <summary>
        /// Defaults to an empty dictionary, so readers can enumerate it without a null check.
        /// </summary>
        [IgnoreDataMember]
        public IReadOnlyDictionary<string, string> EventData { get; set; } = new Dictionary<string, string>();
    }
}
