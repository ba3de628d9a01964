// Stand-in for the maker's Ixdalin.Ace hosting library: the "DatabaseOptions" configuration section.
namespace Ixdalin.Ace.Hosting.Configuration
{
    public class DatabaseOptions
    {
        public string ConnectionString { get; set; }

        public bool TrustDbCertificate { get; set; }

        public string InitialCatalog { get; set; }
    }
}
