// Stand-in for the maker's Ixdalin.Ace hosting library: the "HostingOptions" configuration section.
namespace Ixdalin.Ace.Hosting.Configuration
{
    public class HostingOptions
    {
        public string ServiceName { get; set; }
    }
}
