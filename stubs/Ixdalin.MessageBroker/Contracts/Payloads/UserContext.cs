// Stand-in for the maker's Ixdalin.MessageBroker library: the user a request is made for.
using System.Collections.Generic;

namespace Ixdalin.MessageBroker.Contracts.Payloads
{
    public class UserContext
    {
        public UserContext()
        {
        }

        public UserContext(string userName, string workstationName, IList<Claim> claims, IDictionary<string, string> divisions)
        {
            UserName = userName;
            WorkstationName = workstationName;
            Claims = claims;
            Divisions = divisions;
        }

        public string UserName { get; set; }

        public string WorkstationName { get; set; }

        public IList<Claim> Claims { get; set; }

        /// <summary>
        /// Division names by division id.
        /// </summary>
        public IDictionary<string, string> Divisions { get; set; }
    }
}
