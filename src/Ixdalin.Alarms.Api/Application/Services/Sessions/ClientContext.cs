/*
 * Holds the data for one client connection: its connection id plus the divisions and alarm
 * categories it was granted. The constructor rejects nulls and copies both sequences into new
 * lists, so later changes to the caller's sequences are not seen.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ixdalin.Alarms.Api.Application.Services.Sessions
{
    public class ClientContext
    {
        public ClientContext(string connectionId, IEnumerable<string> divisions, IEnumerable<string> categories)
        {
            ConnectionId = connectionId ?? throw new ArgumentNullException(nameof(connectionId));
            GrantedDivisions = divisions?.ToList() ?? throw new ArgumentNullException(nameof(divisions));
            AlarmCategories = categories?.ToList() ?? throw new ArgumentNullException(nameof(categories));
        }

        public string ConnectionId { get; }
        public IEnumerable<string> GrantedDivisions { get; }
        public IEnumerable<string> AlarmCategories { get; }
    }
}
