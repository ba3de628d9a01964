namespace Ixdalin.Alarms.Api.Application.DomainEventHandlers
{
    using Ixdalin.Alarms.Domain.Events;
    using MediatR;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// A domain event handler for alarm rule added.
    /// </summary>
    public class AlarmRuleAddedHandler : INotificationHandler<AlarmRuleAdded>
    {
        /// <inheritdoc />
        public Task Handle(AlarmRuleAdded notification, CancellationToken cancellationToken)
        {
            // Rule additions are acknowledged without any action; the returned task is already
            // complete.
            return Task.CompletedTask;
        }
    }
}
