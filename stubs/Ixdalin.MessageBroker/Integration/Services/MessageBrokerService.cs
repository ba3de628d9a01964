// Stand-in for the maker's Ixdalin.MessageBroker library: starts and stops the bus with the host.
using System;
using System.Threading;
using System.Threading.Tasks;
using MassTransit;
using Microsoft.Extensions.Hosting;

namespace Ixdalin.MessageBroker.Integration.Services
{
    public class MessageBrokerService : IHostedService
    {
        private readonly IBusControl _busControl;

        public MessageBrokerService(IBusControl busControl)
        {
            _busControl = busControl ?? throw new ArgumentNullException(nameof(busControl));
        }

        public Task StartAsync(CancellationToken cancellationToken)
        {
            return _busControl.StartAsync(cancellationToken);
        }

        public Task StopAsync(CancellationToken cancellationToken)
        {
            return _busControl.StopAsync(cancellationToken);
        }
    }
}
