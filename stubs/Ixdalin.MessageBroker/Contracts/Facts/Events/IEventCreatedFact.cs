// Stand-in for the maker's Ixdalin.MessageBroker library: published when the AMS event source has created an event.
using Ixdalin.MessageBroker.Contracts.Payloads;

namespace Ixdalin.MessageBroker.Contracts.Facts.Events
{
    public interface IEventCreatedFact
    {
        AmsEvent Event { get; }
    }
}
