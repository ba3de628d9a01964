/*
 * Keeps an in-memory map from hub connection id to ClientContext. Every read and write takes the
 * same lock, and because that lock is static it is shared by all instances, although each instance
 * has its own dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Extensions.Logging;

namespace Ixdalin.Alarms.Api.Application.Services.Sessions
{
    public class ClientContextRepository : IClientContextRepository
    {
        private static readonly object _lock = new object();
        private readonly Dictionary<string, ClientContext> _clients;

        private readonly ILogger<ClientContextRepository> _logger;

        public ClientContextRepository(ILogger<ClientContextRepository> logger)
        {
            _clients = new Dictionary<string, ClientContext>();
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        public IReadOnlyList<string> Clients
        {
            get
            {
                lock (_lock)
                {
                    // Returns a copied snapshot of the ids, so callers can enumerate it after the
                    // lock is released.
                    return _clients.Keys.ToList().AsReadOnly();
                }
            }
        }

        public ClientContext GetContext(string connectionId)
        {
            lock (_lock)
            {
                // An unknown id gives null rather than an exception.
                return _clients.TryGetValue(connectionId, out ClientContext context) ? context : null;
            }
        }

        public void RemoveContext(string connectionId)
        {
            lock (_lock)
            {
                // Removing an id that is not registered does nothing, but the removal is still
                // logged.
                _clients.Remove(connectionId);
                _logger.LogInformation("Removed hub connection for client: {0}", connectionId);
            }
        }

        public void CreateContext(string connectionId, IEnumerable<string> divisions, IEnumerable<string> categories)
        {
            if (string.IsNullOrWhiteSpace(connectionId)) throw new ArgumentNullException(nameof(connectionId));

            // Built outside the lock, so argument errors from ClientContext are thrown before the
            // map is touched.
            var client = new ClientContext(connectionId, divisions, categories);

            lock (_lock)
            {
                // Indexer assignment replaces an existing context for the same id instead of
                // throwing.
                _clients[connectionId] = client;
                _logger.LogInformation("Added hub connection for client: {0} (# clients registered: {1})", connectionId,
                    _clients.Count);
            }
        }
    }
}
