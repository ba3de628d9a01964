using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Ixdalin.Alarms.Domain.SeedWork;

namespace Ixdalin.Alarms.Domain.AggregatesModel.AlarmRuleAggregate
{
    public interface IAlarmRuleRepository
    {
        IUnitOfWork UnitOfWork { get; }

        Task<IReadOnlyList<AlarmRule>> GetAllAsync();

        Task<AlarmRule> GetAsync(Guid id);

        Task<AlarmRule> AddAsync(AlarmRule rule);

        /// <summary>Marks the rule as changed, expecting the row version the caller read.</summary>
        Task UpdateAsync(AlarmRule rule, byte[] rowVersion);
    }
}
