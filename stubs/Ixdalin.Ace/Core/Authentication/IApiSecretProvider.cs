// Stand-in for the maker's Ixdalin.Ace hosting library: the API secret provider (nothing reads a member).
namespace Ixdalin.Ace.Core.Authentication
{
    public interface IApiSecretProvider
    {
    }
}
