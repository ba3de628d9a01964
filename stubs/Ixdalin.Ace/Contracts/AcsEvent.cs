// Stand-in for the maker's Ixdalin.Ace contracts: an access control system event.
using System.Collections.Generic;

namespace Ixdalin.Ace.Contracts
{
    public class AcsEvent
    {
        public IDictionary<string, string> Properties { get; set; } = new Dictionary<string, string>();
    }
}
