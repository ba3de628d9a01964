/*
 * Wires the alarms service into MassTransit over RabbitMQ. ConfigureContainer registers two
 * consumers and two request clients with Autofac. ConfigureEndpoints then resolves those consumers
 * from the component context and binds each one to a receive endpoint. Because of that dependency,
 * the registration step has to run before the endpoint step.
 */
using Autofac;
using Ixdalin.Alarms.Api.Consumers;
using GreenPipes;
using MassTransit;
using MassTransit.AutofacIntegration;
using MassTransit.RabbitMqTransport;
using Ixdalin.MessageBroker.Integration.Configuration;
using Ixdalin.MessageBroker.Contracts.RequestResponse.Events;

namespace Ixdalin.Alarms.Api.Configuration
{
    /// <summary>
    /// MessageBroker configuration for the AOS Client.
    /// </summary>
    internal class MessageBrokerConfiguration : IMessageBrokerConfiguration
    {
        /// <summary>
        /// Configures the service registrations (Autofac container).
        /// </summary>
        /// <param name="config">Configuration for registrations.</param>
        public void ConfigureContainer(IContainerBuilderConfigurator config)
        {
            // These registrations must exist before the matching ConfigureConsumer calls below can
            // resolve the consumers from the context.
            config.AddConsumer<AmsEventConsumer>();
            config.AddConsumer<VersionConsumer>();
            // The request clients let code send these two request types and wait for replies; no
            // endpoint here consumes them.
            config.AddRequestClient<IEventsRequest>();
            config.AddRequestClient<IEventsByAceEventNoRequest>();
        }

        /// <summary>
        /// Configures the receiving endpoints (RabbitMq).
        /// </summary>
        /// <param name="context">Component context.</param>
        /// <param name="config">Bus configuration.</param>
        public void ConfigureEndpoints(IComponentContext context, IRabbitMqBusFactoryConfigurator config)
        {
            // The alarm consumer listens on a fixed, named queue, so messages sent there wait for
            // the service even while it is down.
            config.ReceiveEndpoint(
                "ams-alarms-queue",
                ec =>
                {
                    ec.ConfigureConsumer<AmsEventConsumer>(
                        context,
                        cfg =>
                        {
                            // At most 10 alarm messages are handled by the consumer at the same
                            // time.
                            cfg.UseConcurrencyLimit(10);
                        });
                    // Two immediate retries without delay mean each failing message gets three
                    // attempts in total before it counts as failed.
                    ec.UseRetry(r =>
                    {
                        r.Immediate(2);
                    });
                });


            // No queue name is given, so the version consumer listens on a queue whose name
            // MassTransit generates; it has no concurrency limit or retry policy.
            config.ReceiveEndpoint(
                ec =>
                {
                    ec.ConfigureConsumer<VersionConsumer>(context);
                });
        }
    }
}
