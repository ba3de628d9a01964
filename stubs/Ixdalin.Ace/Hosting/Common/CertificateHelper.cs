// Stand-in for the maker's Ixdalin.Ace hosting library: loads an https endpoint's certificate.
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Ixdalin.Ace.Hosting.Configuration;

namespace Ixdalin.Ace.Hosting.Common
{
    public static class CertificateHelper
    {
        /// <summary>
        /// Loads the endpoint's certificate file; without one, throws when <paramref name="requireCertificate"/> is set,
        /// otherwise makes a self-signed certificate for the endpoint's host.
        /// </summary>
        public static X509Certificate2 LoadCertificate(EndpointConfiguration endpoint, bool requireCertificate)
        {
            if (endpoint == null)
            {
                throw new ArgumentNullException(nameof(endpoint));
            }

            var certificate = endpoint.Certificate;
            if (!string.IsNullOrEmpty(certificate?.FilePath))
            {
                return X509CertificateLoader.LoadPkcs12FromFile(certificate.FilePath, certificate.Password);
            }

            if (requireCertificate)
            {
                throw new InvalidOperationException($"No certificate is configured for the https endpoint on {endpoint.Host}.");
            }

            using var key = RSA.Create(2048);
            var request = new CertificateRequest($"CN={endpoint.Host ?? "localhost"}", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            using var selfSigned = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(1));
            return X509CertificateLoader.LoadPkcs12(selfSigned.Export(X509ContentType.Pfx), null);
        }
    }
}
