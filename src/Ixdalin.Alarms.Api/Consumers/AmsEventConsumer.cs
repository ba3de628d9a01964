/*
 * Receives event-created facts from MassTransit and forwards the AMS event they carry to
 * IEventHandler. It returns the handler's task, so the consume finishes when handling does.
 */
using System;
using System.Threading.Tasks;
using Ixdalin.Alarms.Api.Application.Services.Events;
using Ixdalin.MessageBroker.Contracts.Facts.Events;
using MassTransit;
using Microsoft.Extensions.Logging;

namespace Ixdalin.Alarms.Api.Consumers
{
	/// <summary>
	/// Consumes the AMS domain events.
	/// </summary>
	/// <seealso cref="IConsumer{IEventCreatedFact}" />
	public class AmsEventConsumer : IConsumer<IEventCreatedFact>
	{
		private readonly ILogger<AmsEventConsumer> _logger;
		private readonly IEventHandler _eventHandler;

		public AmsEventConsumer(ILogger<AmsEventConsumer> logger, IEventHandler eventHandler)
		{
			_logger = logger ?? throw new ArgumentNullException(nameof(logger));
			_eventHandler = eventHandler ?? throw new ArgumentNullException(nameof(eventHandler));
		}

		public Task Consume(ConsumeContext<IEventCreatedFact> context)
		{
			// If the message is null or has no event, the consume completes without calling the
			// handler.
			MessageBroker.Contracts.Payloads.AmsEvent amsEvent = context.Message?.Event;
			if (amsEvent == null)
			{
				return Task.CompletedTask;
			}

			return _eventHandler.HandleEventAsync(amsEvent);
		}
	}
}
