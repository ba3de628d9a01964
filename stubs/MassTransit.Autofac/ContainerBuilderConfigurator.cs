// Stand-in for the MassTransit.Autofac package: hands registrations on to MassTransit's own registration configurator.
using System;

namespace MassTransit.AutofacIntegration
{
    public class ContainerBuilderConfigurator : IContainerBuilderConfigurator
    {
        private readonly IBusRegistrationConfigurator _configurator;

        public ContainerBuilderConfigurator(IBusRegistrationConfigurator configurator)
        {
            _configurator = configurator ?? throw new ArgumentNullException(nameof(configurator));
        }

        public void AddConsumer<T>()
            where T : class, IConsumer
        {
            _configurator.AddConsumer<T>();
        }

        public void AddRequestClient<T>()
            where T : class
        {
            _configurator.AddRequestClient<T>();
        }
    }
}
