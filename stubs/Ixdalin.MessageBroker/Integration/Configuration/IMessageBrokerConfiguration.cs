// Stand-in for the maker's Ixdalin.MessageBroker library: what a service registers with the bus and which endpoints it receives on.
using Autofac;
using MassTransit.AutofacIntegration;
using MassTransit.RabbitMqTransport;

namespace Ixdalin.MessageBroker.Integration.Configuration
{
    public interface IMessageBrokerConfiguration
    {
        /// <summary>
        /// Registers the consumers and request clients.
        /// </summary>
        void ConfigureContainer(IContainerBuilderConfigurator config);

        /// <summary>
        /// Configures the receive endpoints.
        /// </summary>
        void ConfigureEndpoints(IComponentContext context, IRabbitMqBusFactoryConfigurator config);
    }
}
