// Stand-in for the maker's Ixdalin.Ace hosting library: the client secret service the host registers.
namespace Ixdalin.Ace.Core.Authentication
{
    /// <summary>Registered by the host; the API calls no member of it.</summary>
    public interface IClientSecretProvider
    {
    }
}
