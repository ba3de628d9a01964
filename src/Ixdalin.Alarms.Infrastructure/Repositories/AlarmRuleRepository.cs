/*
 * Reads and writes AlarmRule aggregates through the alarm context, whose SaveEntitiesAsync serves
 * as the unit of work. Every read also loads the event triggers. AddAsync and UpdateAsync only
 * stage changes, and an update carries the client's row version for the concurrency check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Ixdalin.Alarms.Domain.AggregatesModel.AlarmRuleAggregate;
using Ixdalin.Alarms.Domain.SeedWork;
using Microsoft.EntityFrameworkCore;

namespace Ixdalin.Alarms.Infrastructure.Repositories
{
    public class AlarmRuleRepository : IAlarmRuleRepository
    {
        private readonly AlarmContext _context;

        public AlarmRuleRepository(AlarmContext context)
        {
            _context = context ?? throw new ArgumentNullException(nameof(context));
        }

        public IUnitOfWork UnitOfWork => _context;

        public async Task<IReadOnlyList<AlarmRule>> GetAllAsync()
        {
            // Loads every rule, with no filter or paging.
            return await Rules.ToListAsync();
        }

        /// <summary>
        /// Returns null when the id is unknown.
        /// </summary>
        public Task<AlarmRule> GetAsync(Guid id) => Rules.FirstOrDefaultAsync(r => r.Id == id);

        public async Task<AlarmRule> AddAsync(AlarmRule rule)
        {
            // The rule is tracked as Added and is stored only when the unit of work saves.
            return (await _context.AlarmRules.AddAsync(rule)).Entity;
        }

        /// <summary>
        /// Works like the alarm update: an Unchanged rule becomes Modified, and a stale row version
        /// makes the save fail with code 409.
        /// </summary>
        public Task UpdateAsync(AlarmRule rule, byte[] rowVersion)
        {
            var entry = _context.Entry(rule);
            if (entry.State == EntityState.Unchanged)
            {
                entry.State = EntityState.Modified;
            }

            entry.Property(r => r.RowVersion).OriginalValue = rowVersion;
            return Task.CompletedTask;
        }

        // The enumerations come along as auto-included navigations.
        private IQueryable<AlarmRule> Rules => _context.AlarmRules.Include(r => r.EventTriggers);
    }
}
