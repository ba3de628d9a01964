/*
 * Wires MediatR into Autofac. It registers the MediatR assembly's types by their interfaces, and
 * this assembly's request handlers, notification handlers and FluentValidation validators. It also
 * adds the ServiceFactory through which MediatR resolves all of these, plus two open-generic
 * pipeline behaviors.
 */
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using Autofac;
using Ixdalin.Alarms.Api.Application.Behaviors;
using FluentValidation;
using MediatR;

namespace Ixdalin.Alarms.Api.Infrastructure.AutofacModules
{
    [ExcludeFromCodeCoverage]
    public class MediatorModule : Autofac.Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            builder
                .RegisterAssemblyTypes(typeof(IMediator).GetTypeInfo().Assembly)
                .AsImplementedInterfaces();

            builder
                .RegisterAssemblyTypes(ThisAssembly)
                .AsClosedTypesOf(typeof(IRequestHandler<,>));

            builder
                .RegisterAssemblyTypes(ThisAssembly)
                .AsClosedTypesOf(typeof(INotificationHandler<>));

            builder
                .RegisterAssemblyTypes(ThisAssembly)
                .Where(t => t.IsClosedTypeOf(typeof(IValidator<>)))
                .AsImplementedInterfaces();

            builder.Register<ServiceFactory>(context =>
            {
                var c = context.Resolve<IComponentContext>();
                // TryResolve gives null for unregistered types instead of throwing, so MediatR can
                // deal with a missing handler itself.
                return t => c.TryResolve(t, out var o) ? o : null;
            });

            // Both behaviors wrap every request. Autofac returns them in registration order, which
            // sets how they nest in the pipeline, so swapping these two lines changes that
            // nesting.
            builder.RegisterGeneric(typeof(LoggingBehavior<,>)).As(typeof(IPipelineBehavior<,>));
            builder.RegisterGeneric(typeof(ValidatorBehavior<,>)).As(typeof(IPipelineBehavior<,>));
        }
    }
    
}
