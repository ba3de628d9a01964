// Stand-in for the maker's Ixdalin.MessageBroker library: the AMS events API's answer to an events request.
using System.Collections.Generic;
using Ixdalin.MessageBroker.Contracts.Payloads;

namespace Ixdalin.MessageBroker.Contracts.RequestResponse.Events
{
    public interface IEventsResponse
    {
        IReadOnlyList<AmsEvent> Events { get; }
    }
}
