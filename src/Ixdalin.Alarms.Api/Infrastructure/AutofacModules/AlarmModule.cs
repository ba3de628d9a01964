/*
 * Autofac module that binds the alarm service's application, domain and infrastructure types to
 * their interfaces. Lifetimes differ. ClientContextRepository and AlarmRuleCache are single
 * instances shared by every request and hub connection. RequestManager is shared within a lifetime
 * scope. All other types use Autofac's default, a new instance on each resolve.
 */
using System.Diagnostics.CodeAnalysis;
using Autofac;
using Ixdalin.Ace.Core.Authentication;
using Ixdalin.Ace.Hosting.Authentication;
using Ixdalin.Ace.Hosting.Configuration;
using Ixdalin.Alarms.Api.Application.Services;
using Ixdalin.Alarms.Api.Application.Services.Events;
using Ixdalin.Alarms.Api.Application.Services.Sessions;
using Ixdalin.Alarms.Api.Services;
using Ixdalin.Alarms.Domain;
using Ixdalin.Alarms.Domain.AggregatesModel.AlarmAggregate;
using Ixdalin.Alarms.Domain.AggregatesModel.AlarmRuleAggregate;
using Ixdalin.Alarms.Infrastructure.Idempotency;
using Ixdalin.Alarms.Infrastructure.Repositories;

namespace Ixdalin.Alarms.Api.Infrastructure.AutofacModules
{
    [ExcludeFromCodeCoverage]
    public class AlarmModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterType<ApiSecretProvider>().As<IApiSecretProvider>();
            builder.RegisterType<AceCultureProvider>().As<ICultureProvider>();
            builder.RegisterType<ClientSecretProvider>().As<IClientSecretProvider>();
            // Must be a single instance. SignalR creates a new hub for each invocation, so the
            // context stored on connect must outlive that hub to be found and removed on
            // disconnect.
            builder.RegisterType<ClientContextRepository>().As<IClientContextRepository>().SingleInstance();
            builder.RegisterType<AlarmRuleCache>().As<IAlarmRuleCache>().SingleInstance();
            builder.RegisterType<AlarmRepository>().As<IAlarmRepository>();
            builder.RegisterType<AlarmRuleRepository>().As<IAlarmRuleRepository>();
            // Within one scope, such as an HTTP request, all components that are resolved share
            // the same RequestManager.
            builder.RegisterType<RequestManager>().As<IRequestManager>().InstancePerLifetimeScope();
            builder.RegisterType<UserService>().As<IUserService>();
            builder.RegisterType<AlarmService>().As<IAlarmService>();
            builder.RegisterType<AlarmHistoryService>().As<IAlarmHistoryService>();
            builder.RegisterType<AlarmMasker>().As<IAlarmMasker>();
            // Only AmsEventHandler is registered as IEventHandler. If another were added, a plain
            // resolve would return whichever was registered last.
            builder.RegisterType<AmsEventHandler>().As<IEventHandler>();
        }
    }
}
