// Stand-in for the maker's Ixdalin.MessageBroker library: asks the AMS events API for events by their legacy ACE event numbers.
using System.Collections.Generic;
using Ixdalin.MessageBroker.Contracts.Payloads;

namespace Ixdalin.MessageBroker.Contracts.RequestResponse.Events
{
    public interface IEventsByAceEventNoRequest
    {
        IReadOnlyList<long> AceEventNos { get; }

        PagingRequest PagingRequest { get; }

        UserContext UserContext { get; }
    }
}
