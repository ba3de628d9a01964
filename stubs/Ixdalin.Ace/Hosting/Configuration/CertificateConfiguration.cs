// Stand-in for the maker's Ixdalin.Ace hosting library: an endpoint's certificate file (PKCS#12).
namespace Ixdalin.Ace.Hosting.Configuration
{
    public class CertificateConfiguration
    {
        public string FilePath { get; set; }

        public string Password { get; set; }
    }
}
