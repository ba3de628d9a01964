/*
 * Connects the rule cache to the host lifecycle and to MediatR rule events. On host start it loads
 * every rule into the cache. After that, added, updated and removed notifications push the single
 * changed rule into the cache, keeping it in step without reloading. Stopping does nothing.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Ixdalin.Alarms.Domain.Events;
using MediatR;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace Ixdalin.Alarms.Api.Services
{
    public class AlarmRuleCacheService : IAlarmRuleCacheService,
        IHostedService,
        INotificationHandler<AlarmRuleAdded>,
        INotificationHandler<AlarmRuleRemoved>,
        INotificationHandler<AlarmRuleUpdated>
    {
        private readonly ILogger<AlarmRuleCacheService> _logger;
        private readonly IAlarmRuleCache _cache;

        public AlarmRuleCacheService(ILogger<AlarmRuleCacheService> logger, IAlarmRuleCache cache)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _cache = cache ?? throw new ArgumentNullException(nameof(cache));
        }

        /// <summary>
        /// The host awaits this load before starting hosted services registered after it, and
        /// Startup registers this service before the message broker and the cleaner.
        /// </summary>
        public Task StartAsync(CancellationToken cancellationToken)
        {
            _logger.LogInformation("Rule cache initializing...");
            return _cache.LoadAsync();
        }

        public Task StopAsync(CancellationToken cancellationToken)
        {
            return Task.CompletedTask;
        }

        public async Task Handle(AlarmRuleAdded notification, CancellationToken cancellationToken)
        {
            if (notification == null)
            {
                throw new ArgumentNullException(nameof(notification));
            }

            await _cache.AddAsync(notification.AlarmRule);
        }

        public async Task Handle(AlarmRuleRemoved notification, CancellationToken cancellationToken)
        {
            if (notification == null)
            {
                throw new ArgumentNullException(nameof(notification));
            }

            // Removal needs only the Id, taken from the notification's rule.
            await _cache.RemoveAsync(notification.AlarmRule.Id);
        }

        public async Task Handle(AlarmRuleUpdated notification, CancellationToken cancellationToken)
        {
            if (notification == null)
            {
                throw new ArgumentNullException(nameof(notification));
            }

            // Updates use UpdatedAlarmRule, replacing the cached entry with the same Id.
            await _cache.UpdateAsync(notification.UpdatedAlarmRule);
        }
    }
}
