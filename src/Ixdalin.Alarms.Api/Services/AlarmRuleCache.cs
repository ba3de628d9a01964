/*
 * Keeps all alarm rules in memory, keyed by rule Id, behind a one-slot semaphore so loads, edits
 * and reads never run at the same time. LoadAsync replaces the whole dictionary from the
 * repository, while add, update and remove change single entries. Reads return a copied list so
 * callers can iterate without holding the lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Ixdalin.Alarms.Domain.AggregatesModel.AlarmRuleAggregate;
using Microsoft.Extensions.Logging;

namespace Ixdalin.Alarms.Api.Services
{
    public class AlarmRuleCache : IAlarmRuleCache
    {
        private readonly ILogger<AlarmRuleCache> _logger;
        private readonly IAlarmRuleRepository _repository;
        private readonly SemaphoreSlim _lock = new(1);
        private Dictionary<Guid, AlarmRule> _rules = new();

        public AlarmRuleCache(ILogger<AlarmRuleCache> logger, IAlarmRuleRepository repository)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _repository = repository ?? throw new ArgumentNullException(nameof(repository));
        }

        public async Task AddAsync(AlarmRule rule)
        {
            await _lock.WaitAsync();
            try
            {
                // Add and update both overwrite by Id, so adding an existing rule replaces it
                // instead of throwing.
                _rules[rule.Id] = rule;
            }
            finally
            {
                _lock.Release();
            }
        }

        public async Task UpdateAsync(AlarmRule rule)
        {
            await _lock.WaitAsync();
            try
            {
                _rules[rule.Id] = rule;
            }
            finally
            {
                _lock.Release();
            }
        }

        public async Task RemoveAsync(Guid ruleId)
        {
            await _lock.WaitAsync();
            try
            {
                // Removing an Id that is not cached is not an error; it only logs a warning.
                if (!_rules.Remove(ruleId))
                {
                    _logger.LogWarning("Rule {ruleId} was not removed, it is not in the cache", ruleId);
                }
            }
            finally
            {
                _lock.Release();
            }
        }

        public async Task LoadAsync()
        {
            await _lock.WaitAsync();
            try
            {
                // The lock is held across the repository call so no edit lands in the old
                // dictionary while the new one is built; ToDictionary throws if two rules share an
                // Id, leaving the old dictionary in place.
                var rules = await _repository.GetAllAsync();
                _rules = rules.ToDictionary(a => a.Id);
                _logger.LogInformation("Cache loaded");
            }
            finally
            {
                _lock.Release();
            }
        }

        public async Task ClearAsync()
        {
            await _lock.WaitAsync();
            try
            {
                _rules.Clear();
                _logger.LogInformation("Cache dropped");
            }
            finally
            {
                _lock.Release();
            }
        }

        public async Task<IReadOnlyList<AlarmRule>> GetRulesAsync()
        {
            await _lock.WaitAsync();
            try
            {
                // Copies the values into a new list, so later cache changes do not alter a list
                // already handed out.
                return _rules.Values.ToList();
            }
            finally
            {
                _lock.Release();
            }
        }
    }
}
