// Stand-in for the maker's Ixdalin.MessageBroker library: registers MassTransit on RabbitMQ in the Autofac container.
using Autofac;
using Autofac.Extensions.DependencyInjection;
using Ixdalin.MessageBroker.Integration.Configuration;
using Ixdalin.MessageBroker.Integration.Options;
using MassTransit;
using MassTransit.AutofacIntegration;
using Microsoft.Extensions.DependencyInjection;

namespace Ixdalin.MessageBroker.Integration
{
    public static class ContainerBuilderExtensions
    {
        /// <summary>
        /// Registers the bus, connected with the <see cref="MessageBrokerSettings"/> the container holds.
        /// </summary>
        /// <param name="builder">The container builder.</param>
        /// <param name="configuration">The consumers, request clients and receive endpoints of the service.</param>
        /// <param name="isDevelopment">Whether the host runs in development; the bus is set up the same way in every environment.</param>
        public static void AddMessageBroker(this ContainerBuilder builder, IMessageBrokerConfiguration configuration, bool isDevelopment)
        {
            var services = new ServiceCollection();
            services.AddMassTransit(x =>
            {
                configuration.ConfigureContainer(new ContainerBuilderConfigurator(x));
                x.UsingRabbitMq((context, cfg) =>
                {
                    var settings = context.GetRequiredService<MessageBrokerSettings>();
                    cfg.Host(settings.Host, settings.VirtualHost ?? "/", h =>
                    {
                        h.Username(settings.UserName);
                        h.Password(settings.Password);
                    });
                    configuration.ConfigureEndpoints(context.GetRequiredService<IComponentContext>(), cfg);
                });
            });
            builder.Populate(services);
        }
    }
}
