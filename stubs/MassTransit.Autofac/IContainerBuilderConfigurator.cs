// Stand-in for the MassTransit.Autofac package: the registration surface a message broker configuration uses.
namespace MassTransit.AutofacIntegration
{
    /// <summary>
    /// Registers consumers and request clients with the bus.
    /// </summary>
    public interface IContainerBuilderConfigurator
    {
        void AddConsumer<T>()
            where T : class, IConsumer;

        void AddRequestClient<T>()
            where T : class;
    }
}
