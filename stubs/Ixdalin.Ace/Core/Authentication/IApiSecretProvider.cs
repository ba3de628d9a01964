// Stand-in for the maker's Ixdalin.Ace hosting library: the API's name and secret.
namespace Ixdalin.Ace.Core.Authentication
{
    public interface IApiSecretProvider
    {
        string ApiName { get; }

        string ApiSecret { get; }
    }
}
