/*
 * Holds two UpdateNordenixWebLicenseWebDto values, OldLicense and NewLicense, for one update.
 */
using Nordenix.Common.License.Models.Dtos;

namespace Nordenix.Common.License.Responses
{
    public class UpdateNordenixWebLicenseResponse
    {
        public UpdateNordenixWebLicenseWebDto OldLicense { get; set; }

        public UpdateNordenixWebLicenseWebDto NewLicense { get; set; }
    }
}
