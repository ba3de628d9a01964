/*
 * Checks whether a request id is recorded, and records a new one under a command type.
 */
using System;
using System.Threading.Tasks;

namespace Ixdalin.Alarms.Infrastructure.Idempotency
{
    public interface IRequestManager
    {
        Task<bool> ExistAsync(Guid id);

        Task CreateRequestForCommandAsync<T>(Guid id);
    }
}
