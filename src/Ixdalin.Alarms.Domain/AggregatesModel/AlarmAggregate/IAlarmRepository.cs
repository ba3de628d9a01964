using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Ixdalin.Alarms.Domain.SeedWork;

namespace Ixdalin.Alarms.Domain.AggregatesModel.AlarmAggregate
{
    public interface IAlarmRepository
    {
        /// <summary>Alarms with their rule, details and histories.</summary>
        IQueryable<Alarm> All { get; }

        /// <summary><see cref="All"/> without the closed and deleted alarms.</summary>
        IQueryable<Alarm> AllActiveAlarms { get; }

        IQueryable<Alarm> AllWithoutIncludes { get; }

        IUnitOfWork UnitOfWork { get; }

        IQueryable<Alarm> GetAll();

        Task<Alarm> GetAsync(Guid id);

        Task<Alarm> AddAsync(Alarm alarm);

        /// <summary>Marks the alarm as changed, expecting the row version the caller read.</summary>
        Task UpdateAsync(Alarm alarm, byte[] rowVersion);

        /// <summary>Marks all active alarms created before <paramref name="olderThan"/> as deleted and saves; returns their count.</summary>
        Task<int> MarkDeleteAlarmsAsync(DateTimeOffset olderThan, User user, string resolution);

        /// <summary>Deletes the closed and deleted alarms resolved before <paramref name="expireDay"/>; returns their count.</summary>
        Task<int> DeleteOutdatedAsync(DateTimeOffset expireDay, int batchSize, CancellationToken cancellationToken);
    }
}
