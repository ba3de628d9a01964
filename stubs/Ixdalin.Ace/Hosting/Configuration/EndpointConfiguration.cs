// Stand-in for the maker's Ixdalin.Ace hosting library: one endpoint of the "HttpServer" section.
namespace Ixdalin.Ace.Hosting.Configuration
{
    public class EndpointConfiguration
    {
        public string Host { get; set; }

        public int? Port { get; set; }

        public string Scheme { get; set; }

        public CertificateConfiguration Certificate { get; set; }
    }
}
