// Stand-in for the maker's Ixdalin.Ace hosting library: the client secret service the host registers.
using Ixdalin.Ace.Core.Authentication;

namespace Ixdalin.Ace.Hosting.Authentication
{
    public class ClientSecretProvider : IClientSecretProvider
    {
    }
}
