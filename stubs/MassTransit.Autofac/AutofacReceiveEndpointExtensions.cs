// Stand-in for the MassTransit.Autofac package: configures a registered consumer on a receive endpoint from the Autofac context.
using System;
using Autofac;
using MassTransit.ConsumeConfigurators;

namespace MassTransit
{
    public static class AutofacReceiveEndpointExtensions
    {
        /// <summary>
        /// Configures the consumer registered with <see cref="AutofacIntegration.IContainerBuilderConfigurator.AddConsumer{T}"/> on the endpoint.
        /// </summary>
        public static void ConfigureConsumer<T>(this IReceiveEndpointConfigurator configurator, IComponentContext context, Action<IConsumerConfigurator<T>> configure = null)
            where T : class, IConsumer
        {
            configurator.ConfigureConsumer(context.Resolve<IBusRegistrationContext>(), configure);
        }
    }
}
