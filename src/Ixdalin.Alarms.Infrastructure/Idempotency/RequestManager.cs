/*
 * Records request ids in the ClientRequests table through the alarm context so that repeated
 * requests can be recognised. An id that is already recorded is rejected with a domain exception.
 */
using System;
using System.Threading.Tasks;
using Ixdalin.Alarms.Domain.Exceptions;

namespace Ixdalin.Alarms.Infrastructure.Idempotency
{
    public class RequestManager : IRequestManager
    {
        private readonly AlarmContext _context;

        public RequestManager(AlarmContext context)
        {
            _context = context ?? throw new ArgumentNullException(nameof(context));
        }

        public async Task<bool> ExistAsync(Guid id)
        {
            // FindAsync looks at tracked entities before querying the database.
            return await _context.ClientRequests.FindAsync(id) != null;
        }

        public async Task CreateRequestForCommandAsync<T>(Guid id)
        {
            if (await ExistAsync(id))
            {
                // Repeating an id throws before anything is added.
                throw new AlarmDomainException($"Request with id {id} already exists");
            }

            _context.ClientRequests.Add(new ClientRequest { Id = id, Name = typeof(T).Name, Time = DateTime.UtcNow });
            // Saves everything pending in this context, not only the new request, and publishes no
            // domain events.
            await _context.SaveChangesAsync();
        }
    }
}
