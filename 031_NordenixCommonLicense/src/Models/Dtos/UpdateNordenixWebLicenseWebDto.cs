/*
 * Update payload keyed by facility and license codes instead of ids. It carries the expiry, the
 * four feature flags, suspension and trial.
 */
using Zalbezo.CoreUtils.Interfaces;
using System;

namespace Nordenix.Common.License.Models.Dtos
{
    public class UpdateNordenixWebLicenseWebDto : IDto
    {
        public string FacilityCode { get; set; }

        public string LicenseCode { get; set; }


        public DateTime ExpirationDate { get; set; }

        public bool HasEeg { get; set; }

        public bool HasErp { get; set; }

        public bool HasFeedback { get; set; }

        public bool HasNF64 { get; set; }

        public bool IsSuspended { get; set; }

        public bool IsTrial { get; set; }
    }
}
