using System;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Json;
using Zalbezo.Common.Services.Licensing.Enums;

namespace Zalbezo.Common.Services.Licensing.Models
{
    /// <summary>
    /// A licence is the base64 of a signed JSON document, {"Licence": "...", "Signature": "..."}: Licence
    /// is the licence object as JSON text, Signature the vendor's RSA SHA-256 signature of that text.
    /// It is valid only when the signature verifies against the public key of the vendor certificate
    /// that the program embeds; without that certificate no licence is valid.
    /// </summary>
    public static class LicenceHandler
    {
        /// <summary>
        /// This machine's ID for an application: four base-36 groups of a hash of both names.
        /// </summary>
        public static string GenerateUid(string applicationName)
        {
            var hash = SHA256.HashData(Encoding.UTF8.GetBytes(applicationName + "|" + Environment.MachineName));

            return string.Join("-", Enumerable.Range(0, 4).Select(i => _toBase36(BitConverter.ToUInt32(hash, i * 4))));
        }

        private static string _toBase36(uint value)
        {
            const string digits = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ";
            var text = string.Empty;
            do
            {
                text = digits[(int)(value % 36)] + text;
                value /= 36;
            } while (value > 0);

            return text;
        }

        /// <summary>
        /// Verifies the signature before reading the licence into licenceObjectType; anything that
        /// does not verify gives LicenceVerificationFailed and no LicenseEntity.
        /// </summary>
        public static LicenceParsed ParseLicenceFromBase64String(Type licenceObjectType, string licenceBase64String,
            byte[] certificatePublicKeyData)
        {
            var parsed = new LicenceParsed();
            try
            {
                using var document = JsonDocument.Parse(Convert.FromBase64String(licenceBase64String));
                var licence = document.RootElement.GetProperty("Licence").GetString();
                var signature = Convert.FromBase64String(document.RootElement.GetProperty("Signature").GetString());

                using var certificate = X509CertificateLoader.LoadCertificate(certificatePublicKeyData);
                using var key = certificate.GetRSAPublicKey();

                if (key == null || !key.VerifyData(Encoding.UTF8.GetBytes(licence), signature,
                        HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1))
                {
                    parsed.LicenceValidated.LicenceStatus = LicenceStatus.LicenceVerificationFailed;
                    parsed.LicenceValidated.ValidationMessage = "The licence signature does not verify.";
                    return parsed;
                }

                parsed.LicenseEntity = (LicenseEntity)JsonSerializer.Deserialize(licence, licenceObjectType);
                parsed.LicenceValidated.LicenceStatus = LicenceStatus.LicenceOk;
                parsed.LicenceValidated.ValidationMessage = "The licence is valid.";
            }
            catch (Exception e)
            {
                parsed.LicenseEntity = null;
                parsed.LicenceValidated.LicenceStatus = LicenceStatus.LicenceVerificationFailed;
                parsed.LicenceValidated.ValidationMessage = "The licence could not be verified: " + e.Message;
            }

            return parsed;
        }
    }
}
