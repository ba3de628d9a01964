// Stand-in for the maker's Ixdalin.Ace hosting library: the culture service the host registers.
namespace Ixdalin.Ace.Core.Authentication
{
    /// <summary>Registered by the host; the API calls no member of it.</summary>
    public interface ICultureProvider
    {
    }
}
