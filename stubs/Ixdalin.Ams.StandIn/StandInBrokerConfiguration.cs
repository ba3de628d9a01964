// Stand-in for the AMS services (sign-in, events API, event source) that the Alarms API talks to, for running and testing without them.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Autofac;
using Ixdalin.MessageBroker.Contracts.Facts.Versions;
using Ixdalin.MessageBroker.Contracts.Payloads;
using Ixdalin.MessageBroker.Contracts.RequestResponse.Events;
using Ixdalin.MessageBroker.Integration.Configuration;
using MassTransit;
using MassTransit.AutofacIntegration;
using MassTransit.RabbitMqTransport;

namespace Ixdalin.Ams.StandIn
{
    /// <summary>
    /// Bus side of the stand-in: the events API answers requests, the version facts of the other services are collected.
    /// </summary>
    internal class StandInBrokerConfiguration : IMessageBrokerConfiguration
    {
        public void ConfigureContainer(IContainerBuilderConfigurator config)
        {
            config.AddConsumer<EventsApiConsumer>();
            config.AddConsumer<VersionFactConsumer>();
        }

        public void ConfigureEndpoints(IComponentContext context, IRabbitMqBusFactoryConfigurator config)
        {
            config.ReceiveEndpoint("ams-events-api", ec => ec.ConfigureConsumer<EventsApiConsumer>(context));
            config.ReceiveEndpoint(ec => ec.ConfigureConsumer<VersionFactConsumer>(context));
        }
    }

    /// <summary>
    /// The events the stand-in published, by EventGuid.
    /// </summary>
    internal class EventStore
    {
        private readonly ConcurrentDictionary<Guid, AmsEvent> _events = new ConcurrentDictionary<Guid, AmsEvent>();

        public void Add(AmsEvent ev) => _events[ev.EventGuid] = ev;

        public List<AmsEvent> Find(Func<AmsEvent, bool> predicate) => _events.Values.Where(predicate).ToList();
    }

    /// <summary>
    /// The version facts received from the bus.
    /// </summary>
    internal class VersionLog
    {
        private readonly ConcurrentQueue<IVersionFact> _facts = new ConcurrentQueue<IVersionFact>();

        public IEnumerable<IVersionFact> All => _facts;

        public void Add(IVersionFact fact) => _facts.Enqueue(fact);
    }

    internal class EventsApiConsumer : IConsumer<IEventsRequest>, IConsumer<IEventsByAceEventNoRequest>
    {
        private readonly EventStore _store;

        public EventsApiConsumer(EventStore store)
        {
            _store = store ?? throw new ArgumentNullException(nameof(store));
        }

        public Task Consume(ConsumeContext<IEventsRequest> context)
        {
            var guids = (context.Message.EventGuids ?? Array.Empty<Guid>()).ToHashSet();
            return context.RespondAsync<IEventsResponse>(new { Events = _store.Find(e => guids.Contains(e.EventGuid)) });
        }

        public Task Consume(ConsumeContext<IEventsByAceEventNoRequest> context)
        {
            var numbers = (context.Message.AceEventNos ?? Array.Empty<long>()).Select(n => n.ToString()).ToHashSet();
            return context.RespondAsync<IEventsResponse>(new
            {
                Events = _store.Find(e => e.Properties != null && e.Properties.TryGetValue("AceEventNo", out var number) && numbers.Contains(number))
            });
        }
    }

    internal class VersionFactConsumer : IConsumer<IVersionFact>
    {
        private readonly VersionLog _log;

        public VersionFactConsumer(VersionLog log)
        {
            _log = log ?? throw new ArgumentNullException(nameof(log));
        }

        public Task Consume(ConsumeContext<IVersionFact> context)
        {
            _log.Add(context.Message);
            return Task.CompletedTask;
        }
    }
}
