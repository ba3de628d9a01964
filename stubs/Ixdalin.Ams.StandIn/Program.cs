// Stand-in for the AMS services (sign-in, events API, event source) that the Alarms API talks to, for running and testing without them.
using System;
using Autofac;
using Autofac.Extensions.DependencyInjection;
using Ixdalin.Ams.StandIn;
using Ixdalin.MessageBroker.Contracts.Commands.Versions;
using Ixdalin.MessageBroker.Contracts.Facts.Events;
using Ixdalin.MessageBroker.Contracts.Payloads;
using Ixdalin.MessageBroker.Integration;
using Ixdalin.MessageBroker.Integration.Options;
using Ixdalin.MessageBroker.Integration.Services;
using MassTransit;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;

var builder = WebApplication.CreateBuilder(args);
builder.Host.UseServiceProviderFactory(new AutofacServiceProviderFactory());
builder.Host.ConfigureContainer<ContainerBuilder>(containerBuilder => containerBuilder.AddMessageBroker(new StandInBrokerConfiguration(), false));

var messageBrokerSettings = builder.Configuration.GetSection(nameof(MessageBrokerSettings)).Get<MessageBrokerSettings>();
messageBrokerSettings.ValidateOptions();
builder.Services.AddSingleton(messageBrokerSettings);
builder.Services.AddHostedService<MessageBrokerService>();
builder.Services.AddSingleton<EventStore>();
builder.Services.AddSingleton<VersionLog>();

var app = builder.Build();

app.MapSignIn();

app.MapPost("/events", async (AmsEvent ev, EventStore store, IPublishEndpoint publishEndpoint) =>
{
    if (ev.EventGuid == Guid.Empty)
    {
        ev.EventGuid = Guid.NewGuid();
    }

    if (ev.CreationTime == default)
    {
        ev.CreationTime = DateTimeOffset.UtcNow;
    }

    store.Add(ev);
    await publishEndpoint.Publish<IEventCreatedFact>(new { Event = ev });
    return Results.Accepted(null, ev);
});

app.MapPost("/versions", async (IPublishEndpoint publishEndpoint) =>
{
    await publishEndpoint.Publish<ISendVersionCommand>(new { });
    return Results.Accepted();
});

app.MapGet("/versions", (VersionLog log) => log.All);

app.Run();
