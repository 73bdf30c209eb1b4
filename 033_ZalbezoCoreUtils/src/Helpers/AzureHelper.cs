/*
 * Builds an HTTPS shared access signature URI for one blob. The signature either carries its own
 * one-hour read permission or is bound to a named stored access policy. It returns null when the
 * client holds no key that can sign.
 */
using Azure.Storage.Blobs;
using Azure.Storage.Blobs.Specialized;
using Azure.Storage.Sas;
using Zalbezo.Common.DataTypes;
using System;

namespace Zalbezo.CoreUtils.Helpers
{
    public static class AzureHelper
    {
        public static Uri CreateServiceSASBlob(BlobClient blobClient, string storedPolicyName = null)
        {
            // Check whether this BlobClient object has been authorized with Shared Key.
            if (blobClient.CanGenerateSasUri)
            {
                // Create a SAS token that's valid for one hour.
                var sasBuilder = new BlobSasBuilder
                {
                    BlobContainerName = blobClient.GetParentBlobContainerClient().Name,
                    BlobName = blobClient.Name,
                    Resource = "b",
                    Protocol = SasProtocol.Https
                };

                // When a policy name is given, expiry and permissions are left unset so that the
                // stored access policy on the container supplies them.
                if (storedPolicyName == null)
                {
                    sasBuilder.ExpiresOn = DateTimeOffset.UtcNow.AddHours(1);
                    sasBuilder.SetPermissions(BlobContainerSasPermissions.Read);
                }
                else
                {
                    sasBuilder.Identifier = storedPolicyName;
                }

                Uri sasUri = blobClient.GenerateSasUri(sasBuilder);
                return sasUri;
            }

            // No exception reports the missing signing key, so callers must check for null.
            return null;
        }
    }
}
