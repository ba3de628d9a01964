using Ixdalin.Alarms.Domain.AggregatesModel.AlarmRuleAggregate;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Ixdalin.Alarms.Api.Services
{
    /// <summary>
    ///     AlarmRuleCache used to fetch alarm rules from in-memory cache or repository if not in cache.
    /// </summary>
    public interface IAlarmRuleCache
    {
        /// <summary>
        ///     To be used by subscriber worker to add alarm rule to cache on RuleAddedEvent.
        /// </summary>
        /// <param name="rule">AlarmRule to be added to the cache.</param>
        Task AddAsync(AlarmRule rule);

        /// <summary>
        ///     To be used by subscriber worker to update alarm rules on RuleUpdatedEvent.
        /// </summary>
        /// <param name="rule">AlarmRule to be updated in the cache.</param>
        Task UpdateAsync(AlarmRule rule);

        /// <summary>
        ///     To be used by subscriber worker to remove alarm rules on RuleDeletedEvent.
        /// </summary>
        /// <param name="ruleId">RuleId to be removed in the cache.</param>
        Task RemoveAsync(Guid ruleId);

        /// <summary>
        ///     Before creating AlarmRuleCache:
        ///     - fills repository with default from AlarmRulesAppSettings if running for first time,
        ///     - loads all AlarmRules from database into memory cache.
        /// </summary>
        Task LoadAsync();

        /// <summary>
        ///     Clears the in-memory cache.
        /// </summary>
        Task ClearAsync();

        /// <summary>
        ///     Gets AlarmRule from in-memory cache or repository if not present in cache to refresh.
        /// </summary>
        Task<IReadOnlyList<AlarmRule>> GetRulesAsync();
    }
}
