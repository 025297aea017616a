using System;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace Dratara.Infrastructure.Cryptography
{
    /// <summary>
    /// Makes self-signed server certificates with their private key, for TLS endpoints.
    /// </summary>
    public static class X509CertificateGenerator
    {
        /// <summary>
        /// A self-signed certificate for <paramref name="subject"/> (an IP address or a host name),
        /// valid from yesterday for ten years, with an RSA key of <paramref name="keySize"/> bits,
        /// its private key exportable under <paramref name="password"/>.
        /// </summary>
        public static X509Certificate2 Generate(string subject, string password, int keySize)
        {
            using (var rsa = RSA.Create(keySize))
            {
                var request = new CertificateRequest("CN=" + subject, rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);

                var alternativeNames = new SubjectAlternativeNameBuilder();
                if (IPAddress.TryParse(subject, out var address))
                    alternativeNames.AddIpAddress(address);
                else
                    alternativeNames.AddDnsName(subject);
                request.CertificateExtensions.Add(alternativeNames.Build());
                request.CertificateExtensions.Add(new X509KeyUsageExtension(X509KeyUsageFlags.DigitalSignature | X509KeyUsageFlags.KeyEncipherment, false));
                request.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension(new OidCollection { new Oid("1.3.6.1.5.5.7.3.1") }, false));

                using (var certificate = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(10)))
                {
                    return X509CertificateLoader.LoadPkcs12(certificate.Export(X509ContentType.Pfx, password), password, X509KeyStorageFlags.Exportable);
                }
            }
        }
    }
}
