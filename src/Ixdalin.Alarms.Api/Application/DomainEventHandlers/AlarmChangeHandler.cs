/*
 * Pushes alarm changes to connected SignalR clients. Added, removed, resolved and updated events
 * each map to an action and go through the per-alarm SendAsync. That method maps the domain alarm
 * to an AlarmModel and builds one notification tagged with ids from the current request headers.
 * It sends "OnAlarmChanged" only to connections whose stored context subscribes to the alarm's
 * category and, when the alarm has a division, is granted that division. A bulk resolve goes to
 * the date-based overload, which broadcasts "OnBulkAlarmsChanged" to every client without
 * filtering. Send errors are logged and not rethrown.
 */
namespace Ixdalin.Alarms.Api.Application.DomainEventHandlers
{
    using AutoMapper;
    using Ixdalin.Alarms.Api.Application.Services.Sessions;
    using Ixdalin.Alarms.Api.Hubs;
    using Ixdalin.Alarms.Api.Models;
    using Ixdalin.Alarms.Contracts;
    using Ixdalin.Alarms.Domain.AggregatesModel.AlarmAggregate;
    using Ixdalin.Alarms.Domain.Events;
    using MediatR;
    using Microsoft.AspNetCore.Http;
    using Microsoft.AspNetCore.SignalR;
    using Microsoft.Extensions.Logging;
    using System;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// A domain event handler for alarm changes.
    /// </summary>
    public class AlarmChangeHandler :
        INotificationHandler<AlarmAdded>,
        INotificationHandler<AlarmRemoved>,
        INotificationHandler<AlarmResolved>,
        INotificationHandler<AlarmUpdated>,
        INotificationHandler<BulkAlarmResolved>
    {
        private readonly ILogger<AlarmChangeHandler> _logger;
        private readonly IHubContext<AlarmCoreHub> _hubContext;
        private readonly IHttpContextAccessor _contextAccessor;
        private readonly IMapper _mapper;
        private readonly IClientContextRepository _contextRepository;

        /// <summary>
        /// Initializes a new instance of the <see cref="AlarmChangeHandler"/> class.
        /// </summary>
        /// <param name="logger">The logger.</param>
        /// <param name="hubContext">The SignalR hub context.</param>
        /// <param name="contextAccessor">The HTTP context accessor.</param>
        /// <param name="mapper">The mapper.</param>
        /// <param name="contextRepository">The collection of client contexts.</param>
        public AlarmChangeHandler(
            ILogger<AlarmChangeHandler> logger,
            IHubContext<AlarmCoreHub> hubContext,
            IHttpContextAccessor contextAccessor,
            IMapper mapper,
            IClientContextRepository contextRepository)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _hubContext = hubContext ?? throw new ArgumentNullException(nameof(hubContext));
            _contextAccessor = contextAccessor ?? throw new ArgumentNullException(nameof(contextAccessor));
            _mapper = mapper ?? throw new ArgumentNullException(nameof(mapper));
            _contextRepository = contextRepository ?? throw new ArgumentNullException(nameof(contextRepository));
        }

        /// <inheritdoc />
        public async Task Handle(AlarmAdded notification, CancellationToken cancellationToken)
        {
            await SendAsync(AlarmChangeAction.Added, notification.Alarm, cancellationToken);
        }

        /// <inheritdoc />
        public async Task Handle(AlarmRemoved notification, CancellationToken cancellationToken)
        {
            await SendAsync(AlarmChangeAction.Removed, notification.Alarm, cancellationToken);
        }

        /// <inheritdoc />
        public async Task Handle(AlarmResolved notification, CancellationToken cancellationToken)
        {
            await SendAsync(AlarmChangeAction.Resolved, notification.Alarm, cancellationToken);
        }

        /// <inheritdoc />
        public async Task Handle(AlarmUpdated notification, CancellationToken cancellationToken)
        {
            await SendAsync(AlarmChangeAction.Updated, notification.Alarm, cancellationToken);
        }

        /// <inheritdoc />
        public async Task Handle(BulkAlarmResolved notification, CancellationToken cancellationToken)
        {
            await SendAsync(AlarmChangeAction.Resolved, notification.DateTime, cancellationToken);
        }

        /// <summary>
        /// The notification is built once and the same instance is sent to every connection that
        /// passes the filters.
        /// </summary>
        private async Task SendAsync(AlarmChangeAction changeAction, Domain.AggregatesModel.AlarmAggregate.Alarm domainAlarm,
            CancellationToken cancellationToken)
        {
            var alarm = _mapper.Map<AlarmModel>(domainAlarm);
            var notification = BuildNotification(changeAction, alarm);

            // Takes a snapshot of the connection ids so the loop works on a fixed list. A
            // connection can still lose its context before it is reached, which the null check
            // below handles by skipping it.
            var connections = _contextRepository.Clients.ToList();
            _logger.LogInformation("{0} clients to process", connections.Count);

            foreach (var connectionId in connections)
            {
                var clientContext = _contextRepository.GetContext(connectionId);

                if (clientContext == null)
                {
                    _logger.LogInformation("Connection {0} has no context", connectionId);
                    continue;
                }

                // The client's category names are turned into numeric ids and compared with the
                // alarm's category cast to int. For example, if a subscribed name resolves to Id 2
                // and the alarm's category value is 2, the client passes this check. The set is
                // rebuilt for each connection.
                var categoryIds = clientContext.AlarmCategories.Select(x => Domain.AggregatesModel.AlarmAggregate.AlarmCategory.FromName(x).Id).ToHashSet();
                if (!categoryIds.Contains((int)alarm.AlarmCategory))
                {
                    _logger.LogInformation("{0} connection not notified", connectionId);
                    continue;
                }

                // An alarm with no DivisionId skips the division check entirely. Otherwise the
                // division must appear in the granted list, compared case-insensitively, so
                // "div-a" matches a granted "DIV-A".
                if (alarm.DivisionId != null && !clientContext.GrantedDivisions.Contains(alarm.DivisionId, StringComparer.InvariantCultureIgnoreCase))
                {
                    _logger.LogInformation("{0} connection not notified", connectionId);
                    continue;
                }

                // Notify client if all conditions are met

                _logger.LogDebug("Notifying connection {0}", connectionId);
                try
                {
                    // Sends are awaited one connection at a time, so a slow client delays the ones
                    // after it.
                    await _hubContext.Clients.Client(connectionId).SendAsync("OnAlarmChanged", notification, cancellationToken);
                    _logger.LogDebug("Alarm notified to the connection {0}.", connectionId);
                }
                catch (Exception ex)
                {
                    // A failure for one connection is only logged, so the remaining connections
                    // are still notified and the domain event handler itself does not fail.
                    _logger.LogError(ex, "Error while sending SignalR notification");
                }
            }
        }

        private async Task SendAsync(AlarmChangeAction changeAction, DateTimeOffset dt, CancellationToken cancellationToken)
        {
            var notification = BuildNotification(changeAction, dt);

            _logger.LogDebug("Notifying all clients");
            try
            {
                // No category or division filter applies here; every connected client receives the
                // cut-off date and the action.
                await _hubContext.Clients.All.SendAsync("OnBulkAlarmsChanged", notification, cancellationToken);
                _logger.LogDebug("Alarms mark deleted until {0} notified to all clients.", dt);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error while sending SignalR notification");
            }
        }

        private AlarmChangeNotification BuildNotification(AlarmChangeAction changeAction, Ixdalin.Alarms.Contracts.Alarm alarm)
        {
            var notification = new AlarmChangeNotification
            {
                AlarmId = alarm.Id,
                Action = changeAction,
            };

            // HttpContext is null when the change is raised outside a request, and the request and
            // session ids then stay unset.
            var headers = _contextAccessor.HttpContext?.Request?.Headers;
            if (headers != null)
            {
                // Each id is copied only when its header is present and parses as a Guid; a
                // malformed value is ignored rather than failing the notification.
                if (headers.TryGetValue("x-requestid", out var requestIdString) && Guid.TryParse(requestIdString, out var requestIdGuid))
                {
                    notification.RequestId = requestIdGuid;
                }

                if (headers.TryGetValue("x-sessionid", out var sessionIdString) && Guid.TryParse(sessionIdString, out var sessionIdGuid))
                {
                    notification.SessionId = sessionIdGuid;
                }
            }

            return notification;
        }

        private BulkAlarmsChangedNotification BuildNotification(AlarmChangeAction changeAction, DateTimeOffset dt)
        {
            var notification = new BulkAlarmsChangedNotification
            {
                ChangedUntil = dt,
                Action = changeAction,
            };

            // Uses the same header handling as the single-alarm builder, so bulk notifications
            // carry the same request and session ids.
            var headers = _contextAccessor.HttpContext?.Request?.Headers;
            if (headers != null)
            {
                if (headers.TryGetValue("x-requestid", out var requestIdString) && Guid.TryParse(requestIdString, out var requestIdGuid))
                {
                    notification.RequestId = requestIdGuid;
                }

                if (headers.TryGetValue("x-sessionid", out var sessionIdString) && Guid.TryParse(sessionIdString, out var sessionIdGuid))
                {
                    notification.SessionId = sessionIdGuid;
                }
            }

            return notification;
        }
    }
}
