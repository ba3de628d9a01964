/*
 * Reads and writes Alarm aggregates through the alarm context and exposes its SaveEntitiesAsync as
 * the unit of work. Queries load the rule, details and histories explicitly, while the lookup
 * values come with each alarm through auto-include. AddAsync and UpdateAsync only stage changes
 * for the unit of work. The two bulk operations, soft-deleting old active alarms and purging
 * expired closed or deleted ones, save at once.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Ixdalin.Alarms.Domain;
using Ixdalin.Alarms.Domain.AggregatesModel.AlarmAggregate;
using Ixdalin.Alarms.Domain.SeedWork;
using Microsoft.EntityFrameworkCore;

namespace Ixdalin.Alarms.Infrastructure.Repositories
{
    public class AlarmRepository : IAlarmRepository
    {
        private readonly AlarmContext _context;

        public AlarmRepository(AlarmContext context)
        {
            _context = context ?? throw new ArgumentNullException(nameof(context));
        }

        public IUnitOfWork UnitOfWork => _context;

        /// <summary>
        /// Loads the full aggregate; status, priority and category come from auto-include in the
        /// mapping.
        /// </summary>
        public IQueryable<Alarm> All => _context.Alarms
            .Include(a => a.AlarmRule)
            .Include(a => a.AlarmDetails)
            .Include(a => a.AlarmHistories);

        public IQueryable<Alarm> AllActiveAlarms => Active(All);

        /// <summary>
        /// The lookup values are still loaded here, because auto-include is not affected by leaving
        /// out the Includes.
        /// </summary>
        public IQueryable<Alarm> AllWithoutIncludes => _context.Alarms;

        public IQueryable<Alarm> GetAll() => All;

        /// <summary>
        /// Returns null when no alarm has the id.
        /// </summary>
        public Task<Alarm> GetAsync(Guid id) => All.FirstOrDefaultAsync(a => a.Id == id);

        public async Task<Alarm> AddAsync(Alarm alarm)
        {
            return (await _context.Alarms.AddAsync(alarm)).Entity;
        }

        /// <summary>
        /// An Unchanged alarm is set to Modified, so every column is written. The client's row
        /// version becomes the original value, so the update matches only if the stored version
        /// still equals it. Otherwise the save throws and SaveEntitiesAsync reports code 409.
        /// </summary>
        public Task UpdateAsync(Alarm alarm, byte[] rowVersion)
        {
            var entry = _context.Entry(alarm);
            if (entry.State == EntityState.Unchanged)
            {
                entry.State = EntityState.Modified;
            }

            entry.Property(a => a.RowVersion).OriginalValue = rowVersion;
            return Task.CompletedTask;
        }

        public async Task<int> MarkDeleteAlarmsAsync(DateTimeOffset olderThan, User user, string resolution)
        {
            // Takes only active alarms, not Closed or Deleted, created strictly before the cutoff.
            // If none are found, nothing changes and 0 is returned.
            var alarms = await Active(_context.Alarms).Where(a => a.CreatedOn < olderThan).ToListAsync();
            foreach (var alarm in alarms)
            {
                alarm.MarkDeleteAlarm(user.Username, resolution);
                // The events are dropped so that a later SaveEntitiesAsync on this context does
                // not publish them; the plain save below publishes nothing.
                alarm.ClearDomainEvents();
            }

            await _context.SaveChangesAsync();
            return alarms.Count;
        }

        public async Task<int> DeleteOutdatedAsync(DateTimeOffset expireDay, int batchSize, CancellationToken cancellationToken)
        {
            var deleted = 0;
            while (true)
            {
                // The cutoff uses the first date that is set among ResolvedOn, LastUpdatedOn and
                // CreatedOn. For example, an alarm with no resolution date that was last updated
                // ten days ago qualifies when expireDay is seven days ago.
                var batch = await _context.Alarms
                    .Include(a => a.AlarmDetails)
                    .Include(a => a.AlarmHistories)
                    .Where(a => a.AlarmStatus.Id == AlarmStatus.Closed.Id || a.AlarmStatus.Id == AlarmStatus.Deleted.Id)
                    .Where(a => (a.ResolvedOn ?? a.LastUpdatedOn ?? a.CreatedOn) < expireDay)
                    .OrderBy(a => a.CreatedOn)
                    .Take(batchSize)
                    .ToListAsync(cancellationToken);
                // The loop ends when a query returns nothing. For example, 250 qualifying alarms
                // with batchSize 100 run as 100, 100 and 50, and then 250 is returned. A batchSize
                // of 0 returns 0 at once.
                if (batch.Count == 0)
                {
                    return deleted;
                }

                _context.Alarms.RemoveRange(batch);
                // Each batch is committed on its own, so after a cancellation or failure the
                // earlier batches stay deleted.
                await _context.SaveChangesAsync(cancellationToken);
                deleted += batch.Count;
            }
        }

        private static IQueryable<Alarm> Active(IQueryable<Alarm> alarms) =>
            alarms.Where(a => a.AlarmStatus.Id != AlarmStatus.Closed.Id && a.AlarmStatus.Id != AlarmStatus.Deleted.Id);
    }
}
