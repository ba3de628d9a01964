using System.Threading;
using System.Threading.Tasks;
using Ixdalin.Alarms.Domain.Models;

namespace Ixdalin.Alarms.Domain.SeedWork
{
    public interface IUnitOfWork
    {
        /// <summary>
        /// Saves the changes and publishes the domain events of the saved aggregates.
        /// </summary>
        Task<SaveEntitiesResult> SaveEntitiesAsync(CancellationToken cancellationToken = default);
    }
}
