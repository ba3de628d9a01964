// Stand-in for the maker's Ixdalin.Ace hosting library: the culture service the host registers.
using Ixdalin.Ace.Core.Authentication;

namespace Ixdalin.Ace.Hosting.Authentication
{
    public class AceCultureProvider : ICultureProvider
    {
    }
}
