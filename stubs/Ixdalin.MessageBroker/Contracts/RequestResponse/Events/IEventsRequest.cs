// Stand-in for the maker's Ixdalin.MessageBroker library: asks the AMS events API for events by their guids.
using System;
using System.Collections.Generic;
using Ixdalin.MessageBroker.Contracts.Payloads;

namespace Ixdalin.MessageBroker.Contracts.RequestResponse.Events
{
    public interface IEventsRequest
    {
        IReadOnlyList<Guid> EventGuids { get; }

        PagingRequest PagingRequest { get; }

        UserContext UserContext { get; }
    }
}
