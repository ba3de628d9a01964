using System.Collections.Generic;
using MediatR;

namespace Ixdalin.Alarms.Domain.SeedWork
{
    /// <summary>
    /// Base of the aggregate roots: collects the domain events raised until they are published.
    /// </summary>
    public abstract class Entity
    {
        private readonly List<INotification> _domainEvents = new List<INotification>();

        public IReadOnlyCollection<INotification> DomainEvents => _domainEvents.AsReadOnly();

        public void AddDomainEvent(INotification eventItem)
        {
            _domainEvents.Add(eventItem);
        }

        public void ClearDomainEvents()
        {
            _domainEvents.Clear();
        }
    }
}
