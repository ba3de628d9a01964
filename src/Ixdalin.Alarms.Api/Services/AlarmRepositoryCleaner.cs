/*
 * Periodically deletes alarms older than a configured number of days as a hosted background task.
 * Each cycle waits ExpireFrequency seconds, then asks the repository to delete alarms dated before
 * now minus DaysToKeep, passing a batch size of 250, and logs how many were removed. A single-slot
 * semaphore keeps cleanup runs from overlapping, and errors are logged so the loop keeps going
 * until the host stops.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Ixdalin.Alarms.Api.Configuration;
using Ixdalin.Alarms.Domain.AggregatesModel.AlarmAggregate;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace Ixdalin.Alarms.Api.Services
{
    public class AlarmRepositoryCleaner : BackgroundService
    {
        private const int DeleteBatchSize = 250;
        private readonly ILogger<AlarmRepositoryCleaner> _logger;
        private readonly IAlarmRepository _repository;
        private readonly SemaphoreSlim _lock = new(1, 1);
        private readonly int _daysToKeep;
        private readonly int _frequencyInSeconds;

        /// <summary>
        /// Rejects a missing dependency, a non-positive DaysToKeep and a negative ExpireFrequency;
        /// zero seconds is accepted.
        /// </summary>
        public AlarmRepositoryCleaner(ILogger<AlarmRepositoryCleaner> logger, AlarmApiOptions options, IAlarmRepository repository)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            if (options is null)
            {
                throw new ArgumentNullException(nameof(options));
            }

            _repository = repository ?? throw new ArgumentNullException(nameof(repository));
            if (options.DaysToKeep <= 0)
            {
                throw new ArgumentException(nameof(options));
            }

            _daysToKeep = options.DaysToKeep;
            if (options.ExpireFrequency < 0)
            {
                throw new ArgumentException(nameof(options));
            }

            _frequencyInSeconds = options.ExpireFrequency;
        }
        protected override Task ExecuteAsync(CancellationToken stoppingToken)
        {
            return DoExpireAlarms(stoppingToken);
        }

        private async Task DoExpireAlarms(CancellationToken stoppingToken)
        {
            // Yielding first hands control back to the host, so ExecuteAsync returns before any
            // loop work runs.
            await Task.Yield();
            do
            {
                try
                {
                    // The wait comes before the cleanup, so the first deletion happens one full
                    // interval after start; cancelling the token ends the wait early with
                    // OperationCanceledException, which is logged and then ends the loop through
                    // the while condition.
                    await Task.Delay(TimeSpan.FromSeconds(_frequencyInSeconds), stoppingToken);
                    await ExpireAlarms(stoppingToken);
                }
                catch (OperationCanceledException)
                {
                    _logger.LogDebug("Alarm repository cleaner background task is stopping.");
                }
                catch (Exception e)
                {
                    _logger.LogError(e, "Failed to acquire lock");
                }
            }
            while (!stoppingToken.IsCancellationRequested);
        }

        private async Task ExpireAlarms(CancellationToken stoppingToken)
        {
            await _lock.WaitAsync(stoppingToken);
            try
            {
                if (!stoppingToken.IsCancellationRequested)
                { 
                    // With DaysToKeep of 30, the cutoff is the current UTC time minus 30 days, and
                    // only alarms older than that are passed for deletion.
                    await CleanupTask(stoppingToken, DateTimeOffset.UtcNow.AddDays(-_daysToKeep));
                }
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Failed to expire events");
            }
            finally
            { 
                // Released in finally so a failed cleanup cannot leave the semaphore held and
                // block every later cycle.
                _lock.Release();
            }
        }
        
        private async Task CleanupTask(CancellationToken stoppingToken, DateTimeOffset expireDay)
        {
            var deleted = await _repository.DeleteOutdatedAsync(expireDay, DeleteBatchSize, stoppingToken);
            if (deleted > 0)
            {
                _logger.LogInformation("Deleted {0} expired alarms", deleted);
            }
        }
    }
}
