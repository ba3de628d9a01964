// Stand-in for the maker's Ixdalin.MessageBroker library: an event of the AMS event source.
using System;
using System.Collections.Generic;

namespace Ixdalin.MessageBroker.Contracts.Payloads
{
    public class AmsEvent
    {
        public Guid EventGuid { get; set; }

        public DateTimeOffset CreationTime { get; set; }

        public string EventTypeId { get; set; }

        public string DomainId { get; set; }

        public string Text { get; set; }

        public string DeviceId { get; set; }

        public string DeviceName { get; set; }

        public string DeviceDivisionId { get; set; }

        public string AreaId { get; set; }

        public string AreaName { get; set; }

        public string AreaDivisionId { get; set; }

        public Dictionary<string, string> Properties { get; set; } = new Dictionary<string, string>();
    }
}
